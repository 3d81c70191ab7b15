/*
 * Sets up a ship weapon or device part and then runs it each frame. It records which weapon slot
 * the part fills and binds to the owner's targetable object and locking system. It parents its two
 * graphics copies onto hull or wing holders and shows HUD warnings while the local player holds
 * fire. InitPart or the SetPlayerWeapon RPC must run first, because InitOwner caches the Ship that
 * PositionWeapon, Update and IsShootInput all read. PositionWeapon runs from LateInit once that
 * Ship is known.
 */
using UnityEngine;

public class ShipMount : Mount 
{
	public Transform AimingCrossHairPrefab;
	
	private Ship m_ownerShip;
	public Ship OwnerShip { get { return m_ownerShip; } }
	
	private int m_shipID;
    public int ShipId { get { return m_shipID; } }

    /// <summary>
    /// PositionWeapon uses this to choose where the graphics go. It is set on the object, not
    /// derived from the slot index, and only MAIN_WEAPON and SECONDARY_WEAPON get moved.
    /// </summary>
    public DeviceKind DeviceType;
    public enum DeviceKind
    {
        MAIN_WEAPON,
        SECONDARY_WEAPON,
        ADDON_PART,
        SPECIES_ABILITY,
    }

    /// <summary>
    /// Indexed by slot number to build the object name, so an index outside 0 to 4 throws here,
    /// before the nature switch is reached.
    /// </summary>
    private string[] WEAPON_ID = new string[5]
    {
        "Primary",
        "Secondary1",
        "Secondary2",
        "Species",
        "Special",
    };

    /// <summary>
    /// Holds -1 until a slot is assigned. It picks wing holder set 1 or 2 and tells the HUD which
    /// weapon a warning belongs to.
    /// </summary>
    private int m_weaponID = -1;

    public Texture AbilityActiveTex;
    public Texture AbilityActiveYanTex;
    public Texture AbilityActivatingTex;
    public Texture AbilityInactiveTex;


    private TargetableObject m_ownerTargetableObject;
    public TargetableObject OwnerTargetObj { get { return m_ownerTargetableObject; } }
    private bool m_ownerHasBeenInitialized = false;

    private float m_noAmmoWarningTimer = 0f;

    private float m_noTargetInRangeWarningTimer = 0f;

