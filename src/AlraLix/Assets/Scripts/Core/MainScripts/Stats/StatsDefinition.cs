/*
 * Maps the short stat keys to slots of the ship's stats. Each Index member takes the integer value
 * of a Stats.StatName, so a key such as heat_cap indexes a stats array directly.
 */
using UnityEngine;

// Names of the ship stats as StatsModifier reads them, at the index of the matching Stats.StatName
public static class StatsDefinition
{
	/// <summary>
	/// Taken from Stats rather than counted here, so arrays sized with it keep the same length as
	/// those of Stats.
	/// </summary>
	public const int NB_STATS = Stats.NB_STATS;

	/// <summary>
	/// Casting a key to int gives the slot of its StatName; reordering StatName moves these values
	/// with it.
	/// </summary>
	public enum Index
	{
		load = Stats.StatName.Weight,
		structure_cap = Stats.StatName.StructuralCapacity,
		power_used = Stats.StatName.PowerConsumption,
		power_cap = Stats.StatName.PowerCapacity,
		heat_used = Stats.StatName.Heat,
		heat_cap = Stats.StatName.HeatCapacity,
		shield = Stats.StatName.Shield,
		shield_recharge = Stats.StatName.ShieldRechargeRate,
		energy = Stats.StatName.Energy,
		energy_recharge = Stats.StatName.EnergyRechargeRate,
		perf_res = Stats.StatName.PerforationResistance,
		decay_res = Stats.StatName.DecayResistance,
		distort_res = Stats.StatName.DistortionResistance,
		ig_res = Stats.StatName.IgnitionResistance,
		overload_res = Stats.StatName.OverLoadResistance,
		detonation_res = Stats.StatName.DetonationResistance,
		combo_res = Stats.StatName.ComboResistance,
		recovery_speed = Stats.StatName.RecoverySpeed,
		handling = Stats.StatName.Handling,
		wings = Stats.StatName.WingWeaponSlot,
		speed = Stats.StatName.Speed,
		boost_speed = Stats.StatName.BoostSpeed,
		boost = Stats.StatName.BoostEfficiency,
		purge = Stats.StatName.PurgeRate,
		cd_reduct = Stats.StatName.AbilityCooldown,
		/// <summary>
		/// lock_time and aim_time are two separate keys on different StatNames (LockingSpeed and
		/// LockingTime), not aliases.
		/// </summary>
		lock_time = Stats.StatName.LockingSpeed,
		targeting_width = Stats.StatName.TargetingWidth,
		targeting_distance = Stats.StatName.TargetingDistance,
		max_range = Stats.StatName.MaximumRange,
		acc = Stats.StatName.Accuracy,
		fire_rate = Stats.StatName.FireRate,
		num_projectiles = Stats.StatName.NumberOfProjectiles,
		proj_range = Stats.StatName.ProjectileRange,
		ammo = Stats.StatName.Ammo,
		aim_time = Stats.StatName.LockingTime,
		dmg_mod = Stats.StatName.Damage
	}
}
