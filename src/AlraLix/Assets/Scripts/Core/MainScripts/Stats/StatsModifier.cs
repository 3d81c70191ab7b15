/*
 * Keeps a ship's merged per-mode stats along with a parallel array of multipliers and flat
 * bonuses, and layers timed bonuses on top of both. Part stats are summed with MergeStats, and
 * DoneMerging then rescales the raw sums into usable units, optionally derives the load, power and
 * heat modifiers, and averages the resistances. AddTemporaryBonus and AddTemporaryAmplifiedDamage
 * put bonuses into the lists for the current mode and raise a dirty flag. While a flag stays
 * raised, Update re-sums those lists every frame and drops expired entries, but only for the local
 * player or the master client, and only when undocked. The overridden stat getters combine
 * ActiveStats, the summed bonuses and the modifiers.
 */
using UnityEngine;
using System.Collections.Generic;


public class StatsModifier : Stats {
	
	/// <summary>
	/// Baseline percentage penalties that apply as soon as the matching overload begins, before the
	/// quadratic term is added; being public static, one value is shared by every instance.
	/// </summary>
	public static float DefaultHandlingPenality = 20f;
	public static float DefaultSpeedPenality = 30f;
	public static float DefaultHeatPenality = 40f;
	
	/// <summary>
	/// Dirty flags set by every add or remove call. UpdateTemporaryBonus clears each one, then
	/// raises it again whenever it finds an unexpired bonus, so re-summing repeats each frame until
	/// the lists are empty.
	/// </summary>
	private bool m_totalAmpDmgModHasChanged = false;
	private bool m_totalBonusHasChanged = false;
	
	/// <summary>
	/// For a ship that is not the local player, only these stat indices are re-summed; the loop
	/// then walks this array instead of every stat.
	/// </summary>
	private int[] STATS_BONUS_FOR_ALL = new int[]{	(int)StatsDefinition.Index.recovery_speed
													,(int)StatsDefinition.Index.shield_recharge };
	
	/// <summary>
	/// One slot per StatsDefinition.Index. The shield and energy slots hold additive bonuses and
	/// start at 0; every other slot is a multiplier that starts at 1.
	/// </summary>
	protected float[] m_statModifier = new float[StatsDefinition.NB_STATS ];
	
	/// <summary>
	/// Indexed as [weapon mode][damage type id]; each list holds the amplify bonuses currently
	/// active for that type in that mode.
	/// </summary>
	private List<StatBonus>[][] m_amplifyDamageModifier = new List<StatBonus>[NB_MODE][]; 
	/// <summary>
	/// Per damage type sum of unexpired amplify strengths for the current mode, read by
	/// GetAmplifyDamageModifier.
	/// </summary>
	private float[] m_totalAmplifyDamageModifier = new float[6];
		
	/// <summary>
	/// Indexed as [weapon mode][stat index], holding the timed stat bonuses.
	/// </summary>
	private List<StatBonus>[][] m_bonusList = new List<StatBonus>[NB_MODE][]; 
	/// <summary>
	/// Only one array exists, not one per mode; it is recomputed from whichever mode's lists are
	/// current when UpdateTemporaryBonus runs.
	/// </summary>
	private float[] m_totalBonus = new float[NB_STATS];
	
	private Ship m_ownerShip;
	
	private bool m_ammoBonusActive = false;
	private bool m_handlingPenality = false;
	private bool m_shieldBonusActive = false;
	private bool m_speedPenality = false;
	private bool m_energyBonusActive = false;
	private bool m_heatPenality = false;
	
	/// <summary>
	/// Mean of the resistance stats per mode, refreshed only by DoneMerging through
	/// CalculateResistAverage.
	/// </summary>
	protected float[] m_averageResist = new float[NB_MODE];

