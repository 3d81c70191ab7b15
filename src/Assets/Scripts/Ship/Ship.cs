/*
 * Drives one player ship: it builds its parts from a ShipInfo loadout, keeps it in step across the
 * Photon room, and flies, damages, docks and destroys it. Awake counts the ship into
 * Global.Spawn.ShipToInit. Init then instantiates every part into m_shipParts, indexed by
 * Part.PartTypeIDs, and the typed accessors at the end read the parts back from that array. Update
 * runs FixInit once the spawn DOCK step is done and counts the ship out again once its target
 * object is ready. While undocked, Update ticks the collision, stuck and death timers. RPCs carry
 * docking, purge, weapon switching and collision damage between clients, with the master client
 * applying authoritative damage.
 */
using UnityEngine;

public class Ship : MovableObject {

    protected int m_photonPlayerID = -1;

    /// <summary>
    /// Number of collision ticks a bounce streak may reach before the speed state is reset; see the
    /// streak logic at the end of OnCollisionStay.
    /// </summary>
    private const int MAX_COLLISIONS = 5;
    /// <summary>
    /// Minimum seconds between two handled collision ticks in OnCollisionStay; m_collisionTimer
    /// counts up to it only while undocked.
    /// </summary>
    protected const float COLLISION_TIME = 0.1F;
    public float CollisionForce = 1000f;
    public float MinimumCollisionDamage = 25f;
    /// <summary>
    /// Impact-speed thresholds paired index by index with CollisionBaseDamage; both arrays must
    /// keep the same length because CalculateCollisionDamage walks one with the other's length.
    /// </summary>
    public int[] SpeedBaseVelocity = { 15, 20, 30, 100 };
    public float[] CollisionBaseDamage = { 100, 135, 175, 250 };
    /// <summary>
    /// Angle multipliers indexed by the AngleMultiplier enum, so this array needs exactly five
    /// entries in enum order.
    /// </summary>
    public float[] CollisionDamageMultiplier = { 0.15f, 0.25f, 0.6f, 1, 2 };
    /// <summary>
    /// Damage types and their durations passed with every collision hit to ReceiveDamageAndTypes,
    /// whether the hit comes from OnCollisionStay, CalculateCollisionDamage or the
    /// SendEnterInCollision RPC.
    /// </summary>
    public DamageTypeManager.DamageTypes[] CollisionDamageType;
    public float[] CollisionDamageTypeTime;

    /// <summary>
    /// Relative velocity and its speed along the contact normal, captured in OnCollisionEnter and
    /// read later by OnCollisionStay and CalculateCollisionDamage.
    /// </summary>
    protected Vector3 m_collisionRelativeVelocity;
    protected float m_collisionVelocity;
    /// <summary>
    /// Cooldown before collision damage can apply again; OnCollisionStay only deals damage when
    /// this is exactly 0, which Update guarantees by snapping negative values back to 0.
    /// </summary>
    protected float m_receieveDamageFromCollisionTimer;
    protected const float MAX_STUCK_TIME = 3f;

    public string ObjectName;
    private int m_playerID;
    protected PlayerSystem m_ownerPlayer;
    [HideInInspector]
    public bool IsDummyShip;
    public string ShipName;

    protected int m_dockingSlot;

    public Part.SpeciesID Specie;
    protected ShipNumber m_shipID;

    public ShipTargetableObject TargetObj;
    public GameObject MultiplayerDisable;

    public bool Activated = true;

    public bool UpSpeed;
    public bool DownSpeed;
    public bool HoldUpSpeed;
    public bool HoldDownSpeed;
    public bool BoostPress;
    protected bool m_boostEnabled = true;
    private bool m_radarJammed;
    public float MaxRadarRange = 200f;
    public float RefreshRadarRate = 4f;
    protected float m_refreshRadarTimer;

    /// <summary>
    /// One slot per Part.PartTypeIDs value; empty loadout slots stay null, so every typed accessor
    /// below can return null.
    /// </summary>
    protected Part[] m_shipParts = new Part[13];

    /// <summary>
    /// Wing mounts kept in loadout order: element 0 for WING_WEAPON1, element 1 for WING_WEAPON2.
    /// </summary>
    protected ShipMount[] m_wingWeapons = new ShipMount[2];
    [SerializeField]
    private StatsModifier m_totalStats;
    /// <summary>
    /// 0 or 1; added to the WING_WEAPON1 slot index to find the active wing weapon.
    /// </summary>
    protected int m_currentWingWeaponIndex;
    protected ShipCamera m_camera;
    protected Camera m_teleportCamera;
    protected TargetingDisplay m_targetingDisplay;
    protected ShipControls m_shipControls;
    protected Dock m_docks;
    protected Vector3 m_startingPos;
    protected Quaternion m_startingRot;
    public bool Docked = true;

    protected float m_collisionTimer;
    protected bool m_overBounce;
    protected int m_collisionStreak;
    protected float m_stuckTime;

    /// <summary>
    /// Readiness flags polled through WeaponInitialized, AbilityInitialized and
    /// GetWeaponInitialized; InitShipParts also sets them for empty optional slots.
    /// </summary>
    protected bool m_weaponInitialized;
    protected bool m_mainWeaponInitialized;
    protected bool m_wingWeapon1Initialized;
    protected bool m_wingWeapon2Initialized;
    protected bool m_addOnInitialized;
    protected bool m_speciesPartInitialized;

    /// <summary>
    /// m_fixInitDone is set once FixInit has run; m_doneInitialized ensures the spawn counter is
    /// decremented only once.
    /// </summary>
    protected bool m_fixInitDone;
    protected bool m_doneInitialized;

    protected Vector3 m_movingDirection;
    protected float m_ammoUseMultiplier = 1f;

    /// <summary>
    /// Fractions from 0 to 1 that scale handling (UpdateRot) and thrust (UpdateMoveForce) down by
    /// (1 - value).
    /// </summary>
    public float UnbalancedModifier;
    public float FaultyCoreModifier;

    public bool LeavingDock = true;

    protected GraphicFX m_purgeFX;
    protected float m_purgeTimer;
    public static int[] ShipShieldLayersID = { 15, 16 };

    protected TraitsManager m_traitManager;

    /// <summary>
    /// Seconds left in the destruction sequence started by CheckIfShipDestroyed;
    /// m_deathTimerStarted is the flag exposed as IsDestroying.
    /// </summary>
    protected float m_deathTimer;
    protected bool m_deathTimerStarted;
    public enum ShipNumber {
        FIRST_SHIP,
        SECOND_SHIP,
        DRONE_SHIP
    }

    /// <summary>
    /// Indexes into CollisionDamageMultiplier for the impact-angle breakpoints 100, 110, 120, 150
    /// and 180 degrees.
    /// </summary>
    public enum AngleMultiplier {
        A100,
        A110,
        A120,
        A150,
        A180
    }
    protected Transform m_visuals;
    protected Transform m_colliderParent;
    protected Collider[] m_colliders;
    public Transform[] ShipColliders = new Transform[3];

