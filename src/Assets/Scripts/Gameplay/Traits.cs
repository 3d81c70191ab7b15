using UnityEngine;
using System;
using System.Collections.Generic;

public class Trait : MonoBehaviour {
	public enum ConditionCombination
	{
		AND,
		OR
	}
	// Conditions
	public List<Condition.Type> Conditions;
	public ConditionCombination CombinationType;

	// Properties
	[Serializable]
	public class Property
	{
		static System.Type[] m_propertyTypesArray = new System.Type[] {
			typeof(Augmentation),
			typeof(Degradation),
			typeof(Absorb),
			typeof(Amplify),
			typeof(Restore),
			typeof(Deplete),
			typeof(Reflect),
			typeof(Transmission),
			typeof(Bubble),
			typeof(Aura)
		};

		public enum Type
		{
			AUGMENTATION = 0,
			DEGRADATION,
			ABSORB,
			AMPLIFY,
			RESTORE,
			DEPLETE,
			REFLECT,
			TRANSMISSION,
			BUBBLE,
			AURA,
			COUNT
		};

		public static System.Type GetPropertyType(Type _type)
		{
			return m_propertyTypesArray[(int)_type];
		}

		public Type PropertyType;
		public float Value1;
		public float Value2;
		public float Value3;
		public bool IsActive;

		public virtual void CopyFrom(Property _from) {
			this.PropertyType = _from.PropertyType;
			this.Value1 = _from.Value1;
			this.Value2 = _from.Value2;
			this.Value3 = _from.Value3;
		}

		public virtual void Activate(TargetableObject _target) {
			IsActive = true;
		}

		public virtual void Deactivate(TargetableObject _target) {
			IsActive = false;
		}
	}
	public Property[] Properties;

	public abstract class StatBonusProperty : Property {
		
		protected StatBonus m_bonus;
		
		public override void Activate(TargetableObject _target) {
			IsActive = !m_bonus.IsExpired && IsActive;
			
			if(IsActive == false || m_bonus.Permanent == false) {
				Ship targetShip = _target.GetComponent<Ship>();
				targetShip.ShipStats.AddTemporaryBonus((int)Value1, m_bonus);
				m_bonus.Activate();
			}
			
			base.Activate(_target);
		}
		
		public override void Deactivate(TargetableObject _target) {
			if(IsActive == true && m_bonus.Permanent == true) {
				Ship targetShip = _target.GetComponent<Ship>();
				targetShip.ShipStats.RemoveTemporaryBonus((int)Value1, m_bonus);
			}
			
			base.Deactivate(_target);
		}
	};

	public class Augmentation : StatBonusProperty // Amplify bonus for a stat for a certain period - UPGRADE ONLY
	{
		public override void CopyFrom(Property _from) {
			base.CopyFrom(_from);

			//Value1 == 0 = Command | 1 = Reactor | 2 = Conductor  | 3 = Accumulator | 4 = Generator | 5 = Thruster | 6 = Mass
			
			if(m_bonus == null) m_bonus = new StatBonus();
			m_bonus.BonusStrength = this.Value2;
			m_bonus.ActiveTime = this.Value3;
			m_bonus.Permanent = (Value3 == 0f);
		}
	};
	public class Degradation : StatBonusProperty // Inverse of commands - DOWNGRADE ONLY
	{
		public override void CopyFrom(Property _from) {
			base.CopyFrom(_from);

			//Value1 == 0 = Command | 1 = Reactor | 2 = Conductor  | 3 = Accumulator | 4 = Generator | 5 = Thruster | 6 = Mass
			
			if(m_bonus == null) m_bonus = new StatBonus();
			m_bonus.BonusStrength = -this.Value2;
			m_bonus.ActiveTime = this.Value3;
			m_bonus.Permanent = (Value3 == 0f);
		}
	};
	public class Absorb : Property // Absorb possibility Converts attack into energy - return % to the energy pool - DEFENSIVE
	{
		/*@Value1 - Type of damage [Energy, Electricity, Heat, Explosive, Kinetic] 
		@Value2 - % of absorption*/
	};
	public class Amplify : Property // Bonus damage done by the type of damage - OFFENSIVE
	{
		private StatBonus[] m_dtypesModifiers = new StatBonus[DamageTypeManager.BaseDTypesCount];// To know the Damage type value using index : DamageTypeManager.BaseDTypesNames[i];
		private bool m_permanent;