	private void Awake()
	{
		// The Ship on the same GameObject; Update does nothing when it is missing.
		m_ownerShip = GetComponent<Ship>();
		
		m_bonusList[(int)WeaponMode.YIN] = new List<StatBonus>[NB_STATS];
		m_bonusList[(int)WeaponMode.YAN] = new List<StatBonus>[NB_STATS];
		
		m_amplifyDamageModifier[(int)WeaponMode.YIN] = new List<StatBonus>[6];
		m_amplifyDamageModifier[(int)WeaponMode.YAN] = new List<StatBonus>[6];
		for(int dTypeID = 0; dTypeID < DamageTypeManager.BaseDTypesCount; dTypeID++)
		{
			m_amplifyDamageModifier[(int)WeaponMode.YIN][dTypeID] = new List<StatBonus>();
			m_amplifyDamageModifier[(int)WeaponMode.YAN][dTypeID] = new List<StatBonus>();
		}
		
		for(int i = 0; i < NB_STATS; i++)
		{
			m_bonusList[(int)WeaponMode.YIN][i] = new List<StatBonus>();
			m_bonusList[(int)WeaponMode.YAN][i] = new List<StatBonus>();
			// Shield and energy start at 0 because their slots are added to the stat, while all
			// the others are multiplied in.
			if(i != (int)StatsDefinition.Index.shield && i != (int)StatsDefinition.Index.energy)
				m_statModifier[i] = 1f;
			else m_statModifier[i] = 0f;
		}
	}
	
	private void Update()
	{
		if( m_ownerShip )
		{
			// Only the owning client or the Photon master client recomputes timed bonuses, and a
			// docked ship skips it entirely.
			if( m_ownerShip.IsLocalPlayer || PhotonNetwork.isMasterClient )
			{
				if( m_ownerShip.Docked == false )
				{
					UpdateTemporaryBonus();
				}
			}
		}	
	}
	
	/// <summary>
	/// Re-sums the unexpired bonuses of the current mode into m_totalBonus and
	/// m_totalAmplifyDamageModifier, and removes expired entries from the live lists as it goes.
	/// Each section runs only while its dirty flag is set.
	/// </summary>
	public void UpdateTemporaryBonus()
	{
		float newTotalBonus = 0f;
		int mode = (int)CurrentMode;
		
		StatBonus[] bonuses = null;
		StatBonus temp = null;
		
		//for remote ship to save bandwith, client and server only merge few common stats
		int limit = m_ownerShip.IsLocalPlayer ? NB_STATS : STATS_BONUS_FOR_ALL.Length;
		if( m_totalBonusHasChanged )	
		{
			m_totalBonusHasChanged = false;
			for(int i = 0; i < limit; i++)
			{
				newTotalBonus = 0f;
				int j = 0;
				// For a remote ship, i indexes STATS_BONUS_FOR_ALL, so i = 1 maps to the
				// shield_recharge stat.
				int key = m_ownerShip.IsLocalPlayer ? i : STATS_BONUS_FOR_ALL[i];
				
				bonuses = m_bonusList[mode][key].ToArray();//copy content to avoid iterating when client removing bonus
				
				while( j < bonuses.Length )
				{
					temp = bonuses[j];
					
					if( temp.IsExpired ==  false )
					{
						newTotalBonus += temp.BonusStrength;
						m_totalBonusHasChanged = true; // checked again next frame until it runs out
						j++;
					}
					else
					{
						// Removal goes to the live list, not the copied array. It also raises the
						// dirty flag again, so one more pass runs next frame even when nothing is
						// left.
						RemoveTemporaryBonus(key,temp);
						j++;
					}
				}
				
				if( m_ownerShip && m_totalBonus[key] != newTotalBonus )//avoid useless modifications by checking new value is different from current value first
				{
					// Example: unexpired speed bonuses of 5 and 3 give a total of 8, so Speed
					// returns (base + 8) * SpeedModifier. Only targeting width, speed and boost
					// speed push the change on to the Ship.
					m_totalBonus[key] = newTotalBonus;
					if( key == (int)StatsDefinition.Index.targeting_width )
					{
						m_ownerShip.UpdateAimingZoneSize();
					}
					else if( key == (int)StatsDefinition.Index.speed || key == (int)StatsDefinition.Index.boost_speed )
					{
						m_ownerShip.UpdateThrustersSpeed();
					}
				}
			}
		}
		
		// Same sweep as above for the amplify lists, one damage type per index of
		// m_totalAmplifyDamageModifier.
		if( m_totalAmpDmgModHasChanged )
		{
			m_totalAmpDmgModHasChanged = false;
			StatBonus[] ampDmgBonuses = null;
			for(int i = 0; i < m_totalAmplifyDamageModifier.Length; i++)
			{
				newTotalBonus = 0f;
				int j = 0;
				ampDmgBonuses = m_amplifyDamageModifier[mode][i].ToArray();//copy content to avoid iterating when client removing bonus
				
				while( j < ampDmgBonuses.Length )
				{
					if( ampDmgBonuses[j].IsExpired ==  false )
					{
						newTotalBonus += ampDmgBonuses[j].BonusStrength;
						m_totalAmpDmgModHasChanged = true;
						j++;
					}
					else
					{
						RemoveTempAmplifiedDamages(i,ampDmgBonuses[j]);
						j++;
					}
				}
				// Written unconditionally, so a type whose bonuses have all expired drops back to
				// 0.
				m_totalAmplifyDamageModifier[i] = newTotalBonus;
			}
		}
	}
	
