/*
 * Stores a part's stats as two float arrays, one per Yin/Yan mode, each indexed by StatName, plus
 * a damage-type list per mode. CurrentMode selects which array ActiveStats returns, and every
 * named property reads or writes one slot of that array, so switching mode changes all property
 * values at once. Part fills the arrays from StatsManager and keeps CurrentMode in line with its
 * owner. GetResistance maps damage types onto the resistance properties.
 */
using UnityEngine;

[System.Serializable]
public class Stats : MonoBehaviour
{
    //-------------
    // Constants
    //-------------
    public enum Marks
    {
        Mk1 = 0,
        Mk2,
        Mk3,
        Mk4,
        COUNT
    }

    /// <summary>
    /// Each entry's value is its index in the stat arrays; COUNT is 38.
    /// </summary>
    public enum StatName
    {
        // General Stats
        Weight = 0,
        StructuralCapacity,
        PowerConsumption,
        PowerCapacity,
        Heat,
        HeatCapacity,
        Shield,
        ShieldRechargeRate,
        Energy,
        EnergyRechargeRate,

        // Damage Resistance Stats
        PerforationResistance,  // 10
        DecayResistance,
        DistortionResistance,
        IgnitionResistance,
        OverLoadResistance,
        DetonationResistance,
        ComboResistance,

        // Recovery Speed: efficiency of the passive bonus of specific Parts
        RecoverySpeed,          // 17
        
        // Specific Stats
        Handling,
        /// <summary>
        /// Handling is index 18, so WingWeaponSlot is 19 and Speed is 20.
        /// </summary>
        WingWeaponSlot,
        Speed,
        BoostSpeed,                   // Boost Speed
        BoostEfficiency,                   // Boost Efficiency

        // Ship weapon Stats
        PurgeRate,              // Activation Speed
        AbilityCooldown,        // Activation Cooldown
        LockingSpeed,
        TargetingWidth,
        TargetingDistance,
        MinimumRange,
        MaximumRange,

        Accuracy,
        FireRate,
        NumberOfProjectiles,
        ProjectileRange,
        Ammo,
        LockingTime,
        MaxLockedTarget,
        Damage,                 // 37

        COUNT
    }

	/// <summary>
	/// The values double as array indices, Yin 0 and Yan 1, as in Part's trait array.
	/// </summary>
	public enum PartMode
	{
		Yin=0,
		Yan
	}

    public enum WeaponMode
    {
        /// <summary>
        /// Mirrors PartMode, so a cast between the two keeps the same 0 or 1.
        /// </summary>
        YIN = PartMode.Yin,
        YAN = PartMode.Yan
    }

    // Stats columns of a part in the database, in StatName order
    public enum StatsID
    {
        /// <summary>
        /// These alias existing slots: ROLL_SPEED shares index 20 with Speed and AIM_VELOCITY
        /// shares 21 with BoostSpeed. Reading or writing either name touches the same value.
        /// </summary>
        ROLL_SPEED = StatName.Speed,
        AIM_VELOCITY = StatName.BoostSpeed,
        COUNT = StatName.COUNT
    }

    public enum PartStat
    {
        /// <summary>
        /// Shares index 36 with MaxLockedTarget.
        /// </summary>
        CAPACITY = StatName.MaxLockedTarget
    }

    public const int DamageTypeID = 10;
    public const int WeaponSpecificID = 28;
    /// <summary>
    /// 38, the length of each mode's stat array.
    /// </summary>
    public const int NB_STATS = (int)StatName.COUNT;
    /// <summary>
    /// Number of modes, matching the two PartMode values.
    /// </summary>
    public const int NB_MODE = 2;

    // -------------
    // Serialized Variables
    // -------------
    public Stats.PartMode     CurrentMode;

    [SerializeField]
    protected DamageTypeManager.DamageTypes[]   m_yinDTypes;
    [SerializeField]
    protected DamageTypeManager.DamageTypes[]   m_yanDTypes;