		/*@Value1 - Bit mask of damage types [Energy = bit 0, Electricity = bit 1, Heat = bit 2, Explosive = bit 3, Kinetic = bit 4] [0 = ALL] 
		@Value2 - % of amplification
		@Value3 - Time of amp*/

		public override void CopyFrom(Property _from) {
			base.CopyFrom(_from);
			m_permanent = (Value3 == 0f);
			for(int i = 0; i < DamageTypeManager.BaseDTypesCount; i++) {
				if(Value1 == 0 || ((byte)Value1 & (1 << i)) > 0x00) {
					if(m_dtypesModifiers[i] == null) m_dtypesModifiers[i] = new StatBonus();
					m_dtypesModifiers[i].BonusStrength = Value2;
					m_dtypesModifiers[i].ActiveTime = Value3;
					m_dtypesModifiers[i].Permanent = m_permanent;
				}
				else { 
					m_dtypesModifiers[i] = null;
				}
			}
		}
		
		public override void Activate(TargetableObject _target) {
			
			if(IsActive == false || m_permanent == false) {
				Ship targetShip = _target.GetComponent<Ship>();
				targetShip.ShipStats.AddTemporaryAmplifiedDamage(m_dtypesModifiers);
				
				for(int i = 0; i < m_dtypesModifiers.Length; i++) {
					if(m_dtypesModifiers[i] != null) m_dtypesModifiers[i].Activate();
				}
			}
			
			base.Activate(_target);
		}
		
		public override void Deactivate(TargetableObject _target) {
			if(IsActive == true && m_permanent == true) {
				Ship targetShip = _target.GetComponent<Ship>();
				targetShip.ShipStats.RemoveTempAmplifiedDamages(m_dtypesModifiers);
			}
			
			base.Deactivate(_target);
		}
	};
	public class Restore : Property // Restore percentage to targeted stat - (@Value3 - per sec) - SUPPORT
	{
		private float m_lastTime = -1f;

		/*@Value1 - Type of restore [0 = Health regen | 1 = Energy supply]
		@Value2 - Instant restore (boost)
		@Value3 - Restore per sec*/

		public override void Activate(TargetableObject _target) {
			base.Activate(_target);
			if(_target != null && _target.IsTargetDestroyed == false) {
				if(Value1 == 0) {
					if(Value2 != 0 && _target.TargetHealth != _target.MaxTargetHealth) {
						_target.ReceiveDamage(-Value2, -1, _target.TargetID);
						_target.Supply(TargetableObject.SupplyTypes.Shield);
					}
					if(Value3 != 0) {
						float curTime = Time.time;
						if(m_lastTime != -1f && _target.TargetHealth != _target.MaxTargetHealth) {
							_target.ReceiveDamage(-Value3 * (curTime - m_lastTime), -1, _target.TargetID);
							_target.Supply(TargetableObject.SupplyTypes.Shield);
						}
						m_lastTime = curTime;
					}
				}
				else if(Value1 == 1) {
					Ship targetShip = _target.GetComponent<Ship>();
					if(targetShip != null) { 
						targetShip.photonView.RPC("SupplyEnergy", targetShip.TheOwner, new object[] { Value2 });
						_target.Supply(TargetableObject.SupplyTypes.Energy);
					}
				}
			}
		}

