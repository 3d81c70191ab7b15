/*
 * Keeps a fixed pool of projectile objects for each firing mode (Yin and Yan) and reuses them
 * instead of spawning one per shot. SyncStats runs once to size the pools and create the explosion
 * and shot effects. Update then calls InitProjectiles again and again until every pool slot holds
 * a projectile: the master client spawns them over Photon, and other clients find the
 * already-spawned objects by name. Each shot takes a pool index from GetNextProjectileID, fires
 * that projectile, and moves its ID from the mode's available set into m_launchedProjectiles. IDs
 * go back to the available sets through SetProjectileToAvailableList or PurgeLaunchedProjectiles.
 */
using System; using UnityEngine; using System.Collections; using System.Collections.Generic;
public class ProjectileLauncher : FiringSystem {
    /// <summary>
    /// When true, every CurrentMode property resolves to the Yin pool and effects whatever the
    /// current mode is; SyncStats forces it to true when the mount is not Guantri compatible.
    /// </summary>
    public bool UseSameProjectile = true;
    public Vector3 ShotFXOffset = new Vector3(0f, 0f, 0.1f);
    /// <summary>
    /// Pool size for Yin; SyncStats raises it to at least 2 when DestroyOlderProjectileOnOver is
    /// set.
    /// </summary>
    public int NB_YinProjectilesInstantiate;
    public int YinNbProjectilesPerTarget = 1;
    public int NB_YanProjectilesInstantiate;
    public int YanNbProjectilesPerTarget = 1;
    /// <summary>
    /// Works with MaxLaunchedProjectile: when the launched count equals that cap,
    /// GetNextProjectileID destroys the launched projectile at index 0.
    /// </summary>
    public bool DestroyOlderProjectileOnOver;
    public int MaxLaunchedProjectile;
    public bool ToggleHold;
    public bool AimingHead;
    /// <summary>
    /// Pool indices ready to fire for each mode; being sets, re-adding an ID that is already
    /// present has no effect.
    /// </summary>
    protected HashSet<int> m_yinAvailableProjectileIDs = new HashSet<int>();
    protected HashSet<int> m_yanAvailableProjectileIDs = new HashSet<int>();
    private Transform m_yinProjectilePrefab;
    private Transform m_yanProjectilePrefab;
    protected Projectile[] m_yinProjectilesList;
    protected Projectile[] m_yanProjectilesList;
    /// <summary>
    /// Index 0 holds Yin effects and index 1 holds Yan effects; Yan entries are only created when
    /// the mount is Guantri compatible.
    /// </summary>
    private GraphicFX[] m_explosionFX = new GraphicFX[2];
    private GraphicFX[][] m_shotFX = new GraphicFX[2][];
    protected int m_nextProjectileShot;
    private bool m_serverShootingInput;
    private bool m_serverWeaponEngaged;
    /// <summary>
    /// Projectiles fired and not yet returned to an available set; GetNextProjectileID re-sorts
    /// this list before each pick.
    /// </summary>
    protected List<Projectile> m_launchedProjectiles = new List<Projectile>();
    protected bool m_projectilesHaveBeenInitlialized;
    protected float m_purgeLaunchedProjectilesTimer;
    /// <summary>
    /// Multiplies the whole parking position in UpdateProjectilesPosition; at its default of 1 the
    /// position is unchanged.
    /// </summary>
    protected int m_updatePosOffsetModifier = 1;
    /// <summary>
    /// Allocates two shot effect slots per mode before SyncStats fills them; the second index is
    /// m_shootingAimer.
    /// </summary>
    protected void Awake() { base.Awake(); m_shotFX[0] = new GraphicFX[2]; m_shotFX[1] = new GraphicFX[2]; }
    public override void SyncStats(StatsModifier _ownerStats) {
        // Guarded so the body runs only once; the flag is set before base.SyncStats is called.
        if (!m_statsSynched) {
            if (!UseSameProjectile)
                if (!WeaponMount.IsGuantriCompatible) UseSameProjectile = true;
            // Guarantees at least two slots in each pool whenever older launched projectiles may
            // be destroyed to make room.
            if (DestroyOlderProjectileOnOver && NB_YinProjectilesInstantiate < 2) NB_YinProjectilesInstantiate = 2;
            if (DestroyOlderProjectileOnOver && NB_YanProjectilesInstantiate < 2) NB_YanProjectilesInstantiate = 2;
            m_statsSynched = true;
            base.SyncStats(_ownerStats);
            // Sized with the adjusted counts; the slots stay null until InitProjectiles fills
            // them.
            m_yinProjectilesList = new Projectile[NB_YinProjectilesInstantiate];
            m_yanProjectilesList = new Projectile[NB_YanProjectilesInstantiate];
            m_yinProjectilePrefab = WeaponMount.CurrentMarkInfo.YinMode.MainFX;
            m_yanProjectilePrefab = WeaponMount.CurrentMarkInfo.YanMode.MainFX;
            Transform tmpFX = null;
            // The Yan pass (i = 1) runs only for Guantri compatible mounts, so m_explosionFX[1]
            // and m_shotFX[1] otherwise stay null.
            for (int i = 0; i < (WeaponMount.IsGuantriCompatible ? 2 : 1); i++) {
                tmpFX = null;
                tmpFX = (i == 0) ? WeaponMount.CurrentMarkInfo.YinMode.ExplosionFX : WeaponMount.CurrentMarkInfo.YanMode.ExplosionFX;
                if (tmpFX) {
                    // Each effect is instantiated, then parented under the launcher with its local
                    // transform reset, so it moves with the weapon until repositioned.
                    m_explosionFX[i] = ((Transform)(GameObject.Instantiate(tmpFX, Vector3.zero, Quaternion.identity))).gameObject.GetComponent<GraphicFX>();
                    m_explosionFX[i].name = WeaponMount.Name + ((i == 0) ? " Yin" : " Yan") + " ExplosionFX";
                    m_explosionFX[i].transform.parent = this.transform;
                    m_explosionFX[i].transform.ResetLocal();
                }
                tmpFX = null;
                tmpFX = (i == 0) ? WeaponMount.CurrentMarkInfo.YinMode.ShotFX : WeaponMount.CurrentMarkInfo.YanMode.ShotFX;
                if (tmpFX) {
                    // One copy of the shot effect is made for each of the two slots that Awake
                    // allocated.
                    for (int j = 0; j < m_shotFX[i].Length; j++) {
                        m_shotFX[i][j] = ((Transform)(GameObject.Instantiate(tmpFX, Vector3.zero, Quaternion.identity))).gameObject.GetComponent<GraphicFX>();
                        m_shotFX[i][j].name = WeaponMount.Name + ((i == 0) ? " Yin" : " Yan") + " ShotFX " + i;
                        m_shotFX[i][j].transform.parent = this.transform;
                        m_shotFX[i][j].transform.ResetLocal();
                    }
                }
            }
        }
    }
    protected void InitProjectiles() {
        // Requires a mount, an owner and a Yin prefab, plus a Yan prefab unless UseSameProjectile
        // is set; otherwise it returns quietly and Update tries again.
        if ((this.WeaponMount != null) && (this.WeaponMount.Owner != null) && (m_yinProjectilePrefab)) {
            if (UseSameProjectile || (m_yanProjectilePrefab)) {
                int ownerID = WeaponMount.WLS.OwnerTargetID;
                // One parent object per owner target ID is shared by this ship's projectiles and
                // is created if it is missing; its name is also passed in the instantiation data.
                GameObject projectileParent = GameObject.Find("Ship" + ownerID.ToString() + "'s projectiles");
                if (!projectileParent) projectileParent = new GameObject("Ship" + ownerID.ToString() + "'s projectiles");
                bool failedToinitializeProjectile = false;
                Transform tmpInstantiateProj = null;
                // One pass per pool: only Yin when UseSameProjectile, otherwise Yin then Yan.
                for (int i = 0; i < (this.UseSameProjectile ? 1 : 2); i++) {
                    GameObject tmpInstantiateProjPrefab = ((i == 0) ? m_yinProjectilePrefab : m_yanProjectilePrefab).gameObject;
                    int tmpnbProjectiles = (i == 0) ? NB_YinProjectilesInstantiate : NB_YanProjectilesInstantiate;
                    Projectile[] tmpProjectileList = (i == 0) ? m_yinProjectilesList : m_yanProjectilesList;
                    for (int j = 0; j < tmpnbProjectiles; j++) {
                        // Only empty slots are filled, so a retry after a partial failure keeps
                        // the projectiles already found.
                        if (tmpProjectileList[j] == null) {
                            // The master spawns from the "_Projectiles/" resource path, passing
                            // owner ID, mount name, one-based slot number and parent name; other
                            // clients look the object up under the parent by "<mount> <projectile
                            // name> #<slot>", so slot j = 0 is found as "#1".
                            if (PhotonNetwork.isMasterClient)
                                tmpInstantiateProj = PhotonNetwork.Instantiate("_Projectiles/" + tmpInstantiateProjPrefab.name, this.transform.position + this.transform.forward, this.transform.rotation, this.WeaponMount.WLS.OwnerTargetID, new object[] { ownerID, WeaponMount.Name, j + 1, "Ship" + ownerID.ToString() + "'s projectiles" }).transform;
                            else if (PhotonNetwork.isNonMasterClientInRoom && projectileParent)
                                tmpInstantiateProj = projectileParent.transform.Find(WeaponMount.Name + " " + tmpInstantiateProjPrefab.GetComponent<Projectile>().Name + " #" + (j + 1).ToString());
                            if (tmpInstantiateProj) {
                                // A found projectile gets this launcher as owner, its slot index
                                // as ID and its pool (0 Yin, 1 Yan) as ListID, and becomes
                                // available to fire.
                                tmpProjectileList[j] = tmpInstantiateProj.GetComponent<Projectile>();
                                tmpProjectileList[j].SetOwnerWeapon(this);
                                tmpProjectileList[j].ID = j;
                                tmpProjectileList[j].ListID = i;
                                (i == 0 ? m_yinAvailableProjectileIDs : m_yanAvailableProjectileIDs).Add(j);
                            } else {
                                // Leaves the initialized flags false so Update calls
                                // InitProjectiles again next frame.
                                failedToinitializeProjectile = true;
                            }
                        }
                    }
                }
                // Both roles set the same two flags; only the non-master branch also logs.
                if (PhotonNetwork.isMasterClient && !failedToinitializeProjectile) {
                    this.m_initialized = m_projectilesHaveBeenInitlialized = true;
                } else if (PhotonNetwork.isNonMasterClientInRoom && !failedToinitializeProjectile) {
                    this.m_initialized = m_projectilesHaveBeenInitlialized = true;
                    Debug.Log(WeaponMount.Owner.name + " Projectile Launcher Successfuly initialized");
                }
            }
        }
    }
    void Update() {
        // Counts up to FireRate and clamps any overshoot; for example, with FireRate 0.5 a timer
        // of 0.48 plus 0.03 becomes 0.51, then 0.5 on the next frame.
        if (m_firingTimer < FireRate) m_firingTimer += Time.deltaTime;
        else if (m_firingTimer > FireRate) m_firingTimer = FireRate;
        // The timer counts up to one second and is not reset here, so from then on every update
        // runs the purge.
        if (m_purgeLaunchedProjectilesTimer < 1f) m_purgeLaunchedProjectilesTimer += Time.deltaTime;
        else PurgeLaunchedProjectiles();
        // The base update runs only after the pools are complete.
        if (m_projectilesHaveBeenInitlialized) base.Update();
        // Initialization waits for SyncStats and for a known owner target ID (not -1).
        if (m_statsSynched && !m_projectilesHaveBeenInitlialized && WeaponMount.WLS.OwnerTargetID != -1) InitProjectiles();
    }
    protected void PurgeLaunchedProjectiles() {
        // Returns to its mode's available set every launched projectile that is neither server
        // shot nor exploding.
        for (int i = 0; i < m_launchedProjectiles.Count; i++) {
            if (!m_launchedProjectiles[i].IsServerShot && !m_launchedProjectiles[i].IsExploding) {
                Debug.Log("Purge " + m_launchedProjectiles[i] + " from " + WeaponMount.Owner + " " + WeaponMount.Name + "' launched projectiles list.");
                if (m_launchedProjectiles[i].ListID == 0) m_yinAvailableProjectileIDs.Add(m_launchedProjectiles[i].ID);
                else m_yanAvailableProjectileIDs.Add(m_launchedProjectiles[i].ID);
                m_launchedProjectiles.RemoveAt(i);
            }
        }
    }
    protected override void UpdateShooting() {
        // While ToggleHold is set, nothing fires here. Otherwise it fires when IsFiring or
        // m_touched is set and resources are available; for the local player the result is
        // mirrored into WeaponMount.IsFiring, which is cleared once firing stops.
        if (!this.ToggleHold) {
            if ((this.IsFiring || this.m_touched) && ResourcesAvailable()) {
                bool tmpHasShot = ShootProjectiles();
                if (this.IsLocalPlayer) this.WeaponMount.IsFiring = tmpHasShot;
            } else if (IsLocalPlayer && this.WeaponMount.IsFiring) {
                this.WeaponMount.IsFiring = false;
            }
        }
    }
    protected virtual bool ShootProjectiles() {
        bool tmpHasShot = false;
        // Nothing fires until the timer reaches FireRate; SPREAD uses add shooting with the spread
        // flag.
        if (m_firingTimer >= FireRate) {
            switch (TargetManagement) {
                case TargetManagements.ADD: tmpHasShot = UpdateAddShooting(); break;
                case TargetManagements.DIVID: tmpHasShot = UpdateDividShooting(); break;
                case TargetManagements.SPREAD:tmpHasShot = UpdateAddShooting(true); break;
            }
        }
        // Subtracting keeps any leftover time; since Update clamps the timer at FireRate, it
        // usually drops to 0 after a shot.
        if (tmpHasShot) m_firingTimer -= FireRate;
        return tmpHasShot;
    }
    /// <summary>
    /// Fires CurrentModeNbProjectilesPerTarget projectiles at each ready target. The inner loop
    /// moves all but the last of them to the launched list; ThereWasAShot then handles the last one
    /// through m_nextProjectileShot. For example, with 3 per target, j = 0 and 1 are moved here and
    /// j = 2 in ThereWasAShot.
    /// </summary>
    protected override bool UpdateAddShooting(bool _isSpread = false) {
        bool tmpHasShot = false;
        bool tmpOverallShot = false;
        TargetWeaponLockElement[] tmpTargets = WeaponMount.WLS.ReadyTargets;
        Vector3 tmpAimerShotPosition;
        if (ResourcesAvailable()) {
            if (tmpTargets.Length > 0) {
                tmpOverallShot = true;
                for (int i = 0; i < tmpTargets.Length; i++) {
                    tmpAimerShotPosition = AimerShotPosition();
                    // Resources are checked again for each target, since ThereWasAShot may consume
                    // them for an earlier target.
                    if (IsLocalPlayer && ResourcesAvailable()) {
                        for (int j = 0; j < this.CurrentModeNbProjectilesPerTarget; j++) {
                            m_nextProjectileShot = GetNextProjectileID();
                            this.CurrentModeProjectilesList[m_nextProjectileShot].FireProjectile(this.AimingHead, tmpTargets[i].Target,
                                                                    tmpTargets[i].SelectedLockablePointIndex, tmpAimerShotPosition, 
                                                                    this.transform.forward, !(this.m_shootingAimer == 0));
                            if (j < this.CurrentModeNbProjectilesPerTarget - 1) {
                                this.CurrentModeAvailableProjectileIDs.Remove(this.CurrentModeProjectilesList[m_nextProjectileShot].ID);
                                m_launchedProjectiles.Add(this.CurrentModeProjectilesList[m_nextProjectileShot]);
                            }
                        }
                        // Queues the target to have its lock reset after firing.
                        if (this.LoseLockAfterFire) WeaponMount.WLS.AddTargetToReset(tmpTargets[i]);
                    }
                    // tmpHasShot is still false for the first target and true afterwards. In
                    // spread mode, resources are therefore consumed only for the first target; in
                    // ADD mode they are consumed for every target.
                    ThereWasAShot(_isSpread, tmpHasShot);
                    tmpHasShot = tmpOverallShot || tmpHasShot;
                }
            } else if (!this.CurrentModeTargetRequired) {
                tmpHasShot = tmpOverallShot = true;
                tmpAimerShotPosition = AimerShotPosition();
                if (IsLocalPlayer) {
                    m_nextProjectileShot = GetNextProjectileID();
                    this.CurrentModeProjectilesList[m_nextProjectileShot].FireProjectile(tmpAimerShotPosition, this.transform.forward, !(this.m_shootingAimer == 0));
                }
                ThereWasAShot(_isSpread, tmpHasShot);
            }
        }
        return tmpHasShot;
    }
    /// <summary>
    /// Fires CurrentModeNbProjectilesPerTarget projectiles in total, spread round-robin across the
    /// targets; for example, 5 projectiles at 2 targets go to targets 0, 1, 0, 1, 0. Resources are
    /// consumed once per volley, at the end.
    /// </summary>
    protected override bool UpdateDividShooting() {
        bool tmpHasShot = false;
        bool tmpOverallShot = false;
        if (ResourcesAvailable()) {
            TargetWeaponLockElement[] tmpTargets = this.WeaponMount.WLS.ReadyTargets;
            if (tmpTargets.Length > 0) {
                tmpOverallShot = true;
                int fireProj = 0, count = 0;
                Vector3 tmpAimerpos = Vector3.zero;
                TargetWeaponLockElement tmpCurrentLockElement = tmpTargets[count];
                while (fireProj < this.CurrentModeNbProjectilesPerTarget) {
                    m_nextProjectileShot = GetNextProjectileID();
                    tmpAimerpos = AimerShotPosition();
                    if (IsLocalPlayer) {
                        if (this.LoseLockAfterFire) WeaponMount.WLS.AddTargetToReset(tmpCurrentLockElement);
                        this.CurrentModeProjectilesList[m_nextProjectileShot].FireProjectile(this.AimingHead, tmpCurrentLockElement.Target,
                                                    tmpCurrentLockElement.SelectedLockablePointIndex, tmpAimerpos, this.transform.forward, 
                                                    !(this.m_shootingAimer == 0));
                        this.CurrentModeAvailableProjectileIDs.Remove(this.CurrentModeProjectilesList[m_nextProjectileShot].ID);
                        m_launchedProjectiles.Add(this.CurrentModeProjectilesList[m_nextProjectileShot]);
                    }
                    fireProj++;
                    // With a single target, count stays 0 and every projectile goes to it.
                    if (tmpTargets.Length > 1) {
                        if (++count >= tmpTargets.Length) count = 0;
                        tmpCurrentLockElement = tmpTargets[count];
                    }
                    // Shows the shot effect for each projectile at the current aimer, facing its
                    // aiming direction.
                    if (this.CurrentModeShotFX[m_shootingAimer]) {
                        this.CurrentModeShotFX[m_shootingAimer].transform.forward = CurrentAimer().AimingDir;
                        this.CurrentModeShotFX[m_shootingAimer].transform.position = CurrentAimer().transform.position;
                        // The offset is added in local space after the world position is set.
                        this.CurrentModeShotFX[m_shootingAimer].transform.localPosition += this.ShotFXOffset;
                        this.CurrentModeShotFX[m_shootingAimer].SetActive(true);
                    }
                }
            } else if (!this.CurrentModeTargetRequired) {
                // Without targets, all the projectiles fly along the aimer direction.
                tmpOverallShot = true;
                for (int i = 0; i < this.CurrentModeNbProjectilesPerTarget; i++) {
                    m_nextProjectileShot = GetNextProjectileID();
                    if (IsLocalPlayer) {
                        this.CurrentModeProjectilesList[m_nextProjectileShot].FireProjectile(AimerShotPosition(), this.transform.forward, !(this.m_shootingAimer == 0));
                        this.CurrentModeAvailableProjectileIDs.Remove(this.CurrentModeProjectilesList[m_nextProjectileShot].ID);
                        m_launchedProjectiles.Add(this.CurrentModeProjectilesList[m_nextProjectileShot]);
                    }
                    if (this.CurrentModeShotFX[m_shootingAimer]) {
                        this.CurrentModeShotFX[m_shootingAimer].transform.forward = CurrentAimer().AimingDir;
                        this.CurrentModeShotFX[m_shootingAimer].transform.position = CurrentAimer().transform.position;
                        this.CurrentModeShotFX[m_shootingAimer].transform.localPosition += this.ShotFXOffset;
                        this.CurrentModeShotFX[m_shootingAimer].SetActive(true);
                    }
                }
            }
            // The shot amount updates on every client, but only the local player consumes
            // resources.
            if (tmpOverallShot) {
                tmpHasShot = tmpOverallShot;
                WeaponMount.UpdateShotAmount();
                if (IsLocalPlayer) {
                    for (int i = 0; i < FSResources.Length; i++) {
                        FSResources[i].ConsumeResource();
                    }
                }
            }
        }
        return tmpHasShot;
    }
    protected void ThereWasAShot(bool _isSpread, bool _overAllShot) {
        // Shows the shot effect and, for the local player, moves the projectile at
        // m_nextProjectileShot to the launched list and consumes resources. The shot amount
        // updates only if resources remain after that consumption.
        bool tmpNeedToConsumeResource;
        if (this.CurrentModeShotFX[m_shootingAimer]) {
            this.CurrentModeShotFX[m_shootingAimer].transform.forward = CurrentAimer().AimingDir;
            this.CurrentModeShotFX[m_shootingAimer].transform.position = CurrentAimer().transform.position;
            this.CurrentModeShotFX[m_shootingAimer].transform.localPosition += this.ShotFXOffset;
            this.CurrentModeShotFX[m_shootingAimer].SetActive(true);
        }
        if (IsLocalPlayer) {
            this.CurrentModeAvailableProjectileIDs.Remove(this.CurrentModeProjectilesList[m_nextProjectileShot].ID);
            m_launchedProjectiles.Add(this.CurrentModeProjectilesList[m_nextProjectileShot]);
            // Skipped only for spread shots after the first target; for example, a spread volley
            // at 3 targets consumes once.
            tmpNeedToConsumeResource = (_isSpread && _overAllShot) ? false : true;
            if (tmpNeedToConsumeResource) { for (int i2 = 0; i2 < FSResources.Length; i2++) FSResources[i2].ConsumeResource(); }
        }
        if (ResourcesAvailable()) WeaponMount.UpdateShotAmount();
    }
    protected virtual void UpdateProjectilesPosition() {
        // Parks idle projectiles 2 units ahead of the launcher, facing its rotation. On remote
        // clients this covers any projectile not server shot; for the local player, any that is
        // neither shot nor exploding. The loop runs to the larger pool size, and each pool is
        // checked against its own size.
        for (int i = 0, highest = Mathf.Max(this.NB_YinProjectilesInstantiate, this.NB_YanProjectilesInstantiate); i < highest; i++) {
            if (i < this.NB_YinProjectilesInstantiate) {
                if ((!IsLocalPlayer && m_yinProjectilesList[i] && !m_yinProjectilesList[i].IsServerShot) ||
                    (IsLocalPlayer && m_yinProjectilesList[i] && !m_yinProjectilesList[i].IsShot && !m_yinProjectilesList[i].IsExploding)) {
                    m_yinProjectilesList[i].transform.position = (this.transform.position + this.transform.forward * 2f) * this.m_updatePosOffsetModifier;
                    m_yinProjectilesList[i].transform.rotation = this.transform.rotation;
                }
            }
            if (i < this.NB_YanProjectilesInstantiate) {
                if ((!IsLocalPlayer && m_yanProjectilesList[i] && !m_yanProjectilesList[i].IsServerShot) ||
                    (IsLocalPlayer && m_yanProjectilesList[i] && !m_yanProjectilesList[i].IsShot && !m_yanProjectilesList[i].IsExploding)) {
                    m_yanProjectilesList[i].transform.position = (this.transform.position + this.transform.forward * 2f) * this.m_updatePosOffsetModifier;
                    m_yanProjectilesList[i].transform.rotation = this.transform.rotation;
                }
            }
        }
    }
    protected virtual int GetNextProjectileID() {
        int nextid = -1;
        // Sorting puts launched projectiles of other modes first and the current mode's last;
        // List.Sort does not keep the order of equal entries.
        m_launchedProjectiles.Sort(SortLaunchedProjectile);
        int[] availableIds = new int[this.CurrentModeAvailableProjectileIDs.Count];
        this.CurrentModeAvailableProjectileIDs.CopyTo(availableIds);
        // Any available ID is preferred, and the first one in the set's copy is taken. Otherwise
        // the loop keeps overwriting nextid, so the last matching launched projectile is reused.
        // When DestroyOlderProjectileOnOver is set, index 0 is skipped.
        if (this.CurrentModeAvailableProjectileIDs.Count > 0) {
            nextid = availableIds[0];
        } else {
            for (int i = 0; i < m_launchedProjectiles.Count; i++) {
                if (m_launchedProjectiles[i].ListID == (this.UseSameProjectile ? 0 : (int)this.WeaponMount.PartStats.CurrentMode)) {
                    if (this.DestroyOlderProjectileOnOver && i == 0) continue;
                    else nextid = m_launchedProjectiles[i].ID;
                }
            }
        }
        // The chosen projectile is taken out of the launched list because it is about to be fired
        // again.
        m_launchedProjectiles.Remove(this.CurrentModeProjectilesList[nextid]);
        // When the launched count equals the cap, the projectile at index 0 after sorting is
        // destroyed.
        if (this.DestroyOlderProjectileOnOver && this.IsMaxLaunchedProjectileReached()) m_launchedProjectiles[0].DestroyProjectile(-1);
        return nextid;
    }
    /// <summary>
    /// Yin is used whenever UseSameProjectile is set or the mode is Yin; the CurrentMode properties
    /// below follow the same rule.
    /// </summary>
    protected HashSet<int> CurrentModeAvailableProjectileIDs { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? m_yinAvailableProjectileIDs : m_yanAvailableProjectileIDs; } }
    protected Projectile[] CurrentModeProjectilesList { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? m_yinProjectilesList : m_yanProjectilesList; } }
    protected Projectile[] GetModeProjectilesList(int _mode) { return (_mode == 0) ? m_yinProjectilesList : m_yanProjectilesList; }
    /// <summary>
    /// Returns -1 when only _p2 is in the current mode and 1 when only _p1 is, so projectiles of
    /// the current mode sort after the others.
    /// </summary>
    protected int SortLaunchedProjectile(Projectile _p1, Projectile _p2) { int tmpMode = (int)this.WeaponMount.PartStats.CurrentMode; if (_p1.ListID != tmpMode && _p2.ListID == tmpMode) return -1; else if (_p1.ListID == tmpMode && _p2.ListID != tmpMode) return 1; else return 0; }
    /// <summary>
    /// A cap of 0 or less disables the check; reaching the cap requires exact equality.
    /// </summary>
    private bool IsMaxLaunchedProjectileReached() { return (MaxLaunchedProjectile > 0 && m_launchedProjectiles.Count == MaxLaunchedProjectile); }
    protected GraphicFX CurrentModeExplosionFX { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? m_explosionFX[0] : m_explosionFX[1]; } }
    protected GraphicFX[] CurrentModeShotFX { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? m_shotFX[0] : m_shotFX[1]; } }
    /// <summary>
    /// Removes the projectile from the launched list and puts its ID back in the set its ListID
    /// selects.
    /// </summary>
    public void SetProjectileToAvailableList(Projectile _proj) { m_launchedProjectiles.Remove(_proj); (_proj.ListID == 0 ? m_yinAvailableProjectileIDs : m_yanAvailableProjectileIDs).Add(_proj.ID); }
    protected int CurrentModeNB_ProjectilesIntantiated { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? NB_YinProjectilesInstantiate : NB_YanProjectilesInstantiate; } }
    protected int CurrentModeNbProjectilesPerTarget { get { return (this.UseSameProjectile || this.WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin) ? this.YinNbProjectilesPerTarget : this.YanNbProjectilesPerTarget; } }
    /// <summary>
    /// Looks up the projectile by slot index in the current mode's pool and forwards the call; an
    /// unknown index is ignored.
    /// </summary>
    [RPC] public virtual void SendProjectileShot(int _id, int _target, int _lockPosition, Vector3 _position, Vector3 _velocity) {
        Projectile tmpProjectile = GetCurrentModeProjectile(_id);
        if (tmpProjectile) tmpProjectile.SendProjectileShot(_target, _lockPosition, _position, _velocity);
    }
    /// <summary>
    /// Same lookup as SendProjectileShot; unknown indices are ignored.
    /// </summary>
    [RPC] public virtual void SendProjectileDestroyed(int _id, bool _hitTarget, Vector3 _position, Vector3 _localPosition, int _targetID) {
        Projectile tmpProjectile = GetCurrentModeProjectile(_id);
        if (tmpProjectile) tmpProjectile.SendProjectileDestroyed(_hitTarget, _position, _localPosition, _targetID);
    }
    private Projectile GetCurrentModeProjectile(int _id) {
        Projectile[] tmpList = CurrentModeProjectilesList;
        // Returns null for a missing pool or an out-of-range index, and an empty slot also yields
        // null, so the RPC handlers skip it.
        if (tmpList == null || _id < 0 || _id >= tmpList.Length) return null;
        return tmpList[_id];
    }
    void OnPhotonPlayerDisconnected(PhotonPlayer _player) { if (PhotonNetwork.player == _player) { } }
    public void ProjectileDestroyed(Projectile _projectile) {
        // Moves the single shared explosion effect of the projectile's pool to the projectile and
        // activates it; the debug line stays visible for 10 seconds.
        if (m_explosionFX[_projectile.ListID]) {
            Debug.DrawLine(this.transform.position, _projectile.transform.position, Color.white, 10);
            m_explosionFX[_projectile.ListID].transform.position = _projectile.transform.position;
            m_explosionFX[_projectile.ListID].SetActive(true);
        }
    }
}