	/// <summary>
	/// Adds the other Stats' values into both mode arrays for indices 0 to 27, skipping wings. The
	/// sums stay in raw units until DoneMerging rescales them.
	/// </summary>
	public void MergeStats( Stats _stats )
	{
		for(int i = 0; i < 28;i++)
		{
			if( i != (int)StatsDefinition.Index.wings )
			{
				m_statsYin[i] += _stats.YinStats[i];
				m_statsYan[i] += _stats.YanStats[i];
			}
		}
	}
	/// <summary>
	/// The base switches the active mode first; CalculateModifiers then reads the new ActiveStats
	/// through Weight and the other getters.
	/// </summary>
	public override void SwitchMode()
	{
		base.SwitchMode();
		CalculateModifiers();
	}
	
	/// <summary>
	/// Rescales the raw merged sums in place, for example speed 12 becomes 120 and boost 500
	/// becomes 0.5. Because the scaling multiplies the stored values, calling it twice on the same
	/// sums scales them twice.
	/// </summary>
	public void DoneMerging( bool _calculateModifier = false )
	{
		m_statsYin[(int)StatsDefinition.Index.boost] *= 0.001f;
		m_statsYan[(int)StatsDefinition.Index.boost] *= 0.001f;
		
		m_statsYin[(int)StatsDefinition.Index.cd_reduct] *= 0.001f;
		m_statsYan[(int)StatsDefinition.Index.cd_reduct] *= 0.001f;
		
		m_statsYin[(int)StatsDefinition.Index.lock_time] *= 0.01f;
		m_statsYan[(int)StatsDefinition.Index.lock_time] *= 0.01f;
		
		m_statsYin[(int)StatsDefinition.Index.targeting_width] *= 0.01f;
		m_statsYan[(int)StatsDefinition.Index.targeting_width] *= 0.01f;
		
		m_statsYin[(int)StatsDefinition.Index.targeting_distance] *= 0.01f;
		m_statsYan[(int)StatsDefinition.Index.targeting_distance] *= 0.01f;
		
		m_statsYin[(int)StatsDefinition.Index.speed] *= 10f;
		m_statsYan[(int)StatsDefinition.Index.speed] *= 10f;
		
		m_statsYin[(int)StatsDefinition.Index.boost_speed] *= 10f;
		m_statsYan[(int)StatsDefinition.Index.boost_speed] *= 10f;
		
		// Purge is replaced by the output of PurgeRateFunction rather than scaled, so it is
		// likewise not safe to run twice.
		m_statsYin[(int)StatsDefinition.Index.purge] = PurgeRateFunction(m_statsYin[(int)StatsDefinition.Index.purge]);
		m_statsYan[(int)StatsDefinition.Index.purge] = PurgeRateFunction(m_statsYan[(int)StatsDefinition.Index.purge]);
		
		if( _calculateModifier )
		{
			CalculateModifiers();
		}
		
		CalculateResistAverage();
	}

	/// <summary>
	/// Computes 240 / 2^(stat/200), which halves every 200 points: 0 gives 240, 200 gives 120 and
	/// 400 gives 60.
	/// </summary>
	public float PurgeRateFunction(float _stat)
	{
		return (4f / Mathf.Pow(2,_stat / 200f)) * 60f;
	}
	