    /// <summary>
    /// Separate from Part.CurrentMark; nothing in this class reads it.
    /// </summary>
    public int      CurrentMark = 1;

    [SerializeField]
    protected float[]   m_statsYin = new float[(int)Stats.StatName.COUNT];
    [SerializeField]
    protected float[]   m_statsYan = new float[(int)Stats.StatName.COUNT];

    #region Stats Methods

    // Switch active YinYan Mode
    public virtual void SwitchMode()
    {
        // Only CurrentMode changes. The stored arrays stay as they are, and the properties start
        // reading the other one.
        CurrentMode = (CurrentMode == Stats.PartMode.Yin) ? Stats.PartMode.Yan : Stats.PartMode.Yin;
    }

    /// <summary>
    /// Copies values one by one into this object's existing arrays, so later changes to _stats do
    /// not show here. Both objects need NB_STATS entries in each mode.
    /// </summary>
    public void CopyStats(Stats _stats)
    {
        for (int i = 0; i < (int)Stats.StatName.COUNT; ++i)
        {
            m_statsYin[i] = _stats.YinStats[i];
            m_statsYan[i] = _stats.YanStats[i];
        }
    }


    /// <summary>
    /// Reads from the active mode. Each of the six base types has its own resistance, every
    /// combination type (Genesis included) uses ComboResistance, and any other type gives 0.
    /// </summary>
    public virtual float GetResistance(DamageTypeManager.DamageTypes _type)
    {
        switch (_type)
        {
            case DamageTypeManager.DamageTypes.Perforation:
                return PerforationResistance;
            case DamageTypeManager.DamageTypes.Decay:
                return DecayResistance;
            case DamageTypeManager.DamageTypes.Distortion:
                return DistortionResistance;
            case DamageTypeManager.DamageTypes.Ignition:
                return IgnitionResistance;
            case DamageTypeManager.DamageTypes.Overload:
                return OverloadResistance;
            case DamageTypeManager.DamageTypes.Detonation:
                return DetonationResistance;
            case DamageTypeManager.DamageTypes.Breach:
            case DamageTypeManager.DamageTypes.Radiation:
            case DamageTypeManager.DamageTypes.Implosion:
            case DamageTypeManager.DamageTypes.BlackHole:
            case DamageTypeManager.DamageTypes.Nova:
            case DamageTypeManager.DamageTypes.Outbreak:
            case DamageTypeManager.DamageTypes.Fission:
            case  DamageTypeManager.DamageTypes.Collapse:
                return ComboResistance;
            case DamageTypeManager.DamageTypes.Genesis:
                return ComboResistance;
            default:
                return 0;
        }
    }
    #endregion

    #region Accessors

    /// <summary>
    /// The getter returns the live array, so writing an element through it changes the stored stats
    /// of the current mode. The setter replaces only the current mode's array. The getter returns
    /// null only if CurrentMode holds a value other than Yin or Yan.
    /// </summary>
    public float[] ActiveStats 
    {
        get
        {
            float[] ret = null;

            if (CurrentMode == Stats.PartMode.Yin)
                ret = m_statsYin;
            else if (CurrentMode == Stats.PartMode.Yan)
                ret = m_statsYan;

            return ret;
        }
        set
        {
            if (CurrentMode == Stats.PartMode.Yin)
                m_statsYin = value;
            else if (CurrentMode == Stats.PartMode.Yan)
                m_statsYan = value;
        }
    }

    /// <summary>
    /// Any mode other than Yin gives the Yan list.
    /// </summary>
    public DamageTypeManager.DamageTypes[] CurrentDTypes { get { return (CurrentMode == Stats.PartMode.Yin) ? m_yinDTypes : m_yanDTypes; } }

