/*
 * Runs a weapon mount: it tracks the local player's shoot input and ammo, and sends the firing
 * state to every client over Photon. On each copy it keeps a shot counter, so remote copies can
 * finish shots still owed after the shooter stops. InitPart and then LateInit must run before
 * Update does any work, because Update waits for m_partInitialized and activation. Each frame,
 * UpdateProperties sends SendShootingInput when HasSentInput is false, and UpdateShotAmount moves
 * the counter once per shot. ShootOnce switches every step to a single-shot scheme.
 */
using UnityEngine;

public class Mount : Part 
{
	public bool ShootOnce;
	public WeaponLockingSystem WLS;
    public FiringSystem MountedFS;
	public bool HasSentInput = true;

	protected bool m_isActivated;
    protected bool m_WLSAndLockInitialized;
    protected int m_maxAmmo;
    protected int m_ammo;
    
	protected bool m_shootInput;
    protected bool m_lastShootInput;

    protected bool m_isFiring;
	protected bool m_serverIsFiring;

    protected bool m_currentServerShootingInput;
	protected int m_shotAmount;

    private DamageType m_dtypes;
    private Stats.PartMode m_lastPartMode;

    /// <summary>
    /// Remote copies report the last input received by RPC, and the local player reports its own
    /// live input.
    /// </summary>
    public virtual bool IsShootInput
    {
        get 
        {
            if (!IsLocalPlayer)
            {
                return m_currentServerShootingInput;
            }
            else
            {
                return m_shootInput;
            }
        }

    }

	public int ShotAmount
	{
		get {return m_shotAmount;}
	}

    public bool ShootInput
    {
        set { m_shootInput = value; }
    }

    public bool IsFiring
    {
        get { return m_serverIsFiring; }
        // A change of value clears HasSentInput, which makes the next UpdateProperties send an
        // RPC. Setting the same value again marks the input as sent.
        set {
            if (!ShootOnce)
            {
                HasSentInput = m_isFiring == value;
            }
            m_isFiring = value; 
        }
    }

	public bool IsActivated
	{
		get {return m_isActivated;}
	}

    public DamageType DamageTypes
    {
        get { return m_dtypes; }
    }

    public int AmmoCount
    {
        get { return m_ammo; }
        set { m_ammo = value; }
    }

    public int MaxAmmo
    {
        // The base ammo is scaled by the owner's modifier and truncated, so 40 base with a 1.5
        // modifier gives 60.
        get { return (int)(m_maxAmmo * m_ownerStats.AmmoModifier); }
    }

    public Stats.PartMode LastMode
    {
        get { return m_lastPartMode; }
    }

    public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
    {
        m_dtypes = GetComponent<DamageType>();
        base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
        MountedFS.FSStats = PartStats;
        MountedFS.OwnerStats = _ownerStats;
        // The base ammo is taken from the part stats, and the mount starts full.
        AmmoCount = m_maxAmmo = (int)PartStats.Ammo;
    }

    protected override void LateInit()
    {
        base.LateInit();
        WLS.SyncStats();

        MountedFS.SyncStats(OwnerStats);
        m_partInitialized = true;
    }

    protected void Update()
    {
        base.Update();
        if (m_partInitialized && m_isActivated)
        {
            UpdateProperties();
        }
    }

    protected void UpdateProperties()
    {
        if (IsLocalPlayer)
        {
            if (m_currentServerShootingInput != m_shootInput)
            {
                m_currentServerShootingInput = m_shootInput;
            }

            bool forceSecondSend = false;

            // A send happens once per change of firing state, or once per single shot.
            if (!HasSentInput)
            {
                HasSentInput = true;
                // Stopping fire also drops the held input, so a stale press does not restart
                // firing.
                if (!m_isFiring)
                {
                    m_shootInput = false;
                }
                
                // Single-shot mounts always send false with an amount of 1. Receivers add that
                // amount to their counter instead of treating it as a held trigger.
                photonView.RPC("SendShootingInput", PhotonTargets.All,
                    (ShootOnce) ? false : m_isFiring, 
                    m_shotAmount,
                    WLS.TargetStraightPosition,
                    WLS.ReadyTargetsString);

                if (ShootOnce)
                {
                    m_shotAmount = 0;
                    forceSecondSend = true;
                }
                m_serverIsFiring = m_isFiring;
            }
            // The target lock is cleared after a single shot, or while firing if the firing system
            // loses lock after fire and a locking system exists.
            if (forceSecondSend || (m_serverIsFiring && MountedFS.LoseLockAfterFire && WLS))
            {
                WLS.ResetTargetToReset();
            }

            m_lastShootInput = m_shootInput;
        }

        // A mode change pushes the mode's damage types and updates the locking system, once per
        // change.
        if (m_lastPartMode != PartStats.CurrentMode)
        {
            if (m_dtypes)
            {
                m_dtypes.SetDTypes(PartStats.CurrentDTypes);
            }
            m_lastPartMode = PartStats.CurrentMode;
            WLS.UpdateMode();
        }
    }