	/// <summary>
	/// Sums the contiguous index range from perf_res to combo_res in the raw mode arrays, without
	/// the resistance modifiers, and divides by 7.
	/// </summary>
	private void CalculateResistAverage()
	{
		m_averageResist[(int)WeaponMode.YIN] = 0f;
		m_averageResist[(int)WeaponMode.YAN] = 0f;
		for(int i = (int)StatsDefinition.Index.perf_res; i <= (int)StatsDefinition.Index.combo_res; i++)
		{
			m_averageResist[(int)WeaponMode.YIN] += m_statsYin[i];
			m_averageResist[(int)WeaponMode.YAN] += m_statsYan[i];
		}
		m_averageResist[(int)WeaponMode.YIN] /= 7f;
		m_averageResist[(int)WeaponMode.YAN] /= 7f;
	}
	
	/// <summary>
	/// Derives the ammo and handling, shield and speed, and energy and heat modifiers from the
	/// current ActiveStats.
	/// </summary>
	private void CalculateModifiers()
	{
		CheckAmmoBonusAndHandlingPenality();
		CheckShieldBonusAndSpeedPenality();
		CheckEnergyBonusAndHeatPenality();
	}
	
	/// <summary>
	/// Compares structural capacity with weight. A ratio of 1.1 or more gives an ammo bonus, for
	/// example structure 132 and weight 120 give 1 + (12/120) * 0.5 = 1.05. A ratio below 1 gives a
	/// handling penalty, and anything in between clears both.
	/// </summary>
	private void CheckAmmoBonusAndHandlingPenality()
	{
		if( Weight > 0 )//if weight is zero we are in tutorial on your own
		{
			float tempRatio = StructuralCapacity / Weight;
			if( tempRatio >= 1.1f )
			{
				m_ammoBonusActive = true;
				AmmoModifier = 1 + ((StructuralCapacity - Weight) / Weight) * 0.5f;
				
				m_handlingPenality = false;
				HandlingModifier = 1f;
			}
			else if( tempRatio < 1f )
			{
				// With zero structural capacity the handling modifier is left as it was, which
				// avoids a division by zero, while the ammo bonus is still reset.
				if( StructuralCapacity > 0 )
				{
					m_handlingPenality = true;
					// Example: weight 120 on structure 100 is 0.2 over, so 20 * 20 * 0.07 = 28 is
					// added to the baseline 20, a total of 48, and handling becomes 0.52; the Max
					// call keeps it from going below 0.
					float tempPenality = DefaultHandlingPenality + 100 * ((Weight - StructuralCapacity) / StructuralCapacity) * 100 * ((Weight - StructuralCapacity)/StructuralCapacity) * 0.07f;
					HandlingModifier = Mathf.Max(0f, 1f - (tempPenality * 0.01f));
				}
				
				m_ammoBonusActive = false;
				AmmoModifier = 1f;
			}
			else//no bonus no penality
			{
				// In the band from 1.0 up to 1.1, only a penalty below 1 or a bonus above 1 is
				// reset.
				if( HandlingModifier < 1f )
				{
					HandlingModifier = 1f;
				}
				if( AmmoModifier > 1f )
				{
					AmmoModifier = 1f;
				}
				m_ammoBonusActive = false;
				m_handlingPenality = false;
			}
		}
	}
	
	private void CheckShieldBonusAndSpeedPenality()
	{
		if( PowerCapacity > 0f )//if power capacity is zero we are in tutorial on your own, no bonus/ penalities
		{
			// Example: capacity 100 with consumption 80 leaves a surplus of 20, giving a flat
			// shield bonus of 10 that Shield adds on.
			float tempCapacity = PowerCapacity - PowerConsumption;
			if( tempCapacity > 0 ) 
			{
				m_shieldBonusActive = true;
				ShieldBonus = tempCapacity * 0.5f;
				
				m_speedPenality = false;
				SpeedModifier = 1f;
			}
			else if( tempCapacity < 0 )
			{
				m_speedPenality = true;
				// Example: consumption 120 on capacity 100 gives 30 + 20 * 20 * 0.07 = 58, so
				// speed becomes 0.42. At 50% over the result is negative, and the SpeedModifier
				// getter clamps it to 0.
				float tempPenality = DefaultSpeedPenality + 100 * (-tempCapacity / PowerCapacity) * 100 * (-tempCapacity/PowerCapacity) * 0.07f;
				SpeedModifier = 1f - (tempPenality * 0.01f);
				
				m_shieldBonusActive = false;
				ShieldBonus = 0f;
				
			}else//no bonus no penality
			{
				m_shieldBonusActive = false;
				ShieldBonus = 0f;
				
				m_speedPenality = false;
				SpeedModifier = 1f;
			}
		}
	}
	