    // Armada stats
    public float[] YinStats { get { return m_statsYin; } set { m_statsYin = value; } }
    public float[] YanStats { get { return m_statsYan; } set { m_statsYan = value; } }
    public DamageTypeManager.DamageTypes[] YinDTypes { get { return m_yinDTypes; } set { m_yinDTypes = value; } }
    public DamageTypeManager.DamageTypes[] YanDTypes { get { return m_yanDTypes; } set { m_yanDTypes = value; } }

    // General Stats
    public virtual float Weight { get { return ActiveStats[(int)StatName.Weight]; } set { ActiveStats[(int)StatName.Weight] = value; } }
    public float StructuralCapacity { get { return ActiveStats[(int)StatName.StructuralCapacity]; } set { ActiveStats[(int)StatName.StructuralCapacity] = value; } }
    public float PowerConsumption { get { return ActiveStats[(int)StatName.PowerConsumption]; } set { ActiveStats[(int)StatName.PowerConsumption] = value; } }
    public float PowerCapacity { get { return ActiveStats[(int)StatName.PowerCapacity]; } set { ActiveStats[(int)StatName.PowerCapacity] = value; } }
    public float Heat { get { return ActiveStats[(int)StatName.Heat]; } set { ActiveStats[(int)StatName.Heat] = value; } }
    public float HeatCapacity { get { return ActiveStats[(int)StatName.HeatCapacity]; } set { ActiveStats[(int)StatName.HeatCapacity] = value; } }
    public virtual float Shield { get { return ActiveStats[(int)StatName.Shield]; } set { ActiveStats[(int)StatName.Shield] = value; } }
    public virtual float ShieldRechargeRate { get { return ActiveStats[(int)StatName.ShieldRechargeRate]; } set { ActiveStats[(int)StatName.ShieldRechargeRate] = value; } }
    public virtual float Energy { get { return ActiveStats[(int)StatName.Energy]; } set { ActiveStats[(int)StatName.Energy] = value; } }
    public virtual float EnergyRechargeRate { get { return ActiveStats[(int)StatName.EnergyRechargeRate]; } set { ActiveStats[(int)StatName.EnergyRechargeRate] = value; } }

    // Damage Resistance Stats
    public virtual float PerforationResistance { get { return ActiveStats[(int)StatName.PerforationResistance]; } set { ActiveStats[(int)StatName.PerforationResistance] = value; } }
    public virtual float IgnitionResistance { get { return ActiveStats[(int)StatName.IgnitionResistance]; } set { ActiveStats[(int)StatName.IgnitionResistance] = value; } }
    public virtual float DecayResistance { get { return ActiveStats[(int)StatName.DecayResistance]; } set { ActiveStats[(int)StatName.DecayResistance] = value; } }
    /// <summary>
    /// The property is spelled differently from the enum entry OverLoadResistance; both refer to
    /// index 14.
    /// </summary>
    public virtual float OverloadResistance { get { return ActiveStats[(int)StatName.OverLoadResistance]; } set { ActiveStats[(int)StatName.OverLoadResistance] = value; } }
    public virtual float DetonationResistance { get { return ActiveStats[(int)StatName.DetonationResistance]; } set { ActiveStats[(int)StatName.DetonationResistance] = value; } }
    public virtual float DistortionResistance { get { return ActiveStats[(int)StatName.DistortionResistance]; } set { ActiveStats[(int)StatName.DistortionResistance] = value; } }
    public virtual float ComboResistance { get { return ActiveStats[(int)StatName.ComboResistance]; } set { ActiveStats[(int)StatName.ComboResistance] = value; } }

    // Recovery Speed: efficiency of the passive bonus of specific Parts
    public virtual float RecoverySpeed { get { return ActiveStats[(int)StatName.RecoverySpeed]; } set { ActiveStats[(int)StatName.RecoverySpeed] = value; } }

