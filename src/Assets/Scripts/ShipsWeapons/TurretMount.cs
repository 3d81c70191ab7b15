/*
 * Drives a mount as a self-triggering turret. InitPart wires in the owner and stats, loads turret
 * stats by shop ID and mark, and sets the turret body's health from them. Each Update, while the
 * turret object exists, is not destroyed and the mount is activated, it checks the enabled
 * triggers: a ready weapon lock, nearness to the intended target, an elapsed timer, or the remote
 * controller's shoot input. If any trigger fires, UpdateAiming sets m_shootInput and may turn
 * toward the locked target; otherwise shoot input is cleared. Target and Controller are set from
 * outside, and Reinitiate clears the trigger state.
 */
using UnityEngine;

public class TurretMount : Mount
{
    // Trigger check
    public bool DestroyOnDetonation = false;
    public bool onTargetAquired = false;
    public bool onTargetProximity = false;
    public bool onTimer = false;
    public bool onRemote = false;
    public bool RotateToAim = false;

    // Target Aquired
    private TargetableObject m_lockedTarget;
    private bool m_targetAquired = false;

    // Aiming
    public float RotationSpeed = 6.0f;
    public float AccuracyOffset = 0.1f;

    // Proximity
    public float TriggerDistance = 0.0f;
    private float m_sqrTriggerDistance = 0.0f;
    private TargetableObject m_intendedTarget;
    private float m_currentSqrDistanceToTarget = 0.0f;

    // Timer
    public float Timer = 0.0f;
    private float m_currentTime = 0.0f;

    // Remote
    private ShipMount m_controller;

    // Object setting
    public bool MergeOwnerStats = true;
    public TargetableObject TurretTargetObj;

    // Accuracy
    private float m_targetAccuracyTime = 1.0f;
    private float m_targetAccuracyTimer = 0.0f;
    private Vector3 m_accuarcyOffset = new Vector3(0, 0, 0);
    private Vector3 m_lastTargetPosition = new Vector3(0, 0, 0);

    private void Awake()
    {
        base.Awake();
    }

    public void InitPart(Transform _owner, StatsModifier _ownerStats)
    {
        // Covers InitPart being called before Unity has run Awake, because the stats are read just
        // below.
        if (PartStats == null)
            Awake();

        m_owner = _owner;
        m_ownerStats = _ownerStats;

        RetrievePartMarkSpecificInfo();

        MountedFS.FSStats = PartStats;
        MountedFS.OwnerStats = _ownerStats;

        // Transform
        if (Owner)
        {
            transform.localPosition = Vector3.zero;
            m_partInitialized = true;
        }

        // Squared so it can be compared with sqrMagnitude without a square root. With
        // TriggerDistance 5, the threshold is 25 and the starting distance is 36, so proximity
        // cannot fire before a real distance is measured.
        m_sqrTriggerDistance = TriggerDistance * TriggerDistance;
        m_currentSqrDistanceToTarget = (TriggerDistance + 1.0f) * (TriggerDistance + 1.0f);

        float[] YinStat = new float[38];
        // The 38-slot array is filled through ref by GetTurretStats.
        bool success = StatsManager.GetTurretStats(ShopID, CurrentMark, ref YinStat);

        PartStats.YinStats = YinStat;

        if (MergeOwnerStats)
        {
            IncreaseOwnerStats();

            MountedFS.OwnerStats.DoneMerging(false);
        }

        // Turret health and the base LateInit are applied only when the stats lookup reports
        // success.
        if (success)
        {
            TurretTargetObj.GetComponent<PerimeterTurret>().Max_Health = PartStats.Shield;
            base.LateInit();
        }
    }

    private void Update()
    {
        base.Update();

        if(TurretTargetObj && !TurretTargetObj.IsTargetDestroyed && IsActivated)
        {
            if(onTargetAquired)
            {
                // Reset every frame so the trigger reflects only the current locks. m_lockedTarget
                // keeps its last value when no lock is found.
                m_targetAquired = false;
                TargetWeaponLockElement[] lockedTargets = WLS.LockedTargets;

                for(int i = 0; i < lockedTargets.Length; ++i)
                {
                    if( lockedTargets[i] != null &&
                        lockedTargets[i].IsReady &&
                        lockedTargets[i].Target != null)
                    {
                        m_targetAquired = true;
                        m_lockedTarget = lockedTargets[i].Target;

                        // Setting i to Length ends the loop, so the first ready lock with a target
                        // is used.
                        i = lockedTargets.Length;
                    }
                }
            }

            if(onTargetProximity)
            {
                if(m_intendedTarget != null)
                    m_currentSqrDistanceToTarget = (transform.position - m_intendedTarget.transform.position).sqrMagnitude;
            }

            if(onTimer)
            {
                m_currentTime += Time.deltaTime;
            }

            // Any single enabled trigger is enough. onRemote needs Controller assigned beforehand,
            // since m_controller is read without a check.
            if( (onTargetAquired && m_targetAquired) ||
                (onTargetProximity && m_currentSqrDistanceToTarget <= m_sqrTriggerDistance) || 
                (onTimer && m_currentTime >= Timer) ||
                (onRemote && m_controller.IsShootInput))
            {
                UpdateAiming();
            }
            else
            {
                m_shootInput = false;
            }
        }
        else
        {
            m_shootInput = false;
        }
    }

    private void UpdateAiming()
    {
        // Without RotateToAim or a locked target, the turret fires in its current facing without
        // turning.
        if (RotateToAim && m_lockedTarget != null)
        {
            // Spread is re-rolled once per m_targetAccuracyTime, which is 1 second.
            m_targetAccuracyTimer += Time.deltaTime;

            if (m_targetAccuracyTimer >= m_targetAccuracyTime)
            {
                m_targetAccuracyTimer -= m_targetAccuracyTime;

                m_accuarcyOffset = Random.insideUnitSphere;
                // The spread radius grows with the target's squared movement since the last aiming
                // frame. A move of 2 units gives 0.1 + 4 * 0.1 = 0.5.
                m_accuarcyOffset *= AccuracyOffset + ((m_lockedTarget.transform.position - m_lastTargetPosition).sqrMagnitude * 0.1f); // Increased spread if target is moving
            }

            Vector3 wantedPosition = (m_lockedTarget.transform.position - transform.position).normalized;

            wantedPosition += m_accuarcyOffset;

            // Turns by at most RotationSpeed * deltaTime radians per frame, so aiming is gradual.
            transform.forward = Vector3.RotateTowards(transform.forward, wantedPosition, Time.deltaTime * RotationSpeed, 3.0f);

            m_shootInput = true;

            // Stored every aiming frame, so the spread formula uses per-frame movement.
            m_lastTargetPosition = m_lockedTarget.transform.position;
        }
        else
            m_shootInput = true;
    }

    public void Reinitiate()
    {
        m_targetAquired = false;
        m_sqrTriggerDistance = 0.0f;
        m_intendedTarget = null;
        m_currentSqrDistanceToTarget = TriggerDistance + 1.0f;
        m_currentTime = 0.0f;
    }

    public TargetableObject Target
    {
        get { return m_intendedTarget; }
        set { m_intendedTarget = value; }
    }

    public ShipMount Controller
    {
        set { m_controller = value; }
    }
}