		public override void Deactivate(TargetableObject _target) {
			m_lastTime = -1f;
		}
	};
	public class Deplete : Property // Deplete resource of targeted stat - (@Value3 - per sec) - ASSAULT
	{
		/*@Value1 - Type of deplete [0 = Health 1 = Energy] [Ignores shields]
		@Value2 - Instant deplete
		@Value3 - Deplete per sec*/
	};
	public class Reflect : Property // Reflect some side effect
	{
		/*Value1 - Type of reflection [0 = Health | 1 = Energy] ignore shield [2 = Electricity]
		@Value2 - Reflect percentage/Bullet nb?
		@Value3 - Duration?*/
	};
	public class Transmission : Property // Damage or Restore the ally (harmful for the enemy) in proximity per sec
	{
		/*@Value1 - Type of transmission [0 = Damage | 1 = Restore] For Hp or energy only
		@Value2 - Instant boost
		@Value3 - Restore/Deplete per sec*/
	};
	public class Bubble : Property // Create a bubble that protect the targeted ally - Create a bubble that weaken the targeted enemy (@Value3 - per sec)
	{
		/*@Value1 - Size of the bubble?
		@Value2 - Percentage of decrease or increase damage
		@Value3 - Usage of energy per sec*/
	};
	public class Aura : Property // Create an aura to all the allied ship in the proximity
	{
		/*@Value1 - Type 
		@Value2 - Bonus for each part
		@Value3 - NULL*/
	};


	
	public void InitProperties()
	{
		Property beforeMaterialization = null; // use of System.Activator to materialize it
		Type propertyType = null; // We will store the Properties as prefabs, BUT they are materialized with System.Activator so they are empty, we need to init them at startup
		for(int i = 0; i < Properties.Length; i++)
		{
			propertyType = Property.GetPropertyType(Properties[i].PropertyType);
			beforeMaterialization = System.Activator.CreateInstance(propertyType) as Property;
			beforeMaterialization.CopyFrom(Properties[i]);
			Properties[i] = beforeMaterialization;
		}
	}

	public void ActivateProperties(TargetableObject _target)
	{
		for(int i = 0; i < Properties.Length; i++)
		{
			Properties[i].Activate(_target);
		}
	}
	public void DeactivateProperties(TargetableObject _target)
	{
		for(int i = 0; i < Properties.Length; i++)
		{
			if(Properties[i].IsActive == true) Properties[i].Deactivate(_target);
		}
	}

	[Serializable]
	public class Condition
	{
		static System.Type[] m_conditionTypesArray = new System.Type[] {
			typeof(PassiveTraitCondition),
			typeof(ContainedTraitCondition),
			typeof(AssaultTraitCondition),
			typeof(ReactionTraitCondition),
			typeof(VengeanceTraitCondition),
			typeof(SaviorTraitCondition),
			typeof(HarvesterTraitCondition),
			typeof(DriftTraitCondition),
			typeof(MomentumTraitCondition),
			typeof(CriticalTraitCondition),
			typeof(ChargedTraitCondition),
			typeof(DefenderTraitCondition),
			typeof(AttackerTraitCondition),
		};
		public enum Type
		{
			PASSIVE = 0,
			CONTAINED,
			ASSAULT,
			REACTION,
			VENGEANCE,
			SAVIOR,
			HARVESTER,
			DRIFT,
			MOMENTUM,
			CRITICAL,
			CHARGED,
			DEFENDER,
			ATTACKER,
			COUNT
		};

		public static System.Type GetConditionType(Type _type)
		{
			return m_conditionTypesArray[(int)_type];
		}

		public Type ConditionType = Type.CONTAINED;
		protected bool m_validCondition = false;

		public virtual void CheckCondition(TargetableObject _target) { }

		public virtual bool IsValidCondition
		{
			get { return m_validCondition; }
		}
	}

	public class PassiveTraitCondition : Condition
	{
		/* "Passive", IDs 2-0-2 : No requirements for Passive Trait 
 		This trait is activated at all times. No requirements for it are to be met. 
 		Example: Motor can have a Passive Trait that boosts Speed  */