    //Handling
    public virtual float Handling { get { return ActiveStats[(int)StatName.Handling]; } set { ActiveStats[(int)StatName.Handling] = value; } }
    //WingWeaponSlot
    public float WingWeaponSlot { get { return ActiveStats[(int)StatName.WingWeaponSlot]; } set { ActiveStats[(int)StatName.WingWeaponSlot] = value; } }
    //Speed
    public virtual float Speed { get { return ActiveStats[(int)StatName.Speed]; } set { ActiveStats[(int)StatName.Speed] = value; } }
    //BoostSpeed
    public virtual float BoostSpeed { get { return ActiveStats[(int)StatName.BoostSpeed]; } set { ActiveStats[(int)StatName.BoostSpeed] = value; } }
    //BoostEfficiency
    public virtual float BoostEfficiency { get { return ActiveStats[(int)StatName.BoostEfficiency]; } set { ActiveStats[(int)StatName.BoostEfficiency] = value; } }

    // Ship weapon Stats
    //Activation Speed
    public virtual float PurgeRate { get { return ActiveStats[(int)StatName.PurgeRate]; } set { ActiveStats[(int)StatName.PurgeRate] = value; } }
    //Activation Cooldown
    public virtual float AbilityCooldown { get { return ActiveStats[(int)StatName.AbilityCooldown]; } set { ActiveStats[(int)StatName.AbilityCooldown] = value; } }
    //LockingSpeed
    public virtual float LockingSpeed { get { return ActiveStats[(int)StatName.LockingSpeed]; } set { ActiveStats[(int)StatName.LockingSpeed] = value; } }
    //TargetingWidth
    public virtual float TargetingWidth { get { return ActiveStats[(int)StatName.TargetingWidth]; } set { ActiveStats[(int)StatName.TargetingWidth] = value; } }
    //TargetingDistance
    public virtual float TargetingDistance { get { return ActiveStats[(int)StatName.TargetingDistance]; } set { ActiveStats[(int)StatName.TargetingDistance] = value; } }
    //MinimumRange
    public virtual float MinimumRange { get { return ActiveStats[(int)StatName.MinimumRange]; } set { ActiveStats[(int)StatName.MinimumRange] = value; } }
    //MaximumRange
    public virtual float MaximumRange { get { return ActiveStats[(int)StatName.MaximumRange]; } set { ActiveStats[(int)StatName.MaximumRange] = value; } }
    //Accuracy
    public float Accuracy { get { return ActiveStats[(int)StatName.Accuracy]; } set { ActiveStats[(int)StatName.Accuracy] = value; } }
    //FireRate
    public float FireRate { get { return ActiveStats[(int)StatName.FireRate]; } set { ActiveStats[(int)StatName.FireRate] = value; } }
    //NumberOfProjectiles
    public float NumberOfProjectiles { get { return ActiveStats[(int)StatName.NumberOfProjectiles]; } set { ActiveStats[(int)StatName.NumberOfProjectiles] = value; } }
    //ProjectileRange
    public float ProjectileRange { get { return ActiveStats[(int)StatName.ProjectileRange]; } set { ActiveStats[(int)StatName.ProjectileRange] = value; } }
    //Ammo
    public float Ammo { get { return ActiveStats[(int)StatName.Ammo]; } set { ActiveStats[(int)StatName.Ammo] = value; } }
    //LockingTime
    public float LockingTime { get { return ActiveStats[(int)StatName.LockingTime]; } set { ActiveStats[(int)StatName.LockingTime] = value; } }
    /// <summary>
    /// Stored as a float and truncated toward zero on read, so 2.9 gives 2. The setter stores the
    /// int back as a float.
    /// </summary>
    public int MaxLockedTarget { get { return (int)ActiveStats[(int)StatName.MaxLockedTarget]; } set { ActiveStats[(int)StatName.MaxLockedTarget] = value; } }
    /// <summary>
    /// Index 37, the last slot before COUNT.
    /// </summary>
    public virtual float Damage { get { return ActiveStats[(int)StatName.Damage]; } set { ActiveStats[(int)StatName.Damage] = value; } }

    #endregion
}
