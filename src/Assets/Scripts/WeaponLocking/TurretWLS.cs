/*
 * Turret lock system that runs only on the master client, calling base.Update on alternate frames.
 * UpdateTargets advances each valid lock's ready timer and clears locks that became invalid or
 * whose mount ran out of ammo. AddTargets fills or replaces the last lock slot with an eligible,
 * not yet locked target. After any change to a slot, the list is re-sorted with ClosestSort.
 */
using UnityEngine;

public class TurretWLS : WeaponLockingSystem
{
    TargetableObject[] m_lastLocked;

    float[] m_lockTime;

    bool m_updateWLSThisFrame;

    protected override void InitTargetTools()
    {
        m_lockType = LockTypes.TURRET;
        base.InitTargetTools();
    }
    new protected void Update()
    {
        if (PhotonNetwork.isMasterClient)
        {        
            // The flag flips every master-client frame, so the base update runs every second
            // frame.
            if (m_updateWLSThisFrame)
                base.Update();
            m_updateWLSThisFrame = !m_updateWLSThisFrame;
        }        
    }

    protected override void UpdateTargets()
    {
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
            if (m_lockedTargets[i] != null)
            {
                if (!WeaponMount.MountedFS.IsEmptyAmmo &&
                    m_lockedTargets[i].Target != null &&
                    ValidTarget(m_lockedTargets[i]))
                {
                    if (!m_lockedTargets[i].IsReady)
                    {
                        // Readiness is set on the call after the timer reaches the delay. For
                        // example, with a delay of 0.1 and 0.04 per call, the timer goes 0.04,
                        // 0.08, 0.12, and the lock turns ready on the fourth call.
                        if (m_lockedTargets[i].ReadyTimer < DelayBetweenLocks)
                            m_lockedTargets[i].ReadyTimer += Time.deltaTime;
                        else
                            m_lockedTargets[i].IsReady = true;
                    }
                }
                else if (m_serverLockedTargets[i].Target != null)
                {
                    m_lockedTargets[i].ResetTarget(null);
                    if (m_lockedTargets.Count > 1)
                    {
                        m_lockedTargets.Sort(ClosestSort);
                    }
                }
            }
        }
    }

    protected override void AddTargets()
    {
        TargetableObject newTarget = null;
        int indexAtLockablePoint = -1;
        // Find the lockable target with the closer distance
        if (m_lockedTargets[m_lockedTargets.Count - 1].Target == null
            || !WeaponMount.IsFiring)
        {
            for (int i = 0; i < m_eligibleTargets.Length; ++i)
            {
                newTarget = m_eligibleTargets[i];
                // Skips nulls and targets already in any slot, so the same target is not locked
                // twice.
                if (newTarget && m_lockedTargets.FindIndex((_t) => { return _t.Target == newTarget; }) == -1)
                {
                    // ValidTarget also outputs the lockable point index used below.
                    if (ValidTarget(newTarget, ref indexAtLockablePoint))
                    {
                        bool resetList = false;
                        if (m_lockedTargets[m_lockedTargets.Count - 1].Target == null)
                        {
                            m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, indexAtLockablePoint);
                            resetList = true;
                        }
                        else if (!WeaponMount.IsFiring && IsCloser(newTarget.transform.TransformPoint(newTarget.LockablePoints[indexAtLockablePoint]),
                            m_lockedTargets[m_lockedTargets.Count - 1].LockedPosition))
                        {
                            m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, indexAtLockablePoint);
                            resetList = true;
                        }
                        if (resetList && m_lockedTargets.Count > 1)
                        {
                            m_lockedTargets.Sort(ClosestSort);
                        }
                    }
                }
            }
        }
    }
}
