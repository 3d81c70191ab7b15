/*
 * Runs the HUD weapon-lock behaviour, and only for the local player's own ship. SyncStats finds
 * the owning Ship through the ShipMount, and Update does nothing until it has one. Each frame,
 * UpdateTargets advances the ready timers of valid slots and clears invalid ones. AddTargets then
 * fills or replaces only the last slot, preferring focused or more central candidates. Slots are
 * re-sorted with the ship's WCU CenterSort after every change. ValidTarget picks the lockable
 * point that is in range, inside the aiming zone, visible and closest to screen centre.
 */
using UnityEngine;

public class HUDWLS : WeaponLockingSystem
{
    /// <summary>
    /// Ship component on the mount owner; Update's gate keeps all HUD logic off while this is null.
    /// </summary>
    private Ship m_ownerShip;

    /// <summary>
    /// Also set when there is no ShipMount at all; m_ownerShip then stays null, so Update still
    /// skips the lock logic.
    /// </summary>
    private bool m_ownerShipHasBeenInitialized = false;

    protected override void InitTargetTools()
    {
        // The lock type is set before the base call, which only registers with ConnectedShipList
        // once OwnerStats exists.
        m_lockType = LockTypes.HUD;
        base.InitTargetTools();
    }

    public override void SyncStats()
    {
        // The base call rebuilds both slot lists before the owner lookup below.
        base.SyncStats();

        // The lookup is retried on every SyncStats call until the owner's Ship resolves.
        if (!m_ownerShipHasBeenInitialized)
        {
            if (GetComponent<ShipMount>())
            {
                if (GetComponent<ShipMount>().Owner)
                    m_ownerShip = GetComponent<ShipMount>().Owner.GetComponent<Ship>();
                if (m_ownerShip)
                    m_ownerShipHasBeenInitialized = true;
            }
            else
                m_ownerShipHasBeenInitialized = true;
        }
    }
    new void Update()
    {
        // Hides the base Update and gates it to the local player's own ship.
        if (m_ownerShipHasBeenInitialized && m_ownerShip && m_ownerShip.IsLocalPlayer)
        {
            base.Update();
            // Fallback aim point when nothing is ready: 500 units along the ship's forward, e.g.
            // ship at origin facing +Z gives (0,0,500).
            if (WeaponMount.IsActivated && !AtLeast1TargetReady())
            {
                TargetStraightPosition = m_ownerShip.transform.position + m_ownerShip.transform.forward * 500.0f;
            }
        }
    }

    protected override void UpdateTargets()
    {
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
            if (m_lockedTargets[i] != null)
            {
                // ValidTarget(element) writes the best lockable point back into the slot through
                // its ref field.
                if (!WeaponMount.MountedFS.IsEmptyAmmo &&
                    m_lockedTargets[i].Target != null &&
                    ValidTarget(m_lockedTargets[i]))
                {
                    if (!m_lockedTargets[i].IsReady)
                    {
                        // The timer accumulates until it reaches the delay, and the next frame
                        // marks the slot ready. E.g. delay 1.0 at 0.25 s frames: four frames bring
                        // it to 1.0, and the fifth sets IsReady.
                        if (m_lockedTargets[i].ReadyTimer < DelayBetweenLocks)
                            m_lockedTargets[i].ReadyTimer += Time.deltaTime;
                        else
                            m_lockedTargets[i].IsReady = true;
                    }
                }
                else if (m_lockedTargets[i].Target != null)
                {
                    // Clearing happens when ammo is empty or the target is no longer valid. The
                    // list is then re-sorted so slot order stays consistent with CenterSort.
                    m_lockedTargets[i].ResetTarget(null);
                    if (m_lockedTargets.Count > 1)
                    {
                        m_lockedTargets.Sort(m_ownerShip.ShipWCU.CenterSort);
                    }
                }
            }
        }