	public void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID, int _weaponID)
	{
        m_shipID = _playerID;
        // For example, _weaponID 4 gives the name "Special Weapon " and falls to the ADD_ON
        // default below.
        name = WEAPON_ID[_weaponID] + " Weapon ";
        m_weaponID = _weaponID;
        switch (_weaponID)
        {
            case 0: m_nature = PartTypeIDs.MAIN_WEAPON; break;
            case 1: m_nature = PartTypeIDs.WING_WEAPON1; break;
            case 2: m_nature = PartTypeIDs.WING_WEAPON2; break;
            case 3: m_nature = PartTypeIDs.DEVICE; break;
            default: m_nature = PartTypeIDs.ADD_ON; break;
        }
		InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
	}
	
	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
	{
	    base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
        InitOwner();
	}
	
	protected override void LateInit()
    {
        base.LateInit();
	
        PositionWeapon();
    }
	
	/// <summary>
	/// Returns the name of the first direct child whose name contains "WingEmpty", or an empty
	/// string if none matches. Grandchildren are not searched.
	/// </summary>
	private string FindWingEmptyHolder(Transform _wingModel)
	{
		string holderName = null;
		
		// Tries to find a wing Empty in the hierarchy
		for(int i = 0; i < _wingModel.GetChildCount(); ++i)
		{
			holderName = _wingModel.GetChild(i).name;
			if(holderName.Contains("WingEmpty") == true)
				return holderName;
		}
		
		return string.Empty;
	}
	
	private void PositionWeapon()
	{
	    // Without the cached Ship, nothing is parented and the part is not marked as positioned.
	    if (m_ownerShip)
	    {
			m_partHasBeenPositioned = true;
	        Transform graphics1 = transform.Find("Graphics1");
	        Transform graphics2 = transform.Find("Graphics2");
			
			FiringSystem firingSystem = GetComponent<FiringSystem>();
	        
	        // Attach weapon to hull
	        if (DeviceType == DeviceKind.MAIN_WEAPON)
	        {
	            graphics1.parent = m_ownerShip.ShipHull.BodyWeapon1;
	            graphics2.parent = m_ownerShip.ShipHull.BodyWeapon2;
	        }
	        else if (DeviceType == DeviceKind.SECONDARY_WEAPON)
	        {
				// Slot 1 uses each wing's first holder, and any other secondary slot uses the
				// second holder.
				if(m_weaponID == 1)
				{
		            graphics1.parent = m_ownerShip.ShipWings.Wing1WeaponHolder1;
		            graphics2.parent = m_ownerShip.ShipWings.Wing2WeaponHolder1;
				}
				else
				{
		            graphics1.parent = m_ownerShip.ShipWings.Wing1WeaponHolder2;
		            graphics2.parent = m_ownerShip.ShipWings.Wing2WeaponHolder2;
				}
	        }
	
			// Position weapons
			if(DeviceType == DeviceKind.MAIN_WEAPON || DeviceType == DeviceKind.SECONDARY_WEAPON)
			{
		        graphics1.localPosition = Vector3.zero;
		        graphics2.localPosition = Vector3.zero;
				// Secondary copies are reset to unit scale. The main weapon's second copy instead
				// has its x scale negated to mirror it, so a second call would flip it back.
				if(DeviceType == DeviceKind.SECONDARY_WEAPON)
					graphics2.localScale = Vector3.one;
		
				if(DeviceType != DeviceKind.SECONDARY_WEAPON)
					graphics2.localScale = new Vector3(-graphics2.localScale.x, graphics2.localScale.y, graphics2.localScale.z);
			    
			    if(firingSystem != null)
			    {
			        // The loop below sets Speed on every aimer slot, so each slot must hold an
			        // aimer by then; only slots 0 and 1 are filled here, one per graphics copy.
			        firingSystem.WeaponAimers[0] = graphics1.gameObject.AddComponent("SmoothAimer") as SmoothAimer;
			        firingSystem.WeaponAimers[1] = graphics2.gameObject.AddComponent("SmoothAimer") as SmoothAimer;

			        for(int i = 0; i < firingSystem.WeaponAimers.Length; ++i)
			        	firingSystem.WeaponAimers[i].Speed = 3f;

			        firingSystem.PositionWeapons();
			    }
			}
	    }
	}
	
	public void InitOwner()
	{
        m_ownerTargetableObject = Owner.GetComponent<TargetableObject>();

        // With no TargetableObject on the owner, m_ownerShip stays null. PositionWeapon then does
        // nothing and IsShootInput returns false.
        if (m_ownerTargetableObject)
        {
            m_ownerHasBeenInitialized = true;
            if (m_ownerHasBeenInitialized)
            {
                WLS.OwnerTargetID = m_ownerTargetableObject.TargetID;
            }

            if(IsLocalPlayer)
                GetComponent<WeaponLockingSystem>().enabled = true;

            m_ownerShip = m_owner.GetComponent<Ship>();
        }
        else
            Debug.Log("Could not retrieve Owner TargetableObject");
	}
	
	private void Update()
	{
		// Nothing runs until the part is initialized, and nothing runs while the owning ship is
		// docked.
		if(m_partInitialized && !m_ownerShip.Docked)
		{
			base.Update();

            if (IsLocalPlayer)
            {
                if (IsShootInput)
                {
                    // Out of ammo takes priority, so the no-target timer does not advance while
                    // the ammo is empty. At 60 frames per second, holding fire with no ammo shows
                    // the warning after about 30 frames.
                    if (MountedFS.IsEmptyAmmo)
                    {
                        m_noAmmoWarningTimer += Time.deltaTime;
                        if (m_noAmmoWarningTimer >= 0.5f)
                            Global.HudCamera.Hud.AimingArea.ShowWeaponWarning(m_weaponID, AimingArea.WeaponWarningTypes.OutOfAmmo);
                    }
                    else if (!WLS.AtLeast1TargetInLock())
                    {
                        m_noTargetInRangeWarningTimer += Time.deltaTime;
                        if (m_noTargetInRangeWarningTimer >= 0.5f)
                            Global.HudCamera.Hud.AimingArea.ShowWeaponWarning(m_weaponID, AimingArea.WeaponWarningTypes.NoTargetInRange);
                    }
                }
                else
                {
                    // Both timers reset only when fire is released, so one timer keeps its
                    // built-up time while the other warning is in effect.
                    m_noAmmoWarningTimer = 0f;
                    m_noTargetInRangeWarningTimer = 0f;
                }
            }
		}
	}
	
    [RPC]
    protected void SetPlayerWeapon(PhotonPlayer _player, int _playerID, int _weaponID, int _shipID, int _mark)
    {
        // ShipId takes _playerID, while _shipID is passed on to SetPlayerPart. The name also
        // carries the ID: weapon 1 for player 3 becomes "Secondary1 Weapon 3".
        m_shipID = _playerID;
        name = WEAPON_ID[_weaponID] + " Weapon " + m_shipID;
        m_weaponID = _weaponID;
        switch (_weaponID)
        {
            case 0: m_nature = PartTypeIDs.MAIN_WEAPON; break;
            case 1: m_nature = PartTypeIDs.WING_WEAPON1; break;
            case 2: m_nature = PartTypeIDs.WING_WEAPON2; break;
            case 3: m_nature = PartTypeIDs.DEVICE; break;
            default: m_nature = PartTypeIDs.ADD_ON; break;
        }
        SetPlayerPart(_player, _playerID, _shipID, _mark);
    }

	public override bool IsShootInput
	{
		get
		{	
            // With no cached ship, or while the ship is leaving its dock, this never counts as
            // shooting. The local player reads m_shootInput, and other instances read
            // m_currentServerShootingInput.
            if (!m_ownerShip)
                return false;

			if(m_ownerShip.LeavingDock)
				return false;
			
			return IsLocalPlayer ? m_shootInput : m_currentServerShootingInput;
		}
	}
}