    [RPC]
    protected void SendShootingInput(bool _isShooting, int _amount,Vector3 _straightPos, string _readyTargets)
    {
		
        m_currentServerShootingInput = _isShooting;
        // On stop, this copy keeps only the shots it still owes. If the sender fired 5 and this
        // copy counted 3, then 2 remain, and a negative result is clamped to 0.
        if (!_isShooting && !ShootOnce)
        {
            m_shotAmount = _amount - m_shotAmount;
            if (m_shotAmount < 0)
                m_shotAmount = 0;
        }
        else if(ShootOnce)
        {
            m_shotAmount += _amount;
        }
        WLS.TargetStraightPosition = _straightPos;

		// Ready targets are applied while shooting, once no shots are owed, or on every
		// single-shot message.
		if(_isShooting || m_shotAmount == 0 || ShootOnce){
			SendReadyTargets(_readyTargets);
		}
    }

	[RPC]
	protected void SendReadyTargets(string _readyTargets){
		WLS.ParseTargetReady(_readyTargets);
	}

    public virtual void UpdateShotAmount()
    {
        // Remote copies count up while the received input is on and count down while it is off,
        // paying back the owed shots. The local copy only counts shots while firing.
        if (!ShootOnce)
        {
            if (!IsLocalPlayer)
            {
                m_shotAmount += (m_currentServerShootingInput) ? 1 : -1;
            }
            else
            {
                m_shotAmount += (m_isFiring) ? 1 : 0;
            }
        }
        else if(!IsLocalPlayer)
        {
            m_shotAmount--;
        }
        else
        {
            // The local single shot sets the counter to 1 and queues a send for the next
            // UpdateProperties.
            m_shotAmount = 1;
            HasSentInput = false;
        }

		if (!IsLocalPlayer && m_shotAmount == 0)
		{
            WLS.ResetTargetToReset();
		}
    }

    public void ActivateWeapon(bool _activate)
    {
        if (m_isActivated != _activate)
        {
            if (!_activate)
            {
                WLS.ClearTargetList();
                m_shootInput = false;
                m_lastShootInput = false;
                m_shotAmount = 0;
                m_serverIsFiring = m_isFiring = false;
                // This is a direct call and not an RPC, so only this copy's received state and
                // counter are reset.
                SendShootingInput(false, 0, WLS.TargetStraightPosition, WLS.ReadyTargetsString);
                MountedFS.ResetCooldownActivation();
                MountedFS.StopShooting();
            }
            foreach (GraphicFX g in GetComponentsInChildren<GraphicFX>())
            {
                g.SetParticleSystemsActive(_activate);
            }
            m_isActivated = _activate;
        }
    }

    public void ForceSendInput()
    {
        // This sends the raw shoot input instead of the firing state, along with the current
        // counter and targets.
        photonView.RPC("SendShootingInput", PhotonTargets.All, m_shootInput, m_shotAmount, WLS.TargetStraightPosition, WLS.ReadyTargetsString);
    }

    public void SupplyAmmo(float _recoveryPercentage)
    {
        MountedFS.IsEmptyAmmo = false;
        // The refill rounds up and is capped at MaxAmmo, so 25% of 60 adds 15. It also clears the
        // firing system's empty-ammo flag.
        AmmoCount += Mathf.CeilToInt(MaxAmmo * _recoveryPercentage);
        if (AmmoCount >= MaxAmmo)
        {
            AmmoCount = MaxAmmo;
        }
    }
}