    /// <summary>
    /// Caches the stats and trait components that later init and mode switches rely on. Non-dummy
    /// ships register themselves as pending spawns.
    /// </summary>
    protected void Awake() {

        base.Awake();


        m_totalStats = GetComponent<StatsModifier>();
        m_traitManager = GetComponent<TraitsManager>();

        if (!IsDummyShip) {
            UpdateSpawnShip();
        }

    }

    protected void UpdateSpawnShip() {
        // The counter may still hold -1, so it is lifted to 0 first; the first ship therefore
        // leaves it at 1. Update decrements it again once the ship is fully ready.
        if (Global.Spawn.ShipToInit == -1) {
            Global.Spawn.ShipToInit = 0;
        }

        Global.Spawn.ShipToInit++;

    }

    /// <summary>
    /// Sets up the teleport camera only for the local player's ship. Caches the PurgeFX child,
    /// which UpdatePurge and TryPurge expect to exist.
    /// </summary>
    void Start() {

        m_speedTorqueModifier = 1f;

        if (IsLocalPlayer) {
            InitCamera();
        }
        m_movingDirection = m_transform.forward;
        m_purgeFX = m_transform.Find("PurgeFX").GetComponent<GraphicFX>();
    }

    /// <summary>
    /// Called from outside after spawn with the ship's slot number, loadout and owning player. It
    /// copies identity and team onto TargetObj and registers it in ConnectedShipList to get a
    /// TargetID. It then builds the parts, and its final flag feeds PartsInitialized.
    /// </summary>
    public void Init(int _shipNumber, ShipInfo _shipInfo, PlayerSystem _player) {
        ShipName = _shipInfo.Name;
        TheOwner = _player.TheOwner;
        m_photonPlayerID = TheOwner.ID;
        TargetObj.OwnerShip = this;
        m_startingPos = m_transform.position;
        m_startingRot = m_transform.rotation;

        m_playerID = _player.PlayerNumber;
        m_shipID = (ShipNumber)_shipNumber;
        Specie = (Part.SpeciesID)_shipInfo.SpecieID;
        name = "Ship " + PlayerID + " " + m_shipID;
        ObjectName = name;

        TargetObj.Name = _player.PlayerName;
        TargetObj.ServerTeam = _player.TeamID;
        TargetObj.TargetID = ConnectedShipList.AddShip(TargetObj);

        m_ownerPlayer = _player;
        m_targetingDisplay = GetComponent<TargetingDisplay>();

        m_shipControls = Global.LocalPlayerSystem.PlayerShipControls;
        // Only the local owner's first non-dummy ship becomes the player's current ship, which is
        // the ship that later receives the camera, targeting display and HUD on undock.
        if (TheOwner == PhotonNetwork.player && m_shipID == ShipNumber.FIRST_SHIP && !IsDummyShip) {
            ConnectedShipList.LocalPlayer.PlayerCurrentShip = this;
        }
        // The local-only camera rig stays off until SendDockedState undocks the ship.
        MultiplayerDisable.SetActive(false);
        InitShipParts(_shipInfo);
        PositionWings();

        m_ownerHasBeenInitialized = true;
    }

    /// <summary>
    /// For each loadout slot i with a non-zero part ID, loads the prefab at PATH_TO_PARTS[i] + ID
    /// from Resources and instantiates it at the ship's start pose. Slots below DEVICE are plain
    /// parts. Weapon and ability slots are ShipMounts given mount numbers 0 to 4. Afterwards it
    /// merges stats, broadcasts LateInit, and moves the colliders from Visuals under the Colliders
    /// child. The ship is left deactivated until it undocks.
    /// </summary>
    private void InitShipParts(ShipInfo _shipInfo) {
        InitCamera();

        Transform partPrefab;
        Transform currentPart;
        string pathToLoad = "";
        int id = 0;
        int mark = 1;

        {
            for (int i = 0; i < _shipInfo.Parts.Length; i++) {
                bool addPhotonView = false;
                id = _shipInfo.Parts[i].ID;
                mark = _shipInfo.Parts[i].Mark;
                if (id != 0) {
                    pathToLoad = StatsManager.PATH_TO_PARTS[i] + id;
                    partPrefab = (Transform)Resources.Load(pathToLoad, typeof(Transform));
                    if (partPrefab) {
                        currentPart = (Transform)Instantiate(partPrefab, m_startingPos, m_startingRot);
                        m_shipParts[i] = currentPart.GetComponent<Part>();

                        // Relies on every basic part type coming before DEVICE in
                        // Part.PartTypeIDs; the later branches match the remaining slot types one
                        // by one.
                        if (i < (int)Part.PartTypeIDs.DEVICE) { //basics
                            m_shipParts[i].InitPart(m_transform, m_totalStats, mark, i, m_playerID);
                        } else if (i == (int)Part.PartTypeIDs.MAIN_WEAPON) { //main weapon
                            ((ShipMount)m_shipParts[i]).InitPart(m_transform, m_totalStats, mark, i, m_playerID, 0);
                            m_mainWeaponInitialized = true;
                            addPhotonView = true;
                        } else if (i == (int)Part.PartTypeIDs.WING_WEAPON1) { //Wing weapon 1
                            ((ShipMount)m_shipParts[i]).InitPart(m_transform, m_totalStats, mark, i, m_playerID, 1);
                            m_wingWeapons[0] = (ShipMount)m_shipParts[i];
                            m_wingWeapon1Initialized = true;
                            addPhotonView = true;
                        } else if (i == (int)Part.PartTypeIDs.WING_WEAPON2) { //Wing weapon 2
                            ((ShipMount)m_shipParts[i]).InitPart(m_transform, m_totalStats, mark, i, m_playerID, 2);
                            m_wingWeapons[1] = (ShipMount)m_shipParts[i];
                            m_wingWeapon2Initialized = true;
                            // If the first wing slot is flagged ready but holds no mount, the
                            // second wing weapon becomes the current one.
                            if (m_wingWeapon1Initialized && m_wingWeapons[0] == null) {
                                m_currentWingWeaponIndex = 1;
                            }
                            addPhotonView = true;
                        } else if (i == (int)Part.PartTypeIDs.DEVICE) { //Ability
                            ((ShipMount)m_shipParts[i]).InitPart(m_transform, m_totalStats, mark, i, m_playerID, 3);
                            m_speciesPartInitialized = true;
                            addPhotonView = true;
                        } else if (i == (int)Part.PartTypeIDs.ADD_ON) { //additional ability
                            ((ShipMount)m_shipParts[i]).InitPart(m_transform, m_totalStats, mark, i, m_playerID, 4);
                            m_addOnInitialized = true;
                            addPhotonView = true;
                        }

                        // Only the master client allocates PhotonView IDs, and only for mount
                        // parts.
                        if (addPhotonView && PhotonNetwork.isMasterClient) {
                            m_shipParts[i].photonView.viewID = PhotonNetwork.AllocateViewID();
                        }
                    } else {
                        Debug.LogError("Could not instantiate " + (Part.PartTypeIDs)i + " " + id + " for player " + m_ownerPlayer.name + " ID " + m_playerID);
                    }
                } else {
                    // Empty optional slots still count as initialized, so WeaponInitialized and
                    // AbilityInitialized report true for them.
                    if (i == (int)Part.PartTypeIDs.ADD_ON) {
                        m_addOnInitialized = true;
                    } else if (i == (int)Part.PartTypeIDs.WING_WEAPON1) {
                        m_wingWeapon1Initialized = true;
                    } else if (i == (int)Part.PartTypeIDs.WING_WEAPON2) {
                        m_wingWeapon2Initialized = true;
                    }
                }
            }
        }

        AnimatedPart[] anims = GetComponentsInChildren<AnimatedPart>();
        for (int k = 0; k < anims.Length; k++) {
            anims[k].AnimShip = this;
        }
        // Order matters here: stats are merged before LateInit is broadcast, so parts reading
        // ShipStats during LateInit see the final totals.
        m_weaponInitialized = true;
        m_totalStats.DoneMerging(true);
        m_transform.BroadcastMessage("LateInit");
        m_targetingDisplay.InitTargetingDisplay();

        m_visuals = m_transform.Find("Visuals");
        if (m_visuals) {
            m_colliders = m_visuals.GetComponentsInChildren<Collider>();
        }

        m_colliderParent = m_transform.Find("Colliders");
        // Colliders are re-parented under "Colliders" so that hiding the Visuals object does not
        // take them along.
        foreach (Collider col in m_colliders) {
            col.transform.parent = m_colliderParent;
        }

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer MR in meshRenderers) {
            MR.castShadows = false;
        }