	private void CheckEnergyBonusAndHeatPenality()
	{
		if( HeatCapacity > 0 )//if heat capacity is zero we are in tutorial on your own
		{
			// A positive margin of heat capacity over heat gives half of it as a flat energy
			// bonus; a negative margin penalises three modifiers at once.
			float tempHeat = HeatCapacity - Heat;
			if( tempHeat > 0 )
			{
				m_energyBonusActive = true;
				EnergyBonus = tempHeat * 0.5f;
				
				m_heatPenality = false;
				EnergyRechargeRateModifier = 1f;
				AbilityCooldownModifier = 1f;
				IgnitionResistanceModifier = 1f;
			}
			else if( tempHeat < 0 )
			{
				m_heatPenality = true;
				// The same quadratic as the speed penalty with a baseline of 40: 10% over gives 40
				// + 7 = 47, so each of the three modifiers becomes 0.53.
				float tempPenality = DefaultHeatPenality + 100 * (-tempHeat / HeatCapacity) * 100 * (-tempHeat/HeatCapacity) * 0.07f;
			
				EnergyRechargeRateModifier = 1f - (tempPenality * 0.01f);
				AbilityCooldownModifier = 1f - (tempPenality * 0.01f);
				IgnitionResistanceModifier = 1f - (tempPenality * 0.01f);
				
				m_energyBonusActive = false;
				EnergyBonus = 0f;
			}
			else//no bonus no penality
			{
				m_energyBonusActive = false;
				EnergyBonus = 0f;
				
				m_heatPenality = false;
				EnergyRechargeRateModifier = 1f;
				AbilityCooldownModifier = 1f;
				IgnitionResistanceModifier = 1f;
			}
		}
	}
	
	/// <summary>
	/// Copies values into the existing modifier array rather than sharing the source's array.
	/// </summary>
	public void CopyStats( StatsModifier _statsMod )
	{
		base.CopyStats(_statsMod);
		for(int i = 0; i < NB_STATS;i++)
		{
			m_statModifier[i] = _statsMod.StatModifier[i];
		}
	}
	/// <summary>
	/// Element i of the argument is the bonus for damage type id i. Null entries are skipped, an
	/// entry already in the list is not added twice, and only the current mode's lists are touched.
	/// </summary>
	public void AddTemporaryAmplifiedDamage(StatBonus[] _bonuses)
	{
		m_totalAmpDmgModHasChanged = true;
		for(int i = 0; i < _bonuses.Length; i++)
		{
			if( _bonuses[i] != null)
			{
				if( !m_amplifyDamageModifier[(int)CurrentMode][i].Contains(_bonuses[i]) )
				{
					m_amplifyDamageModifier[(int)CurrentMode][i].Add(_bonuses[i]);
				}
			}
		}
	}
	
	/// <summary>
	/// Removes each element from the list of the damage type at the same index in the current mode.
	/// </summary>
	public void RemoveTempAmplifiedDamages(StatBonus[] _bonuses)
	{
		m_totalAmpDmgModHasChanged = true;
		for(int i = 0; i < _bonuses.Length; i++)
		{
			m_amplifyDamageModifier[(int)CurrentMode][i].Remove(_bonuses[i]);
		}
	}
	
	public void RemoveTempAmplifiedDamages(int _dTypeID, StatBonus _bonus)
	{
		m_totalAmpDmgModHasChanged = true;
		m_amplifyDamageModifier[(int)CurrentMode][_dTypeID].Remove(_bonus);
	}
	