        // The base call recomputes the ready and in-lock flags from the server copy, which Update
        // only syncs after AddTargets.
        base.UpdateTargets();
    }

    protected override void AddTargets()
    {
        TargetableObject newTarget = null;
        int indexAtLockablePoint = -1;
        // A search runs only when the last slot is empty or the weapon is not firing. Only that
        // last slot is ever replaced, so the sort order decides which lock is expendable.
        if ((m_lockedTargets.Count > 0 && m_lockedTargets[m_lockedTargets.Count - 1].Target == null)
            || !WeaponMount.IsFiring)
        {
            for (int i = 0; i < m_eligibleTargets.Length; ++i)
            {
                newTarget = m_eligibleTargets[i];
                // Targets already held in any slot are skipped.
                if (newTarget && m_lockedTargets.FindIndex((_t) => { return _t.Target == newTarget; }) == -1)
                {
                    // On success, indexAtLockablePoint holds the most central valid point of the
                    // candidate.
                    if (ValidTarget(newTarget, ref indexAtLockablePoint))
                    {
                        bool resetList = false;
                        if (m_lockedTargets[m_lockedTargets.Count - 1].Target == null)
                        {
                            m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, indexAtLockablePoint);
                            resetList = true;
                        }
                        else if (!WeaponMount.IsFiring) // always true :(
                        {
                            // A focused candidate beats an unfocused holder. An unfocused holder
                            // also loses to a candidate closer to screen centre. A focused holder
                            // is never replaced here.
                            if (!m_lockedTargets[m_lockedTargets.Count - 1].Target.IsFocused && newTarget.IsFocused)
                            {
                                m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, indexAtLockablePoint);
                                resetList = true;
                            }
                            else if (!m_lockedTargets[m_lockedTargets.Count - 1].Target.IsFocused &&
                                m_ownerShip.ShipWCU.CloserToCenter(newTarget.AllCoordsOnScreen[indexAtLockablePoint],
                                m_lockedTargets[m_lockedTargets.Count - 1].CoordsOnScreen))
                            {
                                m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, indexAtLockablePoint);
                                resetList = true;
                            }
                        }
                        if (resetList && m_lockedTargets.Count > 1)
                        {
                            m_lockedTargets.Sort(m_ownerShip.ShipWCU.CenterSort);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Extends the base check with the aiming zone and picks the most central point instead of the
    /// first valid one.
    /// </summary>
    protected override bool ValidTarget(TargetableObject _to, ref int _index)
    {
        bool result = false;

        if (_to && !_to.UnTargetable)
        {
            bool quickCheck = !_to.IsTargetDestroyed;
            if (quickCheck)
            {
                float sqrtDistance = 0.0f;
                // This is a coarse prefilter. It passes if the centre is in range, or if the
                // squared centre distance minus the target's max squared point spread is under the
                // squared max range. E.g. max range 100 (10000), centre 10400, spread 900: 9500
                // passes.
                bool quickDistanceCheck = InRange(_to.transform.position, out sqrtDistance) || (sqrtDistance - _to.MaxSquareDistanceBetweenLockingPoints < RealMaxLockingRange * RealMaxLockingRange);
                if (quickDistanceCheck)
                {
                    int targetToLockIndex = -1;
                    for (int i = 0; i < _to.LockablePoints.Length; ++i)
                    {
                        Vector3 globalLockablePos = _to.transform.TransformPoint(_to.LockablePoints[i]);
                        bool pointInRange = InRange(globalLockablePos);
                        bool pointInAimingZone = m_ownerShip.ShipWCU.InAimingZone(_to, i);
                        // check if the target's position is inside the view cone of the weapon
                        bool pointInView = false;
                        // Line of sight is only tested for points that already pass range and
                        // aiming zone; Passthrough skips the linecast, and stealth always fails.
                        if (pointInRange && pointInAimingZone)
                            pointInView = (Passthrough || ClearView(transform.position, globalLockablePos, _to, i))
                                && !_to.Stealth;

                        if (pointInRange && pointInView && pointInAimingZone)
                        {
                            // Among the passing points, the one CloserToCenter prefers in screen
                            // coordinates is kept.
                            if (targetToLockIndex == -1 || m_ownerShip.ShipWCU.CloserToCenter(_to.AllCoordsOnScreen[i],
                                _to.AllCoordsOnScreen[targetToLockIndex]))
                            {
                                targetToLockIndex = i;
                            }
                        }
                    }
                    // _index is written only when some point passed.
                    if (targetToLockIndex != -1)
                    {
                        _index = targetToLockIndex;
                        result = true;
                    }
                }
            }
        }

        return result;
    }
}