        SkinnedMeshRenderer[] skinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer SMR in skinnedMeshes) {
            SMR.castShadows = false;
        }
        ActivateShip(false);
    }

    /// <summary>
    /// Runs once from Update after the spawn DOCK step. Only non-dummy ships on the local player's
    /// team take a dock slot, and that slot index names the matching HUD dock menu entry.
    /// m_fixInitDone is set even if no dock is found, so the lookup is not retried.
    /// </summary>
    private void FixInit() {
        if (!IsDummyShip && TargetObj.ServerTeam == Global.LocalPlayerSystem.TeamID) {

            GameObject dock = GameObject.Find("DockTeam");
            if (dock) {
                m_docks = dock.GetComponent<Dock>();
                m_dockingSlot = m_docks.GetComponent<Dock>().AddShipToDock(this);
                Global.HudCamera.DockMenuObj.PlayerSlots[m_dockingSlot].SetPlayerSlotName(TargetObj.Name);
            } else {
                Debug.LogError("Could not find dock");
            }
        }
        m_fixInitDone = true;
    }

    /// <summary>
    /// Finds the teleport camera under MultiplayerDisable once and switches it off. It is safe to
    /// call repeatedly, because later calls keep the cached camera.
    /// </summary>
    private bool InitCamera() {
        if (m_teleportCamera == null) {
            m_teleportCamera = m_transform.Find("MultiplayerDisable/TeleportCamera").GetComponent<Camera>();
            m_teleportCamera.gameObject.SetActive(false);
        }
        return (m_teleportCamera != null) ? true : false;
    }

    /// <summary>
    /// Stops the body and both wing colliders from colliding with each other. It draws other
    /// players' ships at double scale and the local player's ship at normal scale.
    /// </summary>
    private void InitSize(bool _isPlayerShip) {

        Transform visuals = m_transform.Find("Visuals");
        Transform bodyCollider = m_transform.Find("Colliders/BCollider");
        Transform wcol1 = m_transform.Find("Colliders/WCollider1");
        Transform wcol2 = m_transform.Find("Colliders/WCollider2");
        Physics.IgnoreCollision(bodyCollider.collider, wcol1.collider);
        Physics.IgnoreCollision(bodyCollider.collider, wcol2.collider);
        Physics.IgnoreCollision(wcol1.collider, wcol2.collider);
        visuals.localScale = (_isPlayerShip) ? Vector3.one : new Vector3(2, 2, 2);
    }

    /// <summary>
    /// Turns every collider whose name contains "WCollider" to a local Euler rotation of (270, 0,
    /// 0).
    /// </summary>
    private void PositionWings() {
        foreach (Collider col in m_colliders) {
            if (col.gameObject.name.Contains("WCollider")) {
                col.transform.localRotation = Quaternion.Euler(new Vector3(270, 0, 0));
            }
        }
    }

    /// <summary>
    /// Order per frame: finish deferred init, tick the undocked-only timers and the death sequence,
    /// settle the collision-damage cooldown, advance the radar-jam clock, then the purge cooldown.
    /// </summary>
    protected void Update() {

        if (!m_fixInitDone && Global.Spawn.InitDone[(int)SpawnScript.InitSteps.DOCK]) {
            FixInit();
        }

        // Completes only after both FixInit and the target object's own init. The pending-spawn
        // count then drops once for non-dummy ships.
        if (m_fixInitDone && TargetObj.HasBeenInitialized && !m_doneInitialized) {
            m_doneInitialized = true;
            if (!IsDummyShip) {
                Global.Spawn.ShipToInit--;
            }
        }


        // Docked ships skip movement (base.Update) and the death check; their collision and stuck
        // timers also stay frozen.
        if (!Docked) {
            if (m_collisionTimer < COLLISION_TIME) {
                m_collisionTimer += Time.deltaTime;
            }
            if (m_overBounce) {
                m_stuckTime -= Time.deltaTime;
                if (m_stuckTime <= 0f) {
                    m_overBounce = false;
                }
            }

            base.Update();
            if (m_ownerHasBeenInitialized) {
                CheckIfShipDestroyed();
            }
        }

        // The cooldown only ticks on the master or the owning client, the two places that apply
        // collision damage.
        if ((PhotonNetwork.isMasterClient || IsLocalPlayer)) {
            if (m_receieveDamageFromCollisionTimer > 0) {
                m_receieveDamageFromCollisionTimer -= Time.deltaTime;
            } else if (m_receieveDamageFromCollisionTimer < 0) {
                m_receieveDamageFromCollisionTimer = 0;
            }
        }

        // While jammed the timer wraps every RefreshRadarRate seconds. Because it reaches the rate
        // after the add and wraps only on the next frame, RefreshRadar reads true for about one
        // frame per period, e.g. once every 4 s with the default rate.
        if (m_radarJammed) {
            if (m_refreshRadarTimer >= RefreshRadarRate) {
                m_refreshRadarTimer -= RefreshRadarRate;
            }
            m_refreshRadarTimer += Time.deltaTime;
        }
        UpdatePurge();
    }

    /// <summary>
    /// Number keys 1 to 6 each add one damage type to the ship's target object, with value 3.
    /// </summary>
    private void AddDamageTypes() {
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.BURN, 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.CORROSION, 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.FREEZE, 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.PARALYSIS, 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.SILENCE, 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha6)) {
            TargetObj.AddDamageType((int)DamageTypeManager.DamageTypes.POISON, 3);
        }
    }

    /// <summary>
    /// On the first undocked frame after the target is destroyed, it disables the weapons and spins
    /// the ship at random. That spin is a vector of magnitude under 40, scaled up to at least 15.
    /// It also drops out of boost. After 1.5 s (timer at 3.5) the visuals hide and speed is zeroed
    /// every frame. At 5 s the ship leaves the out lists, and a local-team ship hands itself back
    /// to its dock.
    /// </summary>
    private void CheckIfShipDestroyed() {
        if (TargetObj.IsTargetDestroyed && !m_deathTimerStarted && !Docked) {
            m_deathTimerStarted = true;
            ShipThrusters.SetTrailsEmit(false);
            TargetObj.UnControlable = true;
            m_deathTimer = 5;
            if (PrimaryWeapon != null) {
                PrimaryWeapon.ActivateWeapon(false);
            }
            if (CurrentWingWeapon != null) {
                CurrentWingWeapon.ActivateWeapon(false);
            }
            if (AddOnAbility != null) {
                AddOnAbility.ActivateWeapon(false);
            }
            if (SpeciesAbility != null) {
                SpeciesAbility.ActivateWeapon(false);
            }
            RotationInput = Random.insideUnitSphere * 40f;
            if (RotationInput.z > 50) {
                RotationInput.z = 50;
            } else if (RotationInput.x > 50) {
                RotationInput.x = 50;
            } else if (RotationInput.y > 50) {
                RotationInput.y = 50;
            }
            if (RotationInput.magnitude < 15) {
                // For example, a spin of magnitude 10 is multiplied by 1.5 to reach magnitude 15.
                RotationInput *= 15 / RotationInput.magnitude;
            }
            if (ShipThrusters.SpeedStateAccess == Thrusters.SpeedState.BOOST) {
                ShipThrusters.ChangeSpeed(-1);
            }
            if (m_camera) {
                m_camera.Shaker.FastShake();
            }
        }
        if (m_deathTimerStarted) {
            m_deathTimer -= Time.deltaTime;
            if (m_deathTimer <= 0f) {
                m_deathTimerStarted = false;
                ShipThrusters.SetSpeedToShipStats();
                RemoveFromOutList();

                // Only ships of the local team with a dock re-show their visuals and report to the
                // dock; other ships stay hidden.
                if (!IsDummyShip && m_docks && TargetObj.ServerTeam == ConnectedShipList.LocalPlayer.TeamID) {
                    m_visuals.gameObject.SetActive(true);

                    m_docks.ShipDestroyed(this);
                }
            }else if(m_deathTimer <= 3.5){
                m_visuals.gameObject.SetActive(false);
                ShipThrusters.Speed[0] = 0;
                ShipThrusters.ResetSpeedState();
                ShipThrusters.MultiplyVelocity(0);
            }
        }
    }

    /// <summary>
    /// Limits each rotation axis by handling and maps it to a torque in ±1400 per second, with yaw
    /// scaled by 0.7 and roll by 1.3. Example: Handling 500 gives 700 / 1400 = ratio 0.5, so an
    /// input x of 0.8 is clamped to 0.4. Then Lerp(-1400, 1400, 0.7) = 560, times deltaTime.
    /// </summary>
    protected override void UpdateRot() {
        Vector3 vRotationInput = RotationInput;
        Vector3 vRotationMaximized = vRotationInput;
        Vector3 vRotationOutput = vRotationInput;
        float handling = ShipStats.Handling * 1.4f * (1 - UnbalancedModifier);
        int maxValue = 1400;
        float ratio = handling / maxValue;

        vRotationMaximized.x *= ratio;
        vRotationMaximized.x = Mathf.Abs(vRotationMaximized.x);
        // Clamping to ±|input × ratio| shrinks the input only when ratio is below 1; with a ratio
        // of 1 or more the input passes unchanged.
        vRotationInput.x = Mathf.Clamp(vRotationInput.x, -vRotationMaximized.x, vRotationMaximized.x);

        vRotationMaximized.y *= ratio;
        vRotationMaximized.y = Mathf.Abs(vRotationMaximized.y);
        vRotationInput.y = Mathf.Clamp(vRotationInput.y, -vRotationMaximized.y, vRotationMaximized.y);

        vRotationMaximized.z *= ratio;
        vRotationMaximized.z = Mathf.Abs(vRotationMaximized.z);
        vRotationInput.z = Mathf.Clamp(vRotationInput.z, -vRotationMaximized.z, vRotationMaximized.z);

        // Mathf.Lerp clamps its t, so inputs beyond ±1 saturate at the axis maximum. This includes
        // the destruction spin, which is up to 40.
        vRotationOutput.x = Mathf.Lerp(-maxValue, maxValue, vRotationInput.x * 0.5f + 0.5f);
        vRotationOutput.y = Mathf.Lerp(-maxValue * 0.7f, maxValue * 0.7f, vRotationInput.y * 0.5f + 0.5f);
        vRotationOutput.z = Mathf.Lerp(-maxValue * 1.3f, maxValue * 1.3f, vRotationInput.z * 0.5f + 0.5f);

        vRotationOutput *= Time.deltaTime;

        vRotationOutput.z *= -1;

        // Pitch and roll are exposed scaled by 0.025 before the fixed-step halving below.
        RotXRatio = vRotationOutput.x * 0.025f;
        RotZRatio = vRotationOutput.z * 0.025f;

        if (Time.fixedDeltaTime == 0.02f) {
            vRotationOutput *= 0.5f;
        }

        rigidbody.AddRelativeTorque(vRotationOutput, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Thrust follows the ship's forward only when the thruster maneuver status is LAST; during
    /// other statuses the last stored direction is kept. Example: speed 40, fixed step 0.02,
    /// FaultyCoreModifier 0.2 and deltaTime 0.02 give 40 × 0.75 × 0.8 × 0.02 = 0.48 velocity
    /// change.
    /// </summary>
    protected override void UpdateMoveForce() {
        if (ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST) {
            m_movingDirection = m_transform.forward;
        }
        rigidbody.AddForce(m_movingDirection * CurrentSpeed * ((Time.fixedDeltaTime == 0.02f) ? 0.75f : 1.5f) * (1 - FaultyCoreModifier) * Time.deltaTime, ForceMode.VelocityChange);
        m_networkVelocity = rigidbody.velocity;
    }

    /// <summary>
    /// Counts the purge cooldown toward 0; it may end slightly below 0. It turns the purge effect
    /// object off once its particles stop.
    /// </summary>
    private void UpdatePurge() {

        if (m_purgeTimer > 0) {
            m_purgeTimer -= Time.deltaTime;
        }

        if (m_purgeFX.gameObject.activeInHierarchy && !m_purgeFX.IsParticlesPlaying()) {
            m_purgeFX.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Boost stays off from the start of a teleport until Teleport or SendTeleport turns it back
    /// on.
    /// </summary>
    public override void InitializeTeleportation() {
        base.InitializeTeleportation();
        m_boostEnabled = false;
    }

    public override void Teleport() {
        base.Teleport();
        EnableBoost(true);
    }

    public void EnableBoost(bool _enable) {
        m_boostEnabled = _enable;
    }

    /// <summary>
    /// Returns the ship to the pose recorded in Init, stops it, docks the thrusters and drops the
    /// focused target.
    /// </summary>
    private void ResetPosition() {
        if (TheOwnerHasBeenInitialized && IsLocalPlayer) {
            m_shipControls.ResetMouseStickPosition();
        }
        rigidbody.velocity = Vector3.zero;
        m_transform.position = m_startingPos;
        ShipThrusters.DockShip();
        ShipWCU.UnFocusTarget();
    }

    private void ResetRotation() {
        m_transform.rotation = m_startingRot;
    }

    /// <summary>
    /// Shows or hides the ship and switches its parts. Weapon and ability mounts toggle through
    /// ActivateWeapon, except that the inactive wing weapon is never activated here, only
    /// deactivated. Other parts toggle their GameObject, except the shield generator. The local
    /// player's current ship also gets the targeting display, the camera rig and visuals layer 24;
    /// every other ship's visuals go to layer 0.
    /// </summary>
    public void ActivateShip(bool _active) {
        SetVisualsActive(_active);
        Activated = _active;
        // Re-activating or docking cancels any running destruction sequence.
        m_deathTimerStarted = false;
        if (ConnectedShipList.LocalPlayer.PlayerCurrentShip == this && IsLocalPlayer) {
            if (!_active) {
                m_targetingDisplay.DeactivateTargetingDisplay();
            } else {
                m_targetingDisplay.enabled = true;
                ShipThrusters.ResetThrusterTrails();
            }
            MultiplayerDisable.SetActive(_active);
            m_visuals.gameObject.SetLayerRecursively(24);

        } else {
            m_visuals.gameObject.SetLayerRecursively(0);
        }
        for (int i = 0; i < m_shipParts.Length; i++) {
            if (m_shipParts[i] != null) {
                if (i == (int)Part.PartTypeIDs.MAIN_WEAPON || i == (int)Part.PartTypeIDs.WING_WEAPON1 || i == (int)Part.PartTypeIDs.WING_WEAPON2 || i == (int)Part.PartTypeIDs.ADD_ON || i == (int)Part.PartTypeIDs.DEVICE) {
                    if ((ShipMount)m_shipParts[i] != OtherWingWeapon || !_active) {
                        if (m_shipParts[i] != null) {
                            ((ShipMount)m_shipParts[i]).ActivateWeapon(_active);
                        }
                    }
                } else if (i != (int)Part.PartTypeIDs.SHIELD_GENERATOR) {
                    m_shipParts[i].gameObject.SetActive(_active);
                }
            }
        }
    }

    /// <summary>
    /// Only runs when the cooldown has expired. It then restarts the cooldown at PurgeRate and
    /// clears all damage types and status effects. The local owner forwards the purge to the other
    /// clients through SendPurge. The master client also re-activates trait properties for the
    /// current stats mode and resets the damage-type triggers.
    /// </summary>
    public void TryPurge() {
        if (m_purgeTimer <= 0) {
            m_purgeFX.gameObject.SetActive(true);
            m_purgeFX.SetActive(true);
            m_purgeTimer = ShipStats.PurgeRate;
            TargetObj.RemoveAllDTypes();
            TargetObj.RemoveAllStatusEffects();
            if (IsLocalPlayer) {
                photonView.RPC("SendPurge", PhotonTargets.Others);
            }
            if (PhotonNetwork.isMasterClient) {
                m_traitManager.ActivateContainedProperties((int)ShipStats.CurrentMode);
                TargetObj.ResetDTypeTriggers();
            }
        }
    }

    public void AddTraits(Trait[][] _traits) {
        m_traitManager.AddTraits(_traits);
    }
    public void CheckTraits(Trait.Condition.Type _type) {

    }

    /// <summary>
    /// Hiding applies to the Visuals object only; the colliders live under their own parent.
    /// </summary>
    public void SetVisualsActive(bool _active) {
        if (m_visuals) {
            m_visuals.gameObject.SetActive(_active);
            for (int i = 0; i < m_colliders.Length; i++) {
                m_colliders[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clears one target from both weapon lock systems and unfocuses it if it was focused;
    /// PrimaryWeapon must exist.
    /// </summary>
    public void ResetWeaponLock(TargetableObject _targetToReset) {
        if (_targetToReset.IsFocused && ShipWCU) {
            ShipWCU.UnFocusTarget();
        }
        PrimaryWeapon.WLS.ResetTarget(_targetToReset);
        if (CurrentWingWeapon) {
            CurrentWingWeapon.WLS.ResetTarget(_targetToReset);
        }
    }

    /// <summary>
    /// Unfocuses and clears every lock on the primary and current wing weapons.
    /// </summary>
    public void ResetWeaponLock() {
        if (ShipWCU) {
            ShipWCU.UnFocusTarget();
        }
        PrimaryWeapon.WLS.ResetAllTargets();
        if (CurrentWingWeapon) {
            CurrentWingWeapon.WLS.ResetAllTargets();
        }
    }

    /// <summary>
    /// Only the local player's current ship resizes its aiming zone.
    /// </summary>
    public void UpdateAimingZoneSize() {
        if (IsLocalPlayer && this == ConnectedShipList.LocalPlayer.PlayerCurrentShip) {
            ShipWCU.UpdateAimingZoneSize();
        }
    }

    public void UpdateThrustersSpeed() {
        ShipThrusters.CalculateSpeed();
    }

    /// <summary>
    /// Other players' ships go into the friendly or enemy out list by team, and the local owner's
    /// ship becomes OutPlayerShip. Each is added to the map with the matching allegiance.
    /// RemoveFromOutList mirrors these branches and must be called under the same owner and team
    /// for the entries to match.
    /// </summary>
    public void AddToOutList() {
        if (TheOwner != PhotonNetwork.player) {
            if (TargetObj.ServerTeam == Global.LocalPlayerSystem.TeamID) {
                ConnectedShipList.OutFriendlyShips.Add(TargetObj);
                Global.Map.AddTarget(TargetObj, MapCursor.CursorAllegiance.FRIENDLY, MapCursor.CursorType.SHIP);
            } else {
                ConnectedShipList.OutEnemyShips.Add(TargetObj);
                Global.Map.AddTarget(TargetObj, MapCursor.CursorAllegiance.ENEMY, MapCursor.CursorType.SHIP);
            }
        } else {
            ConnectedShipList.OutPlayerShip = TargetObj;
            Global.Map.AddTarget(TargetObj, MapCursor.CursorAllegiance.PLAYER, MapCursor.CursorType.SHIP);
        }
    }

    public void RemoveFromOutList() {
        if (TheOwner != PhotonNetwork.player) {
            if (TargetObj.ServerTeam == Global.LocalPlayerSystem.TeamID) {
                ConnectedShipList.OutFriendlyShips.Remove(TargetObj);
                Global.Map.RemoveTarget(TargetObj, MapCursor.CursorAllegiance.FRIENDLY, MapCursor.CursorType.SHIP);
            } else {
                ConnectedShipList.OutEnemyShips.Remove(TargetObj);
                Global.Map.RemoveTarget(TargetObj, MapCursor.CursorAllegiance.ENEMY, MapCursor.CursorType.SHIP);
            }
        } else {
            ConnectedShipList.OutPlayerShip = null;
            Global.Map.RemoveTarget(TargetObj, MapCursor.CursorAllegiance.PLAYER, MapCursor.CursorType.SHIP);
        }
    }

    /// <summary>
    /// Overwrites the Photon player ID that Init copied from the owner.
    /// </summary>
    [RPC]
    private void SetPhotonPlayerID(int _id) {
        m_photonPlayerID = _id;
    }

    [RPC]
    public void SendReviveRequest() {
        if (PhotonNetwork.isMasterClient) {
            TargetObj.Revive(ShipStats.Shield);
        }
        ShipThrusters.ResetSpeedState();
    }

    [RPC]
    public void SendDockedState(bool _docked, PhotonPlayer _owner = null) {
        if (_owner != null) {
            TheOwner = _owner;
            TargetObj.Name = _owner.name;
            ShipThrusters.ResetThrusterTrails();
        }
        ActivateShip(!_docked);
        Debug.Log(gameObject.name + (_docked ? " is now docked" : " is out"));
        ShipThrusters.SetTrailsEmit(true);
        if (m_visuals) {
            SetVisualsActive(!_docked);
            if (!_docked) {
                InitSize(TheOwner == PhotonNetwork.player);
                AddToOutList();
                ShipThrusters.ResetThrusterTrails();
            } else {
                RemoveFromOutList();
            }
        }
        // Docked ships are never targetable; both flags change together.
        TargetObj.UnTargetable = Docked = _docked;

        if (m_shipParts[(int)Part.PartTypeIDs.MAIN_WEAPON]) {
            ((ShipMount)m_shipParts[(int)Part.PartTypeIDs.MAIN_WEAPON]).ActivateWeapon(!_docked);
        }
        if (CurrentWingWeapon) {
            CurrentWingWeapon.ActivateWeapon(!_docked);
        }
        if (m_shipParts[(int)Part.PartTypeIDs.DEVICE]) {
            ((ShipMount)m_shipParts[(int)Part.PartTypeIDs.DEVICE]).ActivateWeapon(!_docked);
        }
        if (m_shipParts[(int)Part.PartTypeIDs.ADD_ON]) {
            ((ShipMount)m_shipParts[(int)Part.PartTypeIDs.ADD_ON]).ActivateWeapon(!_docked);
        }

        if (_docked) {
            if (ConnectedShipList.LocalPlayer.PlayerCurrentShip == this && IsLocalPlayer && OculusManager.OculusCam != null) {
                OculusManager.OculusCam.transform.parent = null;
            }
            ShipThrusters.ResetEnergy();
            ShipThrusters.SetBoosterTrails(false);
            LeavingDock = true;
            rigidbody.velocity = Vector3.zero;
            m_networkVelocity = Vector3.zero;
            ResetPosition();
            TargetObj.RemoveAllStatusEffects();
            if (m_camera) {
                m_camera.Shaker.FastShake();
            }
        } else {
            if (ConnectedShipList.LocalPlayer.PlayerCurrentShip == this && IsLocalPlayer) {
                m_camera = Global.MainCamera.camera.GetComponent<ShipCamera>();
                Global.MainCamera.Attach(MultiplayerDisable.transform, this);
                if (OculusManager.OculusCam != null) {
                    OculusManager.OculusCam.transform.parent = MultiplayerDisable.transform;
                    OculusManager.OculusCam.transform.ResetLocal(true);
                    // Places the Oculus camera 0.4 units above the rig origin after resetting its
                    // local transform.
                    OculusManager.OculusCam.transform.localPosition = new Vector3(0, 4 / 10f, 0);
                    OculusManager.OculusCam.GetComponent<OVRCameraController>().FollowOrientation = MultiplayerDisable.transform;
                }
                if (m_camera) {
                    m_camera.Shaker.FastShake();
                }
            }
            if (IsLocalPlayer) {
                ShipWCU.UpdateAimingZoneSize();
            }
        }
        ResetRotation();

        if (IsLocalPlayer) {
            Global.HudCamera.Hud.ShowRadar = !_docked;
            MultiplayerDisable.SetActive(!_docked);
        }
    }

    [RPC]
    private void SendEnterInCollision(float _damage) {
        TargetObj.ReceiveDamageAndTypes(_damage, CollisionDamageType, CollisionDamageTypeTime);
    }

    [RPC]
    public void SendPurge() {
        TryPurge();
    }

    [RPC]
    public void SendSpeedState(int _speedState) {
        ((Thrusters)m_shipParts[(int)Part.PartTypeIDs.THRUSTERS]).SendSpeedState(_speedState);
    }

    [RPC]
    public void SendActivateBoostCharging(bool _activated) {
        ((Thrusters)m_shipParts[(int)Part.PartTypeIDs.THRUSTERS]).SendActivateBoostCharging(_activated);
    }

    [RPC]
    public void SupplyEnergy(float _recoveryAmmount) {
        ((Thrusters)m_shipParts[(int)Part.PartTypeIDs.THRUSTERS]).SupplyEnergy(_recoveryAmmount);
    }

    [RPC]
    public override void SendTeleport(Vector3 _position, Vector3 _rotation) {
        EnableBoost(true);
        base.SendTeleport(_position, _rotation);
    }

    [RPC]
    private void SupplyAmmo(float _recoveyAmmount) {
        Debug.Log(name + " received supply ammo");
        PrimaryWeapon.SupplyAmmo(_recoveyAmmount);
        if (CurrentWingWeapon) {
            CurrentWingWeapon.SupplyAmmo(_recoveyAmmount);
        }
        if (OtherWingWeapon) {
            OtherWingWeapon.SupplyAmmo(_recoveyAmmount);
        }
    }

    [RPC]
    private void SwitchMode() {
        m_traitManager.SwitchMode();
        m_totalStats.SwitchMode();
        UpdateAimingZoneSize();
    }

    [RPC]
    private void SendSwitchWeapon() {
        if (m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON2] && m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON1]) {
            ((ShipMount)m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON1 + m_currentWingWeaponIndex]).ActivateWeapon(false);
            this.m_currentWingWeaponIndex = (m_currentWingWeaponIndex == 0) ? 1 : 0;
            ((ShipMount)m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON1 + m_currentWingWeaponIndex]).ActivateWeapon(true);
        }
    }

    /// <summary>
    /// Keeps the contact normal when a ray from the ship's centre hits the other collider;
    /// otherwise it flips the normal.
    /// </summary>
    private Vector3 GetCollisionNormal(ContactPoint _point) {
        return DetectCollisionRightSide(_point) ? _point.normal : -_point.normal;
    }

    private bool DetectCollisionRightSide(ContactPoint _point) {
        // The ray is 10% longer than the distance to the contact point, so it still reaches the
        // other collider's surface at that point.
        Vector3 dir = (_point.point - m_transform.position) * (1 + 0.1f);
        Ray testRay = new Ray(m_transform.position, dir);
        RaycastHit hit;
        if (_point.otherCollider.Raycast(testRay, out hit, dir.magnitude)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scales a speed-based damage by an impact-angle multiplier. The angle bands are above 150,
    /// 120 to 150, about 110.3 to 120, and below that, each lerped between two neighbouring
    /// CollisionDamageMultiplier entries. Mathf.Lerp clamps t, so angles under 100 use the A100
    /// value. Example: 165 degrees gives Lerp(1, 2, 0.5) = 1.5. At exactly 150 no band matches and
    /// the multiplier stays 1.
    /// </summary>
    private void CalculateCollisionDamage(Collision _collision, float _collisionAngle) {
        m_receieveDamageFromCollisionTimer = 2f;

        float AngleMultplierValue = 1;

        float angle = 150 / _collisionAngle;
        if (angle < 1) {
            AngleMultplierValue = Mathf.Lerp(CollisionDamageMultiplier[(int)AngleMultiplier.A150], CollisionDamageMultiplier[(int)AngleMultiplier.A180], (_collisionAngle - 150) / (180 - 150));
        } else if (angle > 1f && angle <= 1.25f) {
            AngleMultplierValue = Mathf.Lerp(CollisionDamageMultiplier[(int)AngleMultiplier.A120], CollisionDamageMultiplier[(int)AngleMultiplier.A150], (_collisionAngle - 120) / (150 - 120));
        } else if (angle > 1.25f && angle <= 1.36f) {
            AngleMultplierValue = Mathf.Lerp(CollisionDamageMultiplier[(int)AngleMultiplier.A110], CollisionDamageMultiplier[(int)AngleMultiplier.A120], (_collisionAngle - 110) / (120 - 110));
        } else if (angle > 1.36f) {
            AngleMultplierValue = Mathf.Lerp(CollisionDamageMultiplier[(int)AngleMultiplier.A100], CollisionDamageMultiplier[(int)AngleMultiplier.A110], (_collisionAngle - 100) / (110 - 100));
        }
        int baseSpeedIndex = -1;
        // Finds the first threshold above the impact speed; setting i to the length ends the loop.
        // If the speed reaches the last threshold (100 by default), the index stays -1.
        for (int i = 0; i < CollisionBaseDamage.Length; i++) {
            if (m_collisionVelocity < SpeedBaseVelocity[i]) {
                baseSpeedIndex = i;
                i = CollisionBaseDamage.Length;
            }
        }

        float damage = 0;

        // Speed 10 gives 100 × 10 / 15 ≈ 66.7. Speed 25 gives Lerp(135, 175, 0.5) = 155. Speed 120
        // gives 250 × 120 / 100 = 300, extrapolated past the table.
        if (baseSpeedIndex == 0) {
            damage = CollisionBaseDamage[baseSpeedIndex] * (m_collisionVelocity / SpeedBaseVelocity[baseSpeedIndex]);
        } else if (baseSpeedIndex != -1 && baseSpeedIndex > 0) {
            damage = Mathf.Lerp(CollisionBaseDamage[baseSpeedIndex - 1], CollisionBaseDamage[baseSpeedIndex], (m_collisionVelocity - SpeedBaseVelocity[baseSpeedIndex - 1]) / (float)(SpeedBaseVelocity[baseSpeedIndex] - SpeedBaseVelocity[baseSpeedIndex - 1]));
        } else {
            damage = CollisionBaseDamage[CollisionBaseDamage.Length - 1] * (m_collisionVelocity / SpeedBaseVelocity[SpeedBaseVelocity.Length - 1]);
        }

        damage *= AngleMultplierValue;

        // Hits below MinimumCollisionDamage are dropped. Otherwise the master applies the damage
        // directly and other clients send it to the master.
        if (damage >= MinimumCollisionDamage) {
            if (PhotonNetwork.isMasterClient) {
                TargetObj.ReceiveDamageAndTypes(damage, CollisionDamageType, CollisionDamageTypeTime);
            } else {
                photonView.RPC("SendEnterInCollision", PhotonTargets.MasterClient, damage);
            }
        }
    }

    /// <summary>
    /// Stores the part of the relative velocity along the first contact normal as the impact speed.
    /// Example: relative velocity (10, 5, 0) against normal (1, 0, 0) gives 10. All three collision
    /// callbacks zero the angular velocity so contacts do not set the ship spinning.
    /// </summary>
    void OnCollisionEnter(Collision _collision) {
        m_collisionRelativeVelocity = _collision.relativeVelocity;
        Vector3 collisionPlane = Vector3.Project(m_collisionRelativeVelocity, _collision.contacts[0].normal);
        m_collisionVelocity = collisionPlane.magnitude;
        rigidbody.angularVelocity *= 0;
    }

    /// <summary>
    /// Handled at most once per COLLISION_TIME and only on the owning client. It cancels any
    /// maneuver and pushes the ship out along the chosen normal, with force 1000 × (speed state +
    /// 2); speed state 1 gives 3000. A head-on hit over 150 degrees, or an impact speed over 30,
    /// resets the speed state.
    /// </summary>
    void OnCollisionStay(Collision _collision) {
        if (ShipThrusters && ShipThrusters.InManeuver) {
            ShipThrusters.ResetManeuvre();
        }
        rigidbody.angularVelocity *= 0;
        if (IsLocalPlayer && m_collisionTimer >= COLLISION_TIME) {
            m_collisionTimer = 0;
            Vector3 reflectionVector = GetCollisionNormal(_collision.contacts[0]);
            int speedStateIndex = (int)ShipThrusters.SpeedStateAccess;
            Vector3 reflectionForce = CollisionForce * (speedStateIndex + 2) * reflectionVector;
            rigidbody.AddForce(reflectionForce, ForceMode.Impulse);

            float collisionAngle = Mathf.Abs(Vector3.Angle(m_collisionRelativeVelocity, reflectionVector));

            if (collisionAngle > 150 || m_collisionVelocity > 30) {
                ShipThrusters.ResetSpeedState();
            }

            // Contact damage is 25 + 7.5 × impact speed (speed 10 gives 100), with a 0.5 s
            // cooldown. It is applied locally, and a non-master client also sends it to the
            // master.
            if (!Global.TutorialMode && m_receieveDamageFromCollisionTimer == 0) {

                m_receieveDamageFromCollisionTimer = 0.5f;
                float damage = MinimumCollisionDamage;
                damage += m_collisionVelocity * 7.5f;

                TargetObj.ReceiveDamageAndTypes(damage, CollisionDamageType, CollisionDamageTypeTime);

                if (PhotonNetwork.isNonMasterClientInRoom) {
                    photonView.RPC("SendEnterInCollision", PhotonTargets.MasterClient, damage);
                }
            }

            // The first tick opens a 3 s streak. With the post-increment test, the seventh tick
            // inside that window resets the speed state and ends the streak, and the next tick
            // opens a new one. Update ends the streak early when m_stuckTime runs out.
            if (m_overBounce) {
                if (m_collisionStreak++ > MAX_COLLISIONS) {
                    ShipThrusters.ResetSpeedState();
                    m_overBounce = false;
                }
            } else {
                m_overBounce = true;
                m_collisionStreak = 1;
                m_stuckTime = MAX_STUCK_TIME;
            }
        }
    }

    void OnCollisionExit(Collision _collision) {
        rigidbody.angularVelocity *= 0;
    }

    /// <summary>
    /// If the owner leaves, this client docks the ship and tells all other clients to dock it as
    /// well.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer _player) {
        if (_player == TheOwner) {
            SendDockedState(true, null);
            photonView.RPC("SendDockedState", PhotonTargets.Others, true, null);
        }
    }
    #region Accessors
    public StatsModifier ShipStats {
        get {
            return m_totalStats;
        }
    }

    /// <summary>
    /// The part accessors below cast a fixed slot of m_shipParts; they return null when the loadout
    /// left that slot empty.
    /// </summary>
    public ShipMount PrimaryWeapon {
        get {
            return (ShipMount)m_shipParts[(int)Part.PartTypeIDs.MAIN_WEAPON];
        }
    }

    public ShipMount[] WingWeapons
    {
        get
        {
            return m_wingWeapons;
        }
    }

    public int CurrentWingWeaponIndex
    {
        get
        {
            return m_currentWingWeaponIndex;
        }
    }

    /// <summary>
    /// With index 0 this reads the WING_WEAPON1 slot. OtherWingWeapon then reads WING_WEAPON2, and
    /// index 1 offsets both slots by one in opposite directions.
    /// </summary>
    public ShipMount CurrentWingWeapon {
        get {
            return (ShipMount)m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON1 + m_currentWingWeaponIndex];
        }
    }

    public ShipMount OtherWingWeapon {
        get {
            return (ShipMount)m_shipParts[(int)Part.PartTypeIDs.WING_WEAPON2 - m_currentWingWeaponIndex];
        }
    }

    public ShipMount AddOnAbility {
        get {
            return (ShipMount)m_shipParts[(int)Part.PartTypeIDs.ADD_ON];
        }
    }

    public ShipMount SpeciesAbility {
        get {
            return (ShipMount)m_shipParts[(int)Part.PartTypeIDs.DEVICE];
        }
    }

    public Shield ShipShieldGenerator {
        get {
            return (Shield)m_shipParts[(int)Part.PartTypeIDs.SHIELD_GENERATOR];
        }
    }
    public Thrusters ShipThrusters {
        get {
            return (Thrusters)m_shipParts[(int)Part.PartTypeIDs.THRUSTERS];
        }
    }

    public PowerCore ShipPowerCore {
        get {
            return (PowerCore)m_shipParts[(int)Part.PartTypeIDs.POWER_CORE];
        }
    }

    public MainComputer ShipComputer {
        get {
            return (MainComputer)m_shipParts[(int)Part.PartTypeIDs.MAIN_COMPUTER];
        }
    }

    public WeaponControlUnit ShipWCU {
        get {
            return (WeaponControlUnit)m_shipParts[(int)Part.PartTypeIDs.WEAPON_CONTROL_UNIT];
        }
    }

    public Wings ShipWings {
        get {
            return (Wings)m_shipParts[(int)Part.PartTypeIDs.WINGS];
        }
    }

    public GunShipHull ShipHull {
        get {
            return (GunShipHull)m_shipParts[(int)Part.PartTypeIDs.HULL];
        }
    }

    public Transform ShipVisuals {
        get {
            return m_visuals;
        }
    }

    /// <summary>
    /// True only after both Init and FixInit have run.
    /// </summary>
    public bool PartsInitialized {
        get {
            return m_fixInitDone && m_ownerHasBeenInitialized;
        }
    }

    /// <summary>
    /// 0 means the main weapon, 1 the first wing weapon, and any other value the second wing
    /// weapon.
    /// </summary>
    public bool WeaponInitialized(int _weaponIndex) {
        switch (_weaponIndex) {
            case 0:
                return m_mainWeaponInitialized;
            case 1:
                return m_wingWeapon1Initialized;
            default:
                return m_wingWeapon2Initialized;
        }
    }

    /// <summary>
    /// 3 reports the add-on flag; every other index reports the species-part flag.
    /// </summary>
    public bool AbilityInitialized(int _abilityIndex) {
        switch (_abilityIndex) {
            case 3:
                return m_addOnInitialized;
        }
        return m_speciesPartInitialized;
    }

    public void SwitchWingWeapon() {
        photonView.RPC("SendSwitchWeapon", PhotonTargets.All);
    }

    public ShipCamera GetCamera() {
        return m_camera;
    }

    public Camera TeleportCamera {
        get {
            return m_teleportCamera;
        }
    }

    /// <summary>
    /// Reads the "_Color" property of the shield generator's material; that part must exist.
    /// </summary>
    public Color GetShieldColor() {
        return ShipShieldGenerator.renderer.material.GetColor("_Color");
    }

    public Thrusters.SpeedState GetSpeedState() {
        return ShipThrusters.SpeedStateAccess;
    }

    public PlayerSystem OwnerPlayerSystem {
        get {
            return m_ownerPlayer;
        }
    }

    public int PlayerID {
        get {
            return m_playerID;
        }
        set {
            m_playerID = value;
        }
    }

    public ShipNumber ShipID {
        get {
            return m_shipID;
        }
    }

    public int DockingSlot {
        get {
            return m_dockingSlot;
        }
        set {
            m_dockingSlot = value;
        }
    }

    public bool GetWeaponInitialized {
        get {
            return m_weaponInitialized;
        }
    }

    public Vector3 MovingDirection {
        get {
            return m_movingDirection;
        }
    }



    public int PhotonPlayerID {
        get {
            return m_photonPlayerID;
        }
    }

    public ShipControls ShipControls {
        get {
            return m_shipControls;
        }
    }

    public bool IsPurgeReady {
        get {
            return m_purgeTimer <= 0;
        }
    }

    /// <summary>
    /// Fraction of the purge cooldown elapsed. Example: PurgeRate 10 with 4 s left gives 0.6. The
    /// value can slightly exceed 1 because the timer may end below 0.
    /// </summary>
    public float CurrentPurgeRatio {
        get {
            return (ShipStats.PurgeRate - m_purgeTimer) / ShipStats.PurgeRate;
        }
    }

    /// <summary>
    /// Angular velocity in the ship's local space. While the maneuver status is LAST it adds the
    /// thrusters' maneuver angular velocity; without thrusters it returns zero.
    /// </summary>
    public override Vector3 GetAngularVelocity() {
        if (ShipThrusters) {
            return ShipThrusters.CurrentManeuverStatus != Thrusters.ManeuverStatus.LAST ? m_transform.InverseTransformDirection(rigidbody.angularVelocity) : m_transform.InverseTransformDirection(rigidbody.angularVelocity) + ShipThrusters.ManoeuverAngularVelocity;
        }
        return Vector3.zero;
    }


    public float AmmoUseMultiplier
    {
        get
        {
            return m_ammoUseMultiplier;
        }
        set
        {
            m_ammoUseMultiplier = value;
        }
    }

    public bool IsDestroying {
        get {
            return m_deathTimerStarted;
        }
    }

    /// <summary>
    /// Setting the jam state also restarts the radar refresh clock.
    /// </summary>
    public bool IsRadarJammed {
        get {
            return m_radarJammed;
        }
        set {
            m_radarJammed = value;
            m_refreshRadarTimer = 0;
        }
    }

    /// <summary>
    /// Always true when not jammed; while jammed, true only once the refresh clock has reached
    /// RefreshRadarRate.
    /// </summary>
    public bool RefreshRadar {
        get {
            return !m_radarJammed || m_refreshRadarTimer >= RefreshRadarRate;
        }
    }

    public float RefreshRadarTimer {
        get {
            return m_refreshRadarTimer;
        }
    }

    public bool BoostEnabled {
        get {
            return m_boostEnabled;
        }
    }

    #endregion
}