	/// <summary>
	/// A bonus already in the list is not added again, yet the dirty flag is still set, which costs
	/// one extra re-sum.
	/// </summary>
	public void AddTemporaryBonus(int _statIndex, StatBonus _bonus)
	{
		m_totalBonusHasChanged = true;
		if( !m_bonusList[(int)CurrentMode][_statIndex].Contains(_bonus) )
		{
			m_bonusList[(int)CurrentMode][_statIndex].Add(_bonus);
		}
	}
	public void RemoveTemporaryBonus(int _statIndex, StatBonus _bonus)
	{
		m_totalBonusHasChanged = true;
		m_bonusList[(int)CurrentMode][_statIndex].Remove(_bonus);
	}
	
	public float CurrentResistanceAverage 
	{
		get{ return m_averageResist[(int)CurrentMode];}
	}
	/// <summary>
	/// Returns the live array, so callers see later recalculations and can also change it.
	/// </summary>
	public float[] ResistanceAverage 
	{
		get{ return m_averageResist;}
	}
	
	public float GetResistanceAverage(int _mode)
	{
		return m_averageResist[_mode];
	}
	/// <summary>
	/// Raw load multiplied by WeightModifier, which stays 1 unless a copied or assigned modifier
	/// array changes it.
	/// </summary>
	public override float Weight
	{
		get { return ActiveStats[(int)StatsDefinition.Index.load] * WeightModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.load] = value; }
	}
	
	/// <summary>
	/// Adds the flat surplus-power bonus from CheckShieldBonusAndSpeedPenality on top of the base
	/// shield.
	/// </summary>
	public override float Shield {
		get { return ActiveStats[(int)StatsDefinition.Index.shield] + ShieldBonus;} 
		set { ActiveStats[(int)StatsDefinition.Index.shield] = value; }
	}
	
	/// <summary>
	/// Like the getters that follow, this adds the summed timed bonus to the base value before
	/// applying the multiplier.
	/// </summary>
	public override float ShieldRechargeRate {
		get { return (ActiveStats[(int)StatsDefinition.Index.shield_recharge] + m_totalBonus[(int)StatsDefinition.Index.shield_recharge]) * ShieldRechargeRateModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.shield_recharge] = value; }
	}
	
	public override float RecoverySpeed {
		get { return (ActiveStats[(int)StatsDefinition.Index.recovery_speed] + m_totalBonus[(int)StatsDefinition.Index.recovery_speed]) * RecoverySpeedModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.recovery_speed] = value; }
	}
	
	public override float Handling {
		get { return (ActiveStats[(int)StatsDefinition.Index.handling] + m_totalBonus[(int)StatsDefinition.Index.handling]) * HandlingModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.handling] = value; }
	}
	
	public override float Energy {
		get { return ActiveStats[(int)StatsDefinition.Index.energy] + EnergyBonus;}
		set { ActiveStats[(int)StatsDefinition.Index.energy] = value; }
	}
	
	public override float EnergyRechargeRate {
		get { return (ActiveStats[(int)StatsDefinition.Index.energy_recharge] + m_totalBonus[(int)StatsDefinition.Index.energy_recharge]) * EnergyRechargeRateModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.energy_recharge] = value; }
	}
	
	/// <summary>
	/// Reads the chosen mode's stored speed but adds the total bonus and SpeedModifier computed for
	/// the current mode.
	/// </summary>
	public float GetSpeed(int _mode)
	{
		return ((_mode == (int)WeaponMode.YIN ? m_statsYin[(int)StatsDefinition.Index.speed] : m_statsYan[(int)StatsDefinition.Index.speed]) + m_totalBonus[(int)StatsDefinition.Index.speed]) * SpeedModifier;
	}
	public override float Speed {
		get { return (ActiveStats[(int)StatsDefinition.Index.speed] + m_totalBonus[(int)StatsDefinition.Index.speed]) * SpeedModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.speed] = value; }
	}
	
	public float GetBoostSpeed(int _mode)
	{
		return ((_mode == (int)WeaponMode.YIN ? m_statsYin[(int)StatsDefinition.Index.boost_speed] : m_statsYan[(int)StatsDefinition.Index.boost_speed]) + m_totalBonus[(int)StatsDefinition.Index.boost_speed]) * SpeedModifier;
	}
	public override float BoostSpeed {
		get { return (ActiveStats[(int)StatsDefinition.Index.boost_speed] + m_totalBonus[(int)StatsDefinition.Index.boost_speed]) * SpeedModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.boost_speed] = value; }
	}

	public override float BoostEfficiency {
		get { return (ActiveStats[(int)StatsDefinition.Index.boost] + m_totalBonus[(int)StatsDefinition.Index.boost]) * BoostEfficiencyModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.boost] = value; }
	}
	
	public override float PerforationResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.perf_res] * PerforationResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.perf_res] = value; }
	}
	
	public override float IgnitionResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.ig_res] * IgnitionResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.ig_res] = value; }
	}
	public override float DecayResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.decay_res] * DecayResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.decay_res] = value; }
	}
	
	public override float OverloadResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.overload_res] * OverloadResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.overload_res] = value; }
	}
	
	public override float DetonationResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.detonation_res] * DetonationResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.detonation_res] = value; }
	}
	
	public override float DistortionResistance {
		get { return ActiveStats[(int)StatsDefinition.Index.distort_res] * DistortionResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.distort_res] = value; }
	}
	
	public override float ComboResistance{
		get { return ActiveStats[(int)StatsDefinition.Index.combo_res] * GenesisResistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.combo_res] = value; }
	}
	
	public override float TargetingWidth {
		get { return (ActiveStats[(int)StatsDefinition.Index.targeting_width] + m_totalBonus[(int)StatsDefinition.Index.targeting_width]) * TargetingWidthModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.targeting_width] = value; }
	}
	
	public override float TargetingDistance {
		get { return (ActiveStats[(int)StatsDefinition.Index.targeting_distance] + m_totalBonus[(int)StatsDefinition.Index.targeting_distance]) * TargetingDistanceModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.targeting_distance] = value; }
	}
	
	public override float LockingSpeed {
		get { return (ActiveStats[(int)StatsDefinition.Index.lock_time] + m_totalBonus[(int)StatsDefinition.Index.lock_time]) * LockingSpeedModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.lock_time] = value; }
	}
	
	/// <summary>
	/// After DoneMerging, cd_reduct is a fraction: raw 200 becomes 0.2, which returns 0.8 at a
	/// modifier of 1 or 0.9 at a modifier of 0.5. With no reduction, the modifier itself is
	/// returned.
	/// </summary>
	public override float AbilityCooldown {
		get { 
			float temp = ActiveStats[(int)StatsDefinition.Index.cd_reduct];
			return temp > 0 ? 1f - (temp * AbilityCooldownModifier) : AbilityCooldownModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.cd_reduct] = value; }
	}
	
	
	public override float PurgeRate {
		get { return ActiveStats[(int)StatsDefinition.Index.purge] * PurgeRateModifier;}
		set { ActiveStats[(int)StatsDefinition.Index.purge] = value; }
	}