		public override bool IsValidCondition
		{
			get { return m_validCondition = true; }
		}
	}
	public class ContainedTraitCondition : Condition
	{
		/* "Contained", IDs 1-0-1 / 4-0-1 / 6-0-1 : Should receive limited amount damage before trait's activation
 		After recovering from destruction this trait remains inactive until ship received a limited amount of damage.
 		After receiving desired amount of damage, this trait is activated. Requires added amount of damage to activate
 		Examples: - Prototype Health Regeneration, Prototype Ranged Damage Boost; - Imperial Long Range Blasters, Imperial Siege Energy Core
*/
		public override bool IsValidCondition
		{
			get { return m_validCondition = true; }
		}
	}
	public class AssaultTraitCondition : Condition
	{
		/* "Assault", ID 4-0-2 : Requires having an ally in proximity to activate. 
 		This trait is only activated when ally ships are near by. Allows teams to benefit from sticking together, 
 		or provides specific benefits to certain ship formations.
 		Example: Imperial Attack Formation: Increased max speed and weapon damage (if near ally frigates) */
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class ReactionTraitCondition : Condition
	{
		/* "Reaction", IDs: 4-0-3 / 3-0-3 : Requirement - ally needs to be destroyed. 
 		This trait is activated after some ally is destroyed and lasts for limited amount of time 
 		(expires if not enough allies were destroyed noticed). 
 		Allows defensive teams to gain bonuses that discourage opponents from destroying and helping reinforce defensive squad. 
 		This boosts should be temporary and last short for this trait to work, but possibly can scale with number of ally ships destroyed
 		Example: Imperial Anger Formation: Exponentially increases weapon damage after nearby ally destroyed (wears off) ; 
 		Example: Prototype Fundamental Function: Nearby allies receive a boost after some sub-boss/boss type ship is destroyed
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class VengeanceTraitCondition : Condition
	{
		/* "Vengeance", ID 3-0-4: Requirement - ally needs to be attacked. 
 		This trait is activated when an ally is attacked within area. Allows defensive teams to gain bonuses that discourage 
 		opponents from attacking allied ships.
 		Example: Prototype Parental Care: Nearby allies receive a boost after receiving any damage
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class SaviorTraitCondition : Condition
	{
		/* "Savior", ID 1-0-5: Boost for returning (respawn) allies. 
 		This trait is activated for when there are total of 5-6 ships in friendly team. 
 		Is a support boost for returning allies, which have little to no upgrades or experience ship wise. 
 		This trait usually benefits one specific class (how defined ?) of allies, for example, only Motor Class ships, 
 		according to their main purpose (tight formation: can it be that all motor ships are rendered useless if it is a complete lone wolf team?) 
 		Also effect may be dummied down to encourage following the formation, as ships that lack appropriate upgrades will 
 		benefit less than fully upgraded or formation following ships..
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class HarvesterTraitCondition : Condition
	{
		/* "Harvester", ID 6-0-6: Boost with energy pick ups. 
 		Activates for a limited amount of time after energy pick up possible to run in random order during match. 
 		Allows alliance to take advantage of energy disruptions by boosting all aspects of their ships,
 		encouraging cooperation and preventing being confined to specific classes of ships.
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class DriftTraitCondition : Condition
	{
		/* "Drift", IDs 6-0-7 / 5-0-7 : Requirement: speed activation.
 		This trait is activated when a ship reaches specific % of maximum possible speed, ramping it up to its full potential 
 		when maximum speed is reached. Requires to be active for a little time to start ramping up (1st second or so doesn't count).
 		Discourage boosting from outside and promotes using boosts as main source of propulsion, plus allow transport ships to 
 		be much more useful.
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class MomentumTraitCondition : Condition
	{
		/* "Momentum", ID 1-0-8: To be used with Fluid trait, requires more speed to reach max potential 
 		This particular trait only gets fully activated after shin having reached Fluid trait max potential. 
 		Allows to maximize possible damage of companion Fluid trait ship, while also give almost unmatched speed to such
 		particularly set up ship.
*/
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = false;
		}
	}
	public class CriticalTraitCondition : Condition
	{
		/* "Critical", IDs 3-0-9 / 5-6-9: Conditioned by shields damage
 		Method of getting this trait is by receiving damage. 
 		Once ship has been damaged, this trait is activated by itself. Bonus is active as long as ship is damaged. 
 		For small % of damage - small boost and vice versa. Meaning that after repairing your ship you lose the bonus, but that bonus comes at the cost of health.
*/
		public float ShieldRatioTrigger = 0.33f;
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = ((_target.TargetHealth / _target.MaxTargetHealth) < ShieldRatioTrigger);
		}
	}
	public class ChargedTraitCondition : Condition
	{
		/* "Charged", IDs 1-0-10 / 3-0-10 / 6-0-10 : Conditioned by tank filled % or time period when full
 		Concept is the opposite of Critical. In order to get this trait, ship shielding has to have filled. 
 		Depending on the percent of completion, boosts become greater. For sticking to goal, small boost is permanent. 
 		Permanent etc. boost my be represented by health regeneration, damage boost, etc. 
 		Encourages to strategize by maintaining health, not risking more by trying to suppress enemies by sacrificing health, 
 		doesn't require full health to get full bonus, yet can't be exploited by letting health get low and regenerating it's 10% to gain 100% of the bonus 
 		back (!)
*/
		public float ShieldRatioTrigger = 0.70f;
		public override void CheckCondition(TargetableObject _target) {
			m_validCondition = ((_target.TargetHealth / _target.MaxTargetHealth) > ShieldRatioTrigger);
		}
	}
	public class DefenderTraitCondition : Condition
	{
		/* "Defender", ID - 4-0-11: Requirement - any ally must be in area. 
 		This trait is activated when an ally is in area, allows intuition for team coordination.
*/
		public float Radius = 200f;
		private float m_lastCheckTime = 0f;

		public override void CheckCondition(TargetableObject _target) {
			float curTime = Time.time;
			if(curTime - m_lastCheckTime >= 1f) {
				m_validCondition = false;
				m_lastCheckTime = curTime;
				
				Collider[] hitsColliders = Physics.OverlapSphere(_target.transform.position, Radius, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks);
				if(hitsColliders.Length > 0) {
					TargetableObject targetObj = null;
					for(int i = 0; i < hitsColliders.Length; i++) {
						targetObj = UnityEngineExtensions.RetreiveTargetObjFromCollider(hitsColliders[i]);
						if(targetObj != null &&	targetObj.Name == "Hull" && targetObj.ServerTeam == _target.ServerTeam) {
							m_validCondition = true; break;
						}
					}
				}
			}
		}
	}
	public class AttackerTraitCondition : Condition
	{
		/* "Attacker", ID - 4-0-12: Requirement - enemy has to be in area. 
 		This trait is activated when an enemy appears in area, allows easier tracking of enemy positioning*/
		public float Radius = 200f;
		private float m_lastCheckTime = 0f;
		
		public override void CheckCondition(TargetableObject _target) {
			float curTime = Time.time;
			if(curTime - m_lastCheckTime >= 1f) {
				m_validCondition = false;
				m_lastCheckTime = curTime;
				
				Collider[] hitsColliders = Physics.OverlapSphere(_target.transform.position, Radius, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks);
				if(hitsColliders.Length > 0) {
					TargetableObject targetObj = null;
					for(int i = 0; i < hitsColliders.Length; i++) {
						targetObj = UnityEngineExtensions.RetreiveTargetObjFromCollider(hitsColliders[i]);
						if(targetObj != null &&	targetObj.Name == "Hull" && targetObj.ServerTeam != _target.ServerTeam) {
							m_validCondition = true; break;
						}
					}
				}
			}
		}
	}
}
