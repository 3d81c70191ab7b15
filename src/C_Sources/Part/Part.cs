/*
 * Base component for a ship part. On InitPart it keeps only the chosen mark's child and attaches
 * itself under the owner's slot for its part type. It then loads its visual prefab, copies its Yin
 * and Yan stats and damage types for that mark from StatsManager, reads species compatibility and
 * merges its stats into the owner. Once m_partInitialized is set, Update keeps the part's mode
 * equal to the owner's. Awake must run before InitPart so that PartStats and SpeciesCompatibility
 * exist; InitPart calls it again if stats are still missing.
 */
using UnityEngine;


public class Part : Photon.MonoBehaviour
{
    //-------------
	// Enums
	//-------------
    public enum PartTypeIDs
    {
        HULL = 0,
        COCKPIT,
        WINGS,
        THRUSTERS,
        POWER_CORE,
        SHIELD_GENERATOR,
        MAIN_COMPUTER,
        WEAPON_CONTROL_UNIT,
        DEVICE,
        ADD_ON,
        MAIN_WEAPON,
        WING_WEAPON1,
        WING_WEAPON2,
        /// <summary>
        /// COUNT is 13, the length of both name tables below.
        /// </summary>
        COUNT
    }

    public enum SpeciesID
    {
        HUMAN,
        GUANTRI,
        AR_BLOSSOM,
        CHORION,
        COUNT
    }

    //-------------
	// Static variables
	//-------------
    public static string[] PART_NATURE_NAME = {
        "Hull", "Cockpit", "Wings", "Thrusters", "PowerCore",
		"Shield", "MainComputer", "WCU", "Device", "AddOn",
		"Weapons", "Weapons", "Weapons"
    };

    /// <summary>
    /// Indexed by PartTypeIDs, like PART_NATURE_NAME above, which names the child of the owner's
    /// "Parts" object that holds the part. The three weapon slots share "Weapons" there and
    /// "_Weapons" here. Visual paths take the form "_Parts/_Visuals/_Hulls/12_v" for a hull with
    /// ShopID 12.
    /// </summary>
    public static string[] PART_RES_PATH = {
        "_Hulls", "_Cockpits", "_Wings", "_Thrusters", "_PowerCores",
		"_Shields", "_MainComputers", "_WeaponControlUnits", "_Species", "Add-On",
		"_Weapons", "_Weapons", "_Weapons"
    };

	//-------------
	// Class variables
	//-------------
    public Transform    PartsVisuals;
    /// <summary>
    /// Indexed by SpeciesID; Awake sizes it to 4, one entry per species.
    /// </summary>
    public bool[]       SpeciesCompatibility;
    public int          ShopID;
    public string       Name;

    protected Stats     m_partStats;
    protected Transform m_owner;
    protected StatsModifier m_ownerStats;
    protected PartTypeIDs   m_nature;
    protected bool          m_partInitialized = false;
    protected bool          m_partHasBeenPositioned = false;

    public PartMarkInfo CurrentMarkInfo;
    /// <summary>
    /// Mark number starting at 1. It stays -1 until InitPart or SetPlayerPart assigns one.
    /// </summary>
    public int CurrentMark = -1;
    /// <summary>
    /// Traits of the current mark, indexed by PartMode: [0] is Yin and [1] is Yan.
    /// </summary>
    private Trait[][] m_traits = new Trait[2][];

    #region Init and Updates
    
    protected void Start()
    {
        
    }

    
    protected void Awake()
    {
        // Replaces any serialized values, so compatibility comes only from InitPart.
        SpeciesCompatibility = new bool[4];

        Stats s = GetComponent<Stats>();
        if (s)  PartStats = s;
        else    Debug.LogError("Could not retrieve stats. The Stats script might be missing");
    }