#region STATS_MODIFIER_PROPERTIES
	/// <summary>
	/// The setter swaps the whole array reference, so the instance then shares its modifiers with
	/// whoever holds that array.
	/// </summary>
	public float[] StatModifier {
		get {return m_statModifier;}
		set { m_statModifier = value;}
	}
	
	private float WeightModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.load];}
	}
	private float StructuralCapacityModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.structure_cap];}
	}
	private float PowerConsumptionModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.power_used];}
	}
	private float PowerCapacityModifier{
		get { return m_statModifier[(int)StatsDefinition.Index.power_cap];}
	}
	private float HeatModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.heat_used];}
	}
	private float HeatCapacityModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.heat_cap];}
	}
	/// <summary>
	/// The shield and energy slots hold flat amounts added to the stat, not multipliers.
	/// </summary>
	private float ShieldBonus {
		get { return m_statModifier[(int)StatsDefinition.Index.shield];}
		set { m_statModifier[(int)StatsDefinition.Index.shield] = value;}
	}
	public float ShieldRechargeRateModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.shield_recharge];}
		set { m_statModifier[(int)StatsDefinition.Index.shield_recharge] = value;}
	}
	private float EnergyBonus {
		get { return m_statModifier[(int)StatsDefinition.Index.energy];}
		set { m_statModifier[(int)StatsDefinition.Index.energy] = value;}
	}
	private float EnergyRechargeRateModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.energy_recharge];}
		set { m_statModifier[(int)StatsDefinition.Index.energy_recharge] = value;}
	}
	private float PerforationResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.structure_cap];}
	}
	private float IgnitionResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.ig_res];}
		set { m_statModifier[(int)StatsDefinition.Index.ig_res] = value;}
	}
	private float DecayResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.decay_res];}
	}
	private float OverloadResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.overload_res];}
	}
	private float DetonationResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.detonation_res];}
	}
	private float DistortionResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float BreachResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float RadiationResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float ImplosionResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float BlackHoleResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float NovaResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float OutbreakResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float FissionResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float CollapseResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float GenesisResistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.distort_res];}
	}
	private float RecoverySpeedModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.recovery_speed];}
	}
	private float HandlingModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.handling];}
		set { m_statModifier[(int)StatsDefinition.Index.handling] = value;}
	}
	private float WingWeaponSlotModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.wings];}
	}
	private float SpeedModifier {
		// Negative values from a heavy power overload read as 0, so speed and boost speed cannot
		// turn negative.
		get { return m_statModifier[(int)StatsDefinition.Index.speed] > 0 ? m_statModifier[(int)StatsDefinition.Index.speed] : 0;}
		set { m_statModifier[(int)StatsDefinition.Index.speed] = value;}
	}
	private float BoostSpeedModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.boost_speed];}
	}
	private float BoostEfficiencyModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.boost];}
	}
	private float PurgeRateModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.purge];}
	}
	private float AbilityCooldownModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.cd_reduct];}
		set { m_statModifier[(int)StatsDefinition.Index.cd_reduct] = value;}
	}
	private float LockingSpeedModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.lock_time];}
	}
	private float TargetingWidthModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.targeting_width];}
		set { m_statModifier[(int)StatsDefinition.Index.targeting_width] = value;}
	}
	public float TargetingDistanceModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.targeting_distance];}
		set { m_statModifier[(int)StatsDefinition.Index.targeting_distance] = value;}
	}
	private float MinimumRangeModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.structure_cap];}
	}
	private float MaximumRangeModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.max_range];}
	}
	public float AccuracyModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.acc];}
	}
	public float FireRateModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.fire_rate];}
		set { m_statModifier[(int)StatsDefinition.Index.fire_rate] = value;}
	}
	public float NumberOfProjectilesModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.num_projectiles];}
	}
	public float ProjectileRangeModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.proj_range];}
	}
	public float AmmoModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.ammo];}
		set { m_statModifier[(int)StatsDefinition.Index.ammo] = value;}
	}
	public float LockingTimeModifier {
		get { return m_statModifier[(int)StatsDefinition.Index.aim_time];}
		set { m_statModifier[(int)StatsDefinition.Index.aim_time] = value;}
	}
	public float DamageModifier{
		get {return m_statModifier[(int)StatsDefinition.Index.dmg_mod];}
		set { m_statModifier[(int)StatsDefinition.Index.dmg_mod] = value;}
	}
	#endregion
	
	/// <summary>
	/// Averages the amplify totals over the listed damage types. Example: totals 0.2 and 0.4 give
	/// 1.6, then 1 + 0.6/2 = 1.3. A missing DamageType returns 1.
	/// </summary>
	public float GetAmplifyDamageModifier(DamageType _dtypes)
	{
		float totalAmp = 1f;
		if( _dtypes )
		{
			for(int i = 0; i < _dtypes.DTypes.Length; i++)
			{
				totalAmp += m_totalAmplifyDamageModifier[(int)_dtypes.DTypes[i]];
			}
			totalAmp = 1f + (totalAmp - 1f) / _dtypes.DTypes.Length;
		}
		
		return totalAmp;
	}
	
	/// <summary>
	/// Exposes the live lists and totals. Editing them directly does not set the dirty flags, so
	/// totals change only after the next add or remove call.
	/// </summary>
	public List<StatBonus>[][] BonusList {get { return m_bonusList;}}
	public float[] TotalBonus {get { return m_totalBonus;}}
	public List<StatBonus>[][] AmplifiedDamages {get { return m_amplifyDamageModifier;}}
}
