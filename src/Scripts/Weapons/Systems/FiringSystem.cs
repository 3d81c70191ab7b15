/*
 * Abstract base for a networked weapon component that takes its effects, resource managers and
 * area blasts from the mount's current mark info and keeps two sets of them, yin and yan. Awake
 * registers the instance in a global spawn counter and list, and Update removes it once stats are
 * synced, the system is initialized and the mount is initialized. While the mount is active, each
 * frame Update hands lock positions to the aimers and then calls UpdateShooting, which subclasses
 * override. Hits go through the UpdateHit overloads to the area blast and to the effects of the
 * current mode. The mode-dependent properties read PartStats.CurrentMode to choose yin (mode 0) or
 * yan, unless UseSameWeaponEffect is set, in which case the yin set serves both modes.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FiringSystem : Photon.MonoBehaviour
{
    public enum WeaponTypes
    {
        CANNON = 0,
        SCATTER_GUN,
        SLOW_MACHINE_GUN,
        RAPID_MACHINE_GUN,
        RAY_GUN,
        HOMING_PROJECTILE,
        SATELLITE,
        WAVE_EMITTER,
        MINE
    }

    public enum TargetManagements
    {
        ADD,      // add damage to each target
        DIVID,    // divid damage on the number of target
        SPREAD    // spread current target damage to all the targetable objects in the range
    }

    public WeaponTypes WeaponType = WeaponTypes.CANNON;
    public TargetManagements YinTargetManagement;
    public TargetManagements YanTargetManagement;

    protected bool m_statsSynched = false;
    protected bool m_initialized = false;
    public Mount WeaponMount;

    protected TargetableObject m_ownerTargetObj = null;

    /// <summary>
    /// Slot 0 holds the yin CoolDownManager and slot 1 the yan one, both filled by SyncStats;
    /// WeaponCooldownManager indexes this array by the owner's current mode.
    /// </summary>
    protected CoolDownManager[] m_weaponCooldown = new CoolDownManager[2];
    protected WeaponEffect[] m_yinEffectList;
    protected WeaponEffect[] m_yanEffectList;
	protected RessourceManager[] m_yinResourcesMngr;
    protected RessourceManager[] m_yanResourcesMngr;

    private bool m_isEmptyAmmo = false;

    public bool IsRemote;
    /// <summary>
    /// Candidate shot origins. UpdateMode resizes this array to the current maximum target count,
    /// and FindBestRemotePosition searches it.
    /// </summary>
    public Vector3[] m_remotePosition;
    protected Vector3[] m_lastRemotePosition;

    public bool YinTargetRequired;
    public bool YanTargetRequired;
    public bool YinLoseLockAfterFire;
    public bool YanLoseLockAfterFire;

    // server variable
    protected bool m_serverCurrentWeaponIsLocked = false;

    public bool UseSameWeaponEffect = true;
    private AreaBlast m_yinAreaBurst;
    private AreaBlast m_yanAreaBurst;

    public bool Aiming = true;
    public bool EffectDoneByLocalPlayer;
    public bool EffectDoneByBoth;
    public bool EffectTriggersPulse;
    public bool OneTouch;
    protected bool m_touched;
    protected float m_firingTimer = 10000;

    protected Stats m_stats = null;
    protected StatsModifier m_ownerStats = null;
    /// <summary>
    /// Pending shot-amount updates: UpdateAmount adds one and ApplyAmount calls
    /// WeaponMount.UpdateShotAmount once per unit.
    /// </summary>
    protected int m_amountToUpdate = 0;

    public bool EnableAimingAnim = true;
    public bool AlternateShotStart = false;

    /// <summary>
    /// m_currentAimer rotates through the aimers as aim targets are assigned, while m_shootingAimer
    /// rotates separately as shots are fired.
    /// </summary>
    protected SmoothAimer[] m_weaponAimers = new SmoothAimer[2];
    protected int m_currentAimer = 0;
    protected int m_shootingAimer = 0;
    protected bool m_initStepDone = false;

    protected void Awake()
    {
        // A value of -1 is reset to 0 before the increment, so the first weapon to register leaves
        // the count at 1.
        if (Global.Spawn.WeaponsToInit == -1)
            Global.Spawn.WeaponsToInit = 0;
        ++Global.Spawn.WeaponsToInit;
        Global.Spawn.FiringSystemToInit.Add(this);
    }

    public virtual void SyncStats(StatsModifier _ownerStats)
    {
        // SyncStats must run before hits, resource checks or potency changes, because it fills the
        // effect and resource arrays that those paths loop over.
        m_yinEffectList = WeaponMount.CurrentMarkInfo.YinMode.EffectsList;
        m_yanEffectList = WeaponMount.CurrentMarkInfo.YanMode.EffectsList;
        m_yinResourcesMngr = WeaponMount.CurrentMarkInfo.YinMode.RessourcesList;
        m_yanResourcesMngr = WeaponMount.CurrentMarkInfo.YanMode.RessourcesList;
        m_yinAreaBurst = WeaponMount.CurrentMarkInfo.YinMode.AreaBurst;
        if (m_yinAreaBurst)
            m_yinAreaBurst.SetFiringSystem(this);
        m_yanAreaBurst = WeaponMount.CurrentMarkInfo.YanMode.AreaBurst;
        if (m_yanAreaBurst)
            m_yanAreaBurst.SetFiringSystem(this);

        if (m_yinEffectList != null)
        {
            for (int i = 0; i < m_yinEffectList.Length; ++i)
            {
                m_yinEffectList[i].SyncStats(_ownerStats);
                // The cast selects the ShipMount overload of SetMount when the mount is a
                // ShipMount.
                if (WeaponMount is ShipMount)
                    m_yinEffectList[i].SetMount((ShipMount)WeaponMount);
                else
                    m_yinEffectList[i].SetMount(WeaponMount);
            }
        }
        else
            System.Array.Resize(ref m_yinEffectList, 0);

        for (int i = 0; i < m_yinResourcesMngr.Length; ++i)
        {
            // The first CoolDownManager found is stored. A second one is logged as an error and is
            // not stored, but it is still synced and mounted like the rest.
            if (m_yinResourcesMngr[i] is CoolDownManager)
            {
                if (m_weaponCooldown[0] == null)
                {
                    m_weaponCooldown[0] = (CoolDownManager)m_yinResourcesMngr[i];
                }
                else
                {
                    Debug.LogError("There is two cooldownManager for the same weapon " + name);
                }
            }
            m_yinResourcesMngr[i].SyncStats(_ownerStats);
            m_yinResourcesMngr[i].SetMount(WeaponMount);
        }

        // Yan effects and resources are synced only on Guantri-compatible mounts that use separate
        // mode effects; in every other case the yan arrays stay unsynced and the properties return
        // yin data.
        if (WeaponMount.IsGuantriCompatible && !UseSameWeaponEffect)
        {
            for (int i = 0; i < m_yanEffectList.Length; ++i)
            {
                m_yanEffectList[i].SyncStats(_ownerStats);
                if (WeaponMount is ShipMount)
                    m_yanEffectList[i].SetMount((ShipMount)WeaponMount);
                else
                    m_yanEffectList[i].SetMount(WeaponMount);
            }

            for (int i = 0; i < m_yanResourcesMngr.Length; ++i)
            {
                if (m_yanResourcesMngr[i] is CoolDownManager)
                {
                    if (m_weaponCooldown[1] == null)
                    {
                        m_weaponCooldown[1] = (CoolDownManager)m_yanResourcesMngr[i];
                    }
                    else
                    {
                        Debug.LogError("There is two cooldownManager for the same weapon " + name);
                    }
                }
                m_yanResourcesMngr[i].SyncStats(_ownerStats);
                m_yanResourcesMngr[i].SetMount(WeaponMount);
            }
        }

        // The owner's TargetableObject is looked up only on the first sync and kept for later
        // calls.
        if (!m_ownerTargetObj)
            m_ownerTargetObj = WeaponMount.Owner.GetComponent<TargetableObject>();
    }

	protected void Start() { }

    public virtual void PositionWeapons() { }

    protected void Update()
    {
        if (WeaponMount.IsInitialized && WeaponMount.IsActivated)
        {
            TargetWeaponLockElement[] twle = WeaponMount.WLS.LockedTargets;
            for (int i = 0; i < m_weaponAimers.Length; ++i)
            {
                if (m_weaponAimers[i] != null)
                {
                    if (twle.Length > 0 && EnableAimingAnim)
                    {
                        // Aimer i aims at lock i when that lock has a target, falls back to lock
                        // 0, and otherwise aims straight ahead. Because UpdateAimer writes to the
                        // rotating m_currentAimer, with two aimers and a single lock both aimers
                        // get lock 0's position.
                        if (twle.Length > i && twle[i] != null && twle[i].Target)
                            UpdateAimer(twle[i].LockedPosition);
                        else if (twle[0] != null && twle[0].Target)
                            UpdateAimer(twle[0].LockedPosition);
                        else
                            UpdateAimer();
                    }
                    else
                        UpdateAimer();
                }
            }
            UpdateShooting();
        }
        else if (WeaponMount.IsFiring)
        {
            // When the mount is inactive but still flagged as firing, the flag is cleared, though
            // only for the local player.
            StopShooting();
        }

        // This runs only once per instance and balances the registration done in Awake.
        if (!m_initStepDone && m_statsSynched && m_initialized && WeaponMount.IsInitialized)
        {
            m_initStepDone = true;
            --Global.Spawn.WeaponsToInit;
            Global.Spawn.FiringSystemToInit.Remove(this);
        }
    }

    public virtual void StopShooting()
    {
        if (IsLocalPlayer)
            WeaponMount.IsFiring = false;
    }

    protected virtual void UpdateShooting() { }

    protected virtual bool UpdateAddShooting(bool _isSpread = false) { return false; }

    protected virtual bool UpdateDividShooting() { return false; }

    protected virtual void UpdateAmount()
    {
        ++m_amountToUpdate;
    }

    /// <summary>
    /// Example: three UpdateAmount calls lead to three UpdateShotAmount calls, and the counter ends
    /// at 0.
    /// </summary>
    protected virtual void ApplyAmount()
    {
        while (m_amountToUpdate > 0)
        {
            --m_amountToUpdate;
            WeaponMount.UpdateShotAmount();
        }
    }

    /// <summary>
    /// Returns the first remote position with a clear view to the target, or index 0 when none has
    /// one.
    /// </summary>
    protected Vector3 FindBestRemotePosition(TargetableObject _target, Vector3 _targetPos, int _lockedPointIndex)
    {
        int bestPos = 0;
        for (int i = 0; i < m_remotePosition.Length; ++i)
        {
            if (WeaponLockingSystem.ClearView(m_remotePosition[i], _targetPos, _target, _lockedPointIndex))
            {
                bestPos = i;
                // Setting i to the length ends the loop at the first match.
                i = m_remotePosition.Length;
            }
        }
        return m_remotePosition[bestPos];
    }

    protected virtual void UpdateAimer()
    {
        // Aims one unit ahead along this object's forward from the current aimer's position.
        if (m_weaponAimers[m_currentAimer] != null)
            UpdateAimer(m_weaponAimers[m_currentAimer].transform.position + transform.forward);
    }

    protected virtual void UpdateAimer(Vector3 _target)
    {
        if (m_weaponAimers[m_currentAimer] != null)
        {
            // The rotation advances only when the slot holds an aimer, wrapping back to 0 after
            // the last one.
            m_weaponAimers[m_currentAimer].Target = _target;
            ++m_currentAimer;
            if (m_currentAimer >= m_weaponAimers.Length)
                m_currentAimer = 0;
        }
    }

    public void UpdateHit(TargetableObject _target)
    {
        UpdateHit(_target, Vector3.zero);
    }

    public void UpdateHit(TargetableObject _target, Vector3 _hitPos)
    {
        UpdateHit(_target, _hitPos, 0);
    }

    public void UpdateHit(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir)
    {
        UpdateHit(_target, _hitPos, _hitDir, 0);
    }

    public void UpdateHit(TargetableObject _target, Vector3 _hitPos, float _fireRate)
    {
        // The hit point is taken as local to the target. It is moved into world space, the
        // direction from this weapon to it is normalized, and that direction is converted back
        // into target-local space. A null target gives a zero direction.
        UpdateHit(_target, _hitPos, _target == null ? Vector3.zero : _target.transform.InverseTransformDirection((_target.transform.TransformPoint(_hitPos) - transform.position).normalized), _fireRate);
    }

    public void UpdateHit(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        // The area blast fires at _hitPos even when no target was hit, tagged with the owner's
        // TargetID.
        if (IsAreaBurst)
            CurrentModeAreaBurst.ActivateAreaBlast(m_ownerTargetObj.TargetID, _hitPos);
        if (_target)
            UpdateEffectToTarget(_target, _hitPos, _hitDir, _fireRate);
    }

    private void UpdateEffectToTarget(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        // The effect is applied by the local player when EffectDoneByLocalPlayer is set, and
        // otherwise by the master client; EffectDoneByBoth also lets either of them apply it. For
        // example, with both flags set, the local player passes the first clause and the master
        // passes the third.
        if ((EffectDoneByLocalPlayer && IsLocalPlayer) || (!EffectDoneByLocalPlayer && PhotonNetwork.isMasterClient) || (EffectDoneByBoth && (PhotonNetwork.isMasterClient || IsLocalPlayer)))
        {
            for (int i = 0; i < EffectList.Length; ++i)
            {
                EffectList[i].Affect(_target, _hitPos, _hitDir, _fireRate);
            }
        }
        // The local player's HUD pulses only when the target is not friendly to the local ship.
        if (EffectTriggersPulse && IsLocalPlayer
            && !ConnectedShipList.IsFriendlyWithLocal(_target))
        {
            Global.HudCamera.Hud.DamagePulse();
        }
    }

	public virtual void UpdateMode()
	{
        int val = WeaponMount.WLS.CurrentMaxTargets;
        // Array.Resize keeps existing entries up to the new length and zero-fills any added slots.
        System.Array.Resize(ref m_remotePosition, val);
	}

    protected bool ResourcesAvailable()
    {
        // Only the local player checks resources; on other clients this returns true. Any single
        // unavailable resource makes the result false.
        if (IsLocalPlayer)
        {
            for (int i = 0; i < FSResources.Length; ++i)
            {
                if (!FSResources[i].IsRessourceAvailable())
                    return false;
            }
        }
        return true;
    }

    public bool ElligibleTeamHit(TargetableObject _to)
    {
        // A null target gives false. Whether a hit counts depends on the lock system's Enemies and
        // Allies flags compared against the owner's server team.
        bool isEnemyHit = WeaponMount.WLS.Enemies && _to && _to.ServerTeam != m_ownerTargetObj.ServerTeam;
        bool isAllyHit = WeaponMount.WLS.Allies && _to && _to.ServerTeam == m_ownerTargetObj.ServerTeam;
        return isEnemyHit || isAllyHit;
    }

    protected SmoothAimer AlternateAimer()
    {
        // Only slot 0 is checked for null. The shooting index advances before the aimer is
        // returned, so consecutive shots alternate between aimers.
        if (m_weaponAimers[0] != null)
        {
            ++m_shootingAimer;
            if (m_shootingAimer >= m_weaponAimers.Length)
                m_shootingAimer = 0;
            return m_weaponAimers[m_shootingAimer];
        }
        return null;
    }

    protected SmoothAimer CurrentAimer()
    {
        if (m_weaponAimers[m_shootingAimer] != null)
            return m_weaponAimers[m_shootingAimer];
        return null;
    }

    protected virtual Vector3 AimerShotPosition()
    {
        SmoothAimer aimer = AlternateAimer();
        if (aimer != null)
            return aimer.transform.position + transform.forward * 0.8f;
        return transform.position + transform.forward * 0.8f;
    }

    public virtual void ResetCooldownActivation()
    {
    }

    public virtual void SetWeaponEffectsPotency(float _potency)
    {
        for (int i = 0; i < EffectList.Length; ++i)
        {
            EffectList[i].SetEffectPotency(_potency);
        }
    }

    public virtual void ResetWeaponEffectsPotency()
    {
        for (int i = 0; i < EffectList.Length; ++i)
        {
            EffectList[i].ResetPotency();
        }
    }

    public virtual void EffectHasEnded(WeaponEffect _effect)
    {

    }

    /// <summary>
    /// Destroys every AmmoManager component and compacts each array without gaps. For example,
    /// [cooldown, ammo, other] becomes [cooldown, other]. The yan array is skipped when it is null.
    /// </summary>
    public void RemoveAmmoManagers()
    {
        int newValSize = m_yinResourcesMngr.Length;
        for (int i = 0; i < m_yinResourcesMngr.Length; ++i)
        {
			if (m_yinResourcesMngr[i] is AmmoManager)
            {
				Destroy(m_yinResourcesMngr[i]);
                m_yinResourcesMngr[i] = null;
                --newValSize;
            }
        }
        RessourceManager[] tmp = null;
        int tmpCount = 0;
        if (newValSize != m_yinResourcesMngr.Length)
        {
            tmp = new RessourceManager[newValSize];
            // The counter bound stops copying once all survivors have been placed.
            for (int i = 0; i < m_yinResourcesMngr.Length && tmpCount < newValSize; ++i)
            {
                if (m_yinResourcesMngr[i] != null)
                {
                    tmp[tmpCount] = m_yinResourcesMngr[i];
                    ++tmpCount;
                }
            }
            m_yinResourcesMngr = tmp;
        }

        if (m_yanResourcesMngr != null)
        {
            newValSize = m_yanResourcesMngr.Length;
            for (int i = 0; i < m_yanResourcesMngr.Length; ++i)
            {
				if (m_yanResourcesMngr[i] is AmmoManager)
                {
					Destroy(m_yanResourcesMngr[i]);
                    m_yanResourcesMngr[i] = null;
                    --newValSize;
                }
            }
            if (newValSize != m_yanResourcesMngr.Length)
            {
                tmp = new RessourceManager[newValSize];
                tmpCount = 0;
                for (int i = 0; i < m_yanResourcesMngr.Length && tmpCount < newValSize; ++i)
                {
                    if (m_yanResourcesMngr[i] != null)
                    {
                        tmp[tmpCount] = m_yanResourcesMngr[i];
                        ++tmpCount;
                    }
                }
                m_yanResourcesMngr = tmp;
            }
        }
    }

    // server
    [RPC]
    protected void SendWeaponLocked(bool _isLocked)
    {
        // Called over the network to record the lock state on the receiving client.
        m_serverCurrentWeaponIsLocked = _isLocked;
    }

    public TargetManagements TargetManagement
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? YinTargetManagement : YanTargetManagement);
            return YinTargetManagement;
        }
    }

    public WeaponEffect[] EffectList
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? m_yinEffectList : m_yanEffectList);
            return m_yinEffectList;
        }
    }

    public bool IsAreaBurst
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? (m_yinAreaBurst != null) : (m_yanAreaBurst != null));
            return (m_yinAreaBurst != null);
        }
    }

    public AreaBlast CurrentModeAreaBurst
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? m_yinAreaBurst : m_yanAreaBurst);
            return m_yinAreaBurst;
        }
    }

    public RessourceManager[] FSResources
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? m_yinResourcesMngr : m_yanResourcesMngr);
            return m_yinResourcesMngr;
        }
    }

    public CoolDownManager WeaponCooldownManager
    {
        // Unlike the other mode properties, this one indexes by the owner stats' CurrentMode, cast
        // to int, rather than by PartStats.
        get{ return (!UseSameWeaponEffect ? m_weaponCooldown[(int)m_ownerStats.CurrentMode] : m_weaponCooldown[0]); }
    }

    public TargetableObject OwnerTargetObj { get { return m_ownerTargetObj; } }

    public Stats FSStats { get { return m_stats; } set { m_stats = value; } }
    public StatsModifier OwnerStats { get { return m_ownerStats; } set { m_ownerStats = value; } }

    public bool IsLocalPlayer { get { return WeaponMount.IsLocalPlayer; } }
    public bool IsFiring
    {
        get
        {
            // A local player is firing while shoot input is held. For a remote player, pending
            // shot amounts also count.
            bool isFiring = WeaponMount.IsLocalPlayer ? WeaponMount.IsShootInput : (WeaponMount.IsShootInput || WeaponMount.ShotAmount > 0);
            // For a remote ShootOnce weapon, held input with no shots left does not count as
            // firing.
            if (isFiring && !IsLocalPlayer && WeaponMount.IsShootInput && WeaponMount.ShootOnce && WeaponMount.ShotAmount <= 0)
                isFiring = false;
            return isFiring;
        }
    }
    /// <summary>
    /// Without stats this returns 10000; with stats it is the weapon's fire rate scaled by the
    /// owner's modifier.
    /// </summary>
    public float FireRate { get { return m_stats ? (m_stats.FireRate * m_ownerStats.FireRateModifier) : 10000; } }
    /// <summary>
    /// The product is truncated to an int. For example, a maximum range of 150 and a targeting
    /// distance of 1.5 give 225.
    /// </summary>
    public int Range { get { return m_stats ? (int)(m_stats.MaximumRange * m_ownerStats.TargetingDistance) : 0; } }
    /// <summary>
    /// The int product is scaled by 0.01. For example, Scattering -5 and Range 200 give -10.
    /// </summary>
    public float ScatterMaxRange { get { return Scattering * Range * 0.01f; } }
    /// <summary>
    /// Returns the negated, truncated accuracy product, or -8 without stats.
    /// </summary>
    public int Scattering { get { return m_stats ? -(int)(m_stats.Accuracy * m_ownerStats.AccuracyModifier) : -8; } }
    public int ShotsPerRound { get { return m_stats ? (int)m_stats.NumberOfProjectiles : 0; } }
    public int ExtendedRange { get { return m_stats ? (int)(m_stats.ProjectileRange * m_ownerStats.TargetingDistance) : 0; } }
    public SmoothAimer[] WeaponAimers
    {
        get { return m_weaponAimers; }
        set { m_weaponAimers = value; }
    }

    /// <summary>
    /// Returns the aimer used for the latest shot, without a null check.
    /// </summary>
    protected SmoothAimer LastShotAimer { get { return m_weaponAimers[m_shootingAimer]; } }

    public bool IsEmptyAmmo { get { return m_isEmptyAmmo; } set { m_isEmptyAmmo = value; } }

    public bool InitStepDone { get { return m_initStepDone; } }

    public bool LoseLockAfterFire
    {
        get
        {
            if (!UseSameWeaponEffect)
                return (WeaponMount.PartStats.CurrentMode == 0 ? YinLoseLockAfterFire : YanLoseLockAfterFire);
            return YinLoseLockAfterFire;
        }
    }

    public bool CurrentModeTargetRequired
    {
        get
        {
            // The && binds before the conditional, so a missing PartStats selects
            // YanTargetRequired.
            return (WeaponMount.PartStats && WeaponMount.PartStats.CurrentMode == 0 ? YinTargetRequired : YanTargetRequired);
        }
    }
}