    /// <summary>
    /// CurrentMark must be between 1 and Stats.Marks.COUNT (4), and its "MarkN" child must exist;
    /// the other mark children are destroyed. Example: CurrentMark 2 keeps "Mark2" and destroys
    /// "Mark1", "Mark3" and "Mark4" where present.
    /// </summary>
    protected virtual void RetrievePartMarkSpecificInfo()
    {
        // Delete other versions
        Transform t = null;
        for (int i = 1; i <= (int)Stats.Marks.COUNT; ++i)
        {
            t = transform.Find("Mark" + i);

            if (i == CurrentMark)   CurrentMarkInfo = t.GetComponent<PartMarkInfo>();
            else if (t)             Destroy(t.gameObject);
        }

        m_traits[(int)Stats.PartMode.Yin] = CurrentMarkInfo.YinMode.Traits;
        m_traits[(int)Stats.PartMode.Yan] = CurrentMarkInfo.YanMode.Traits;
    }

    
    public virtual void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
    {
        // Parts visual stuffs
        CurrentMark = _mark;
        // Runs first so that m_traits is filled before the owner's ship receives the traits below.
        RetrievePartMarkSpecificInfo();

        transform.parent = _owner.transform.Find("Parts/" + PART_NATURE_NAME[_partNature]);
        m_nature = (PartTypeIDs)_partNature;

        if (PartsVisuals == null)
        {
            PartsVisuals = (Transform)Resources.Load("_Parts/_Visuals/" + PART_RES_PATH[(int)m_nature] + "/" + ShopID + "_v", typeof(Transform));
        }

        // Covers InitPart being called before this object's Awake has run.
        if (PartStats == null)   Awake();

        // Adding owner
        m_owner = _owner;
        m_ownerStats = _ownerStats;
        if (Owner)
        {
            transform.localPosition = Vector3.zero;

            Ship ownerShip = m_owner.GetComponent<Ship>();
            // Hands the trait arrays of both modes to the owning ship.
            if (ownerShip)  ownerShip.AddTraits(m_traits);
        }

        // Add stats
        PartInfo info = StatsManager.GetPart(ShopID);
        if (info != null)
        {
            // The stats tables are indexed from 0 while marks start at 1, so mark 1 reads entry 0.
            PartStats.YinStats = info.PartStatsYin[CurrentMark - 1];
            PartStats.YanStats = info.PartStatsYan[CurrentMark - 1];

            PartStats.YinDTypes = info.DamageTypes[(int)Stats.PartMode.Yin][CurrentMark - 1];
            PartStats.YanDTypes = info.DamageTypes[(int)Stats.PartMode.Yan][CurrentMark - 1];

            Name = info.PartName;

            if (info.DamageTypes[(int)Stats.PartMode.Yin][CurrentMark - 1].Length > 0)
            {
                DamageType dType = GetComponent<DamageType>();
                // Only the Yin damage types are passed to the DamageType component.
                if (dType)  dType.SetDTypes(info.DamageTypes[(int)Stats.PartMode.Yin][CurrentMark - 1]);
            }

            if (!string.IsNullOrEmpty(info.PartCompability))
            {
                // Compatibility is a ';'-separated list of 1-based species numbers; "1;3" sets
                // HUMAN and AR_BLOSSOM. A non-numeric entry makes int.Parse throw.
                string[] speciesArray = info.PartCompability.Split(';');
                int speciesID = 0;

                for (int i = 0; i < speciesArray.Length; ++i)
                {
                    speciesID = int.Parse(speciesArray[i]);
                    SpeciesCompatibility[speciesID - 1] = true;
                }
            }
        }
        else
            Debug.LogError("Could not retrieve stats for Part " + ShopID);

        // Runs even when StatsManager had no entry for this ShopID.
        IncreaseOwnerStats();
    }

    
    public void IncreaseOwnerStats ()
    {
        m_ownerStats.MergeStats (PartStats);
    }
    

    protected virtual void LateInit()
    {
        
    }


	protected virtual void PositionPart()
    {
        if (PartsVisuals == null)
        {
            Debug.LogError("Some Resources Files are missings. " + ShopID + " visuals Prefab.");
        }
    }

    
    /// <summary>
    /// The part's mode is not synchronised until m_partInitialized is set, which ShipPart.LateInit
    /// does.
    /// </summary>
    protected void Update ()
    {
        if (m_partInitialized)
        {
            if (PartStats.CurrentMode != OwnerStats.CurrentMode)
                PartStats.CurrentMode = OwnerStats.CurrentMode;
        }
	}


    /// <summary>
    /// m_nature must already be set, since it selects both the slot and the visuals folder. The
    /// ship is found by the name "Ship ", then the player ID, a space and the ShipNumber enum name.
    /// </summary>
    protected void SetPlayerPart(PhotonPlayer _player, int _playerID, int _shipID, int _mark)
    {
        CurrentMark = _mark;

        GameObject ship = GameObject.Find("Ship " + _playerID + " " + (Ship.ShipNumber)_shipID);
        if (ship)   transform.parent = ship.transform.Find("Parts/" + PART_NATURE_NAME[(int)m_nature]);
        else        Debug.LogError("Could not find Ship " + _playerID + " " + (Ship.ShipNumber)_shipID);

        if (PartsVisuals == null)
        {
            PartsVisuals = (Transform)Resources.Load("_Parts/_Visuals/" + PART_RES_PATH[(int)m_nature] + "/" + ShopID + "_v", typeof(Transform));
        }
    }

    #endregion


    #region Accessors

    public bool IsInitialized
    {
        get { return m_partInitialized; }
    }

    /// <summary>
    /// The owner's MovableObject decides when present; otherwise the master client counts as local.
    /// </summary>
    public bool IsLocalPlayer
    {
        get
        {
            if (Owner && Owner.GetComponent<MovableObject>() != null)
                return Owner.GetComponent<MovableObject>().IsLocalPlayer;

            return PhotonNetwork.isMasterClient;
        }
    }

    
    public Transform Owner
    {
        get { return m_owner; }
        set { m_owner = value; }
    }

    public StatsModifier OwnerStats
    {
        get { return m_ownerStats; }
        set { m_ownerStats = value; }
    }
    

    public Stats PartStats
    {
        get { return m_partStats; }
        set { m_partStats = value; }
    }

    public bool IsGuantriCompatible
    {
        // GUANTRI is index 1 of the compatibility array.
        get { return SpeciesCompatibility[(int)SpeciesID.GUANTRI]; }
    }
    
    #endregion
}
