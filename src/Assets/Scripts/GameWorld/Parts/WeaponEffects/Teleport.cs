/*
 * Moves a targeted ship from its position to a computed arrival point, and can fire blasts at the
 * arrival point or at evenly spaced points along the path. Affect runs only for the mount's local
 * player. It picks the arrival point from TeleportTrajectory and sends PerformTeleport over a
 * Photon RPC, so every client runs it with the same positions. PerformTeleport resets the shared
 * timers and the target. On the client where m_shipMount is the local player, it also places the
 * ship and checks the arrival for overlaps. Update then drives two phases: a fixed transport
 * window, then a wait for HasReceivedTeleportPos before control, targeting and trails are
 * restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Teleport : WeaponEffect {

    /// <summary>
    /// BlastType selects where m_blast fires, and only ARRIVAL and TRAJECTORY have handling in this
    /// class.
    /// </summary>
    public enum BLAST_TYPE
    {
        ENTRANCE=0,
        ARRIVAL,
        TRAJECTORY,

        LAST
    }

	/// <summary>
	/// Selects how Affect derives the arrival point; LAST has no branch, so m_arrivalPoint keeps
	/// its previous value.
	/// </summary>
	public enum TELEPORT_TRAJECTORY
	{
		AGGRESSIVE =0,
		DEFENSIVE,
		RANDOMIZER,
		BAIT,
        WITHDRAWAL,

		LAST
	}

	private Blast m_blast;

    public TELEPORT_TRAJECTORY TeleportTrajectory;
	public BLAST_TYPE BlastType;

    public float TeleportRange;

	/// <summary>
	/// Number of trajectory blasts. Awake sizes m_blastPositions from it and UpdateBlastTrail
	/// indexes with it, so it must equal that array's length.
	/// </summary>
	public int BlastAmmount = 0;
	public float BlastDelay = 0.5f;
	public float FirstBlastDelay = 0.2f;
    private Vector3[] m_blastPositions;
    private float m_firstBlastDelayTimer;
    private int m_currentBlastRemaining;
    private float m_currentBlastTimer;

    private Vector3 m_entryPoint;
	private Vector3 m_arrivalPoint;

	/// <summary>
	/// Length in seconds of the first teleport phase; PerformTeleport copies it into
	/// m_currentTransportTime.
	/// </summary>
	private float m_transportTime = 0.6f;
    private float m_currentTransportTime;

    private ShipTargetableObject m_target;
    private Transform m_visuals;
    private Transform m_colliders;
    private Collider m_body;
    private Collider m_wing1;
    private Collider m_wing2;

    private Thrusters.SpeedState m_targetSpeed;

    /// <summary>
    /// Set by MakeSafeArrival when the arrival overlaps or lies across geometry, and read when the
    /// teleport ends to decide between docking and damage with an impulse.
    /// </summary>
    private bool m_collided;
    private bool m_executedBlast;
    private Vector3 m_impulseDir;
    private bool m_inTeleportation;

    private int m_teleportLayermask;

	private DockingCollision m_dock;

    private void Awake()
    {
        m_blastPositions = new Vector3[BlastAmmount];
        // Raycasts in MakeSafeArrival count hits only on layer 21.
        m_teleportLayermask = 1 << 21;

        if (transform.Find("Blast"))
        {
            m_blast = transform.Find("Blast").GetComponent<Blast>();
        }
    }

    private void Update()
    {
        if (m_inTeleportation)
        {
            UpdateTeleportation();
        }

        // Trajectory blasts first wait FirstBlastDelay. After that, UpdateBlastTrail fires one
        // each time its own timer passes BlastDelay, so with the defaults the first blast comes
        // about 0.7 s after PerformTeleport and the rest follow every 0.5 s.
        if (m_blast && BlastType == BLAST_TYPE.TRAJECTORY && m_currentBlastRemaining > 0)
        {
            if (m_firstBlastDelayTimer < FirstBlastDelay)
            {
                m_firstBlastDelayTimer += Time.deltaTime;
            }

            if (m_firstBlastDelayTimer >= FirstBlastDelay)
            {
                UpdateBlastTrail();
            }
        }
    }

	private void UpdateTeleportation()
    {
        // First phase: counts m_currentTransportTime down from m_transportTime.
        if (m_currentTransportTime > 0)
        {
            // Runs once per teleport because of m_executedBlast. On the local player's client it
            // is checked before UnTargetable is set below, so it still fires in that first frame.
            if (!m_target.UnTargetable && !m_executedBlast && m_blast && BlastType == BLAST_TYPE.ARRIVAL)
            {
                m_executedBlast = true;
                m_blast.Activate(m_target.TargetID, m_arrivalPoint);
            }
            // This block sets UnTargetable, so its body runs only on the first frame of the phase.
            // A colliding ship is stopped, otherwise its velocity is scaled once by 0.8, and
            // WITHDRAWAL zeroes it.
            if (m_shipMount.IsLocalPlayer && !m_target.UnTargetable)
            {
                m_target.UnControlable = true;
                m_target.UnTargetable = true;
                if (m_collided)
                {
                    m_target.OwnerShip.ShipThrusters.Stopped=true;
                }
                else
                {
                    m_target.OwnerShip.ShipThrusters.MultiplyVelocity(0.8f);
                }
                m_target.OwnerShip.ShipThrusters.EndManoeuvre();
                if (TeleportTrajectory == TELEPORT_TRAJECTORY.WITHDRAWAL)
                {
                    m_target.rigidbody.velocity = Vector3.zero;
                }
            }
            m_currentTransportTime -= Time.deltaTime;
        }
        else if(m_target && m_target.OwnerShip.HasReceivedTeleportPos)
        {
            m_inTeleportation = false;
            m_target.OwnerShip.HasReceivedTeleportPos = false;
            if (m_target)
            {
                m_target.OwnerShip.IsTeleporting = false;
            }
            if (m_shipMount.IsLocalPlayer)
            {
                // A colliding arrival inside the ally dock's bounds becomes a docking request.
                // Otherwise the ship takes TeleportCollisionDamage and an impulse of m_impulseDir
                // times 150.
                if(m_collided)
                {
                    if(m_dock.collider.bounds.Contains(m_target.transform.position))
                    {
                        m_dock.DockingBay.DockingRequest(m_target.OwnerShip);
                        m_collided = false;
                    }
                    else
                    {
                        TeleportCollisionDamage(m_target);
                        m_collided = false;
                        m_target.rigidbody.AddForce(m_impulseDir * 150, ForceMode.Impulse);
                    }
                }
                m_target.UnControlable = false;
                m_target.UnTargetable = false;
                m_target.Stealth = false;
                m_target.OwnerShip.ShipThrusters.InitPlayerTrails();
                // Restores the speed state saved in PerformTeleport, where BOOST was lowered to
                // FAST.
                m_target.OwnerShip.ShipThrusters.SpeedStateAccess = m_targetSpeed;
                m_target.OwnerShip.ShipThrusters.Stopped = false;
            }
            else
            {
                // Other clients restore trails after the delay in ReactivateTrailCoroutine,
                // undoing SetTrailsTimeZero(true) from PerformTeleport.
                StartCoroutine(ReactivateTrailCoroutine());
            }
        }
    }

    private void UpdateBlastTrail()
    {
        m_currentBlastTimer += Time.deltaTime;
        if (m_currentBlastTimer > BlastDelay)
        {
            // The index counts up from 0: with BlastAmmount 3, remaining values 3, 2, 1 pick
            // positions 0, 1, 2.
            m_blast.Activate(m_target.TargetID, m_blastPositions[BlastAmmount - m_currentBlastRemaining]);
            m_currentBlastRemaining--;
            m_currentBlastTimer = 0;
        }
    }

    IEnumerator ReactivateTrailCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        m_shipMount.OwnerShip.ShipThrusters.SetTrailsTimeZero(false);
    }

    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
	{
        // Only the local player decides the destination; other clients receive it through the RPC.
        if (m_mount.IsLocalPlayer)
        {
            if (m_target)
            {
                m_target.OwnerShip.IsTeleporting = true;
            }
            m_entryPoint = _target.transform.position;
            // Example: a ship at (0,0,0) facing +z with TeleportRange 100 arrives at (0,0,100) for
            // AGGRESSIVE and at (0,0,-100) for DEFENSIVE.
            if (TeleportTrajectory == TELEPORT_TRAJECTORY.AGGRESSIVE)
            {
                m_arrivalPoint = m_entryPoint + (_target.transform.forward * TeleportRange);
            }
            else if(TeleportTrajectory == TELEPORT_TRAJECTORY.DEFENSIVE)
            {
                m_arrivalPoint = m_entryPoint - (_target.transform.forward * TeleportRange);
            }
            else if(TeleportTrajectory == TELEPORT_TRAJECTORY.RANDOMIZER)
            {
                m_arrivalPoint = m_entryPoint + (Random.onUnitSphere *TeleportRange);
                _target.transform.forward = Random.onUnitSphere;
            }
            else if(TeleportTrajectory == TELEPORT_TRAJECTORY.BAIT)
            {
                // BAIT moves the ship TeleportRange along its up axis and turns it to face back
                // down.
                m_arrivalPoint = m_entryPoint + (_target.transform.up * TeleportRange);
                _target.transform.forward = -_target.transform.up;
            }
            else if(TeleportTrajectory == TELEPORT_TRAJECTORY.WITHDRAWAL)
            {
                // WITHDRAWAL ignores TeleportRange and takes the team carrier's teleport position
                // and facing.
                m_arrivalPoint = ConnectedShipList.GetCarrierByTeam(_target.ServerTeam).GetTeleportPosition();
                _target.transform.forward = ConnectedShipList.GetCarrierByTeam(_target.ServerTeam).transform.forward;
            }
            // PhotonTargets.All includes the sender, so this client also runs PerformTeleport.
            m_mount.photonView.RPC("PerformTeleport", PhotonTargets.All,
                _target.TargetID,
                _target.transform.position,
			    m_arrivalPoint);
        }
	}

    void CalculateTrajectory()
    {
    }
	
	public void PerformTeleport(int _targetID, Vector3 _entryPosition, Vector3 _arrivalPosition)
	{
        m_activated = false;
		// Resets per-teleport state so that UpdateTeleportation enters its first phase on the next
		// Update.
		m_currentTransportTime = m_transportTime;
		m_target = (ShipTargetableObject)ConnectedShipList.GetTargetableObjectFromID (_targetID);
        TargetableObject targetObject = m_target;
        m_inTeleportation = true;
        m_executedBlast = false;
        if (m_target)
        {
            m_target.OwnerShip.InitializeTeleportation();
        }
        Debug.Log("Teleport Started");

        m_entryPoint = _entryPosition;
        m_arrivalPoint = _arrivalPosition;

        if (m_blast && BlastType == BLAST_TYPE.TRAJECTORY)
        {
            float ratio = 0;
            for (int i = 0; i < m_blastPositions.Length; i++)
            {
                // Spaces blasts evenly and leaves out both endpoints: with 3 positions, the ratios
                // are 0.25, 0.5 and 0.75 of the way from entry to arrival.
                ratio = (1f / (m_blastPositions.Length+1)) * (i + 1);
                m_blastPositions[i] = Vector3.Lerp(m_entryPoint, m_arrivalPoint, ratio);
            }

            m_currentBlastRemaining = BlastAmmount;
            m_currentBlastTimer = 0;
            m_firstBlastDelayTimer = 0;
        }

		if (m_shipMount.IsLocalPlayer) 
		{
            
            // Child transforms, body and wing colliders and the dock are looked up on the first
            // teleport and reused on later ones.
            if (m_visuals == null)
            {
                m_visuals = targetObject.transform.Find("Visuals");
                m_colliders = targetObject.transform.Find("Colliders");
                m_body = m_colliders.transform.Find("BCollider").GetComponent<Collider>();
                m_wing1 = m_colliders.transform.Find("WCollider1").GetComponent<Collider>();
                m_wing2 = m_colliders.transform.Find("WCollider2").GetComponent<Collider>();
                m_dock = ConnectedShipList.GetAllyCarrier(targetObject.TargetID).transform.Find("DockingCollider").GetComponent<DockingCollision>();
            }
            m_targetSpeed = m_target.OwnerShip.ShipThrusters.SpeedStateAccess;
            // BOOST is cancelled and stored as FAST, so the ship does not resume boosting when
            // control returns.
            if (m_targetSpeed == Thrusters.SpeedState.BOOST)
            {
                m_target.OwnerShip.BoostPress = false;
                m_targetSpeed = Thrusters.SpeedState.FAST;
            }

            // The ship is moved before MakeSafeArrival runs, and that method may move it again if
            // the arrival collides.
            targetObject.transform.position = m_arrivalPoint;

            MakeSafeArrival(targetObject);

            targetObject.GetComponent<MovableObject>().Teleport();
        }
        else
        {
            m_shipMount.OwnerShip.ShipThrusters.SetTrailsTimeZero(true);
        }
	}

    private void MakeSafeArrival(TargetableObject _target)
    {
        // impulseDir points from the arrival back toward the entry and becomes the push direction
        // when a collision is found.
        Vector3 impulseRay = m_arrivalPoint - m_entryPoint;
        float distanceRays = impulseRay.magnitude;
        Vector3 impulseDir = -impulseRay.normalized;

        Ray collisionRay = new Ray(m_entryPoint, impulseRay);

        // A collider within 2 units counts only if its bounds intersect the body or wing bounds.
        // The dock triggers docking, the carrier's leaving-dock collider is skipped, and anything
        // else marks a collision.
        Collider[] cols = Physics.OverlapSphere(_target.transform.position, 2, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks);
        
        foreach(Collider c in cols)
        {
            if (c.bounds.Intersects(m_body.bounds) || c.bounds.Intersects(m_wing1.bounds) || c.bounds.Intersects(m_wing2.bounds))
            {
                if(c==m_dock.collider)
                {
                    m_dock.DockingBay.DockingRequest(m_target.OwnerShip);
                }
                else if(c!=ConnectedShipList.GetAllyCarrier(_target.TargetID).transform.Find("LeavingDockCollider").collider)
                {
                    m_collided = true;
                    m_impulseDir = impulseDir;
                }
            }
        }

        if (!m_collided)
        {
            // Casts along the path in both directions on layer 21 and sums the hits. An odd total
            // is treated as a collision; for example, one hit one way and none the other gives 1.
            int totalCounter = 0;

            collisionRay = new Ray(m_arrivalPoint, impulseDir);
            RaycastHit[] hits = collisionRay.RaycastLayer(distanceRays, m_teleportLayermask);
            totalCounter += hits.Length;

            collisionRay = new Ray(m_entryPoint, impulseRay);
            hits = collisionRay.RaycastLayer(distanceRays, m_teleportLayermask);
            totalCounter += hits.Length;

            if (totalCounter % 2 != 0)
            {
                m_collided = true;
            }
        }
        
        // In both cases collisionRay runs from entry toward arrival. If it hits something, the
        // ship is placed 2 units off that first surface and later pushed along its normal.
        if (m_collided)
        {
            Vector3 collisionPosition = transform.position;
            m_impulseDir = impulseDir;
            RaycastHit hitCheck;
            if (Physics.Raycast(collisionRay, out hitCheck, distanceRays))
            {
                collisionPosition = hitCheck.point + (hitCheck.normal * 2);
                m_impulseDir = hitCheck.normal;
            }

            _target.transform.position = collisionPosition;
        }
    }

    int CollisionCount(Vector3 _start, Vector3 _end, out Vector3 _safe, bool _saveSafe, TargetableObject _target) 
    {
        int collisionCounter = 0;
        Vector3 checkPos = _start;
        _safe = _start;
        while (checkPos != _end)
        {
            RaycastHit hit;
            if (Physics.Linecast(checkPos,_end,out hit,ConnectedShipList.IgnoreProjectileLayerMask))
            {
                checkPos = hit.point + (_end - hit.point).normalized* 0.01f;

                if (UnityEngineExtensions.RetreiveTargetObjFromCollider(hit.collider) != _target)
                {
                    collisionCounter++;
                    if (_saveSafe && collisionCounter==1)
                    {
                        _safe = hit.point;
                    }
                }
            }
            else
            {
                checkPos = _end;
            }
        }
        return collisionCounter;
    }

    public override void SetMount(Mount _mount)
    {
        // Registers this effect with the mount's MultiPhaseTeleport, so MountedFS must be of that
        // type or the cast throws InvalidCastException.
        base.SetMount(_mount);
        ((MultiPhaseTeleport)_mount.MountedFS).SetTeleportScripRef(this);

        if (m_blast)
        {
            m_blast.SetParentWeapon(_mount.MountedFS,false);
        }
    }

    protected void TeleportCollisionDamage(TargetableObject _target)
    {
        // The damage is a fixed 600, whatever the impact.
        _target.ReceiveCollisionDamage(600);
    }
}
