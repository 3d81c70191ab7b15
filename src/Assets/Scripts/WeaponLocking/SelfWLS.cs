/*
 * Keeps a weapon locked onto its own owner: once the owner's targetable object is resolved from
 * the owner ID, Update refills slot 0 of both the local and server lock lists with it whenever
 * that slot is empty, marking it ready at once.
 */
using UnityEngine;

public class SelfWLS : WeaponLockingSystem
{
    TargetableObject m_self;

    protected new void Awake()
    {
        base.Awake();
        m_lockType = LockTypes.SELF;
    }

    protected override void InitTargetTools()
    {
        base.InitTargetTools();

        m_self = ConnectedShipList.GetTargetableObjectFromID(m_ownerTargetID);
    }

    protected void AquireTarget()
    {
        m_lockedTargets[0].ResetTarget(m_self);
        m_lockedTargets[0].IsReady = true;

        m_serverLockedTargets[0].ResetTarget(m_self);
        m_serverLockedTargets[0].IsReady = true;
        m_readyTargetsString = ConvertTWLE2String(m_serverLockedTargets);
    }

    new protected void Update()
    {
        if (m_ownerTargetID != -1 && m_lockedTargets != null)
        {
            UpdateWLSState();

            // Until InitTargetTools has run, m_self is still null, so this refill leaves the slot
            // empty and it is retried on a later frame.
            if (m_lockedTargets.Count > 0 && m_lockedTargets[0].Target == null)
            {
                AquireTarget();
            }

            if (!m_targetToolsInitiated)
                InitTargetTools();
        }
    }
}
