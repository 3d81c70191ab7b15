/*
 * Locks area-of-effect targets and keeps the locks ordered by ClosestSort. A lock is aged while
 * valid and dropped when ammo runs out or the target stops qualifying. Eligible targets fill or
 * replace the last slot.
 */
using UnityEngine;

public class AOEWLS : WeaponLockingSystem 
{
	private float m_effectiveRange;
	
	private void Awake()
	{
		// Assigned before base.Awake is called, so the value is already set during base
		// initialization.
		m_lockType = LockTypes.AREA_OF_EFFECT;
		
		base.Awake();
	}
	
	private void Update()
	{
		base.Update();
	}
	
	protected override void UpdateTargets()
	{
		for(int i = 0; i < m_lockedTargets.Count; ++i)
		{	
			if(m_lockedTargets[i] != null)
			{
				// Update Status and possibly Locking
				if(!WeaponMount.MountedFS.IsEmptyAmmo && 
					m_lockedTargets[i].Target != null &&
					ValidTarget(m_lockedTargets[i]))
				{
					if(!m_lockedTargets[i].IsReady)
					{
						// A lock turns ready one frame after its timer reaches DelayBetweenLocks.
						// With a delay of 0.5 and 0.2-second frames, the timer goes 0.2, 0.4, 0.6,
						// and the lock is ready on the next frame.
						if(m_lockedTargets[i].ReadyTimer < DelayBetweenLocks)
						{
							m_lockedTargets[i].ReadyTimer += Time.deltaTime;
						}
						else
						{
							m_lockedTargets[i].IsReady = true;
						}
					}
				}
				else if (m_serverLockedTargets[i].Target != null)
				{
					m_lockedTargets[i].ResetTarget(null);

                    if (m_lockedTargets.Count > 1)
						m_lockedTargets.Sort(ClosestSort);
				}
			}
		}
		
		base.UpdateTargets();
	}
	
	protected override void AddTargets()
	{
		TargetableObject newTarget = null;
		int lockableIndex = -1;
		// While the weapon is firing, only an empty last slot is filled, so a full list keeps its
		// targets.
		if(m_lockedTargets[m_lockedTargets.Count - 1].Target == null ||
            !WeaponMount.IsFiring)
		{
			for(int i = 0; i < m_eligibleTargets.Length; ++i)
			{
				newTarget = m_eligibleTargets[i];
				
				// Targets already in a slot are skipped, and ValidTarget fills lockableIndex with
				// the point to lock.
				if(	newTarget
					&& m_lockedTargets.FindIndex(
							delegate(TargetWeaponLockElement _t) 
								{return _t.Target == newTarget;}) == -1
					&& ValidTarget(newTarget, ref lockableIndex))
				{
					bool addedToList = false;
					// Add new target if list is not full
					if(m_lockedTargets[m_lockedTargets.Count - 1].Target == null)
					{	
						m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, lockableIndex);
						addedToList = true;
					}
					// Replace the last target if new target is closer
					else if(!WeaponMount.IsFiring && 
							IsCloser(newTarget.LockablePoints[lockableIndex], 
									m_lockedTargets[m_lockedTargets.Count - 1].LockedPosition))
					{
						m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, lockableIndex);
						addedToList = true;
					}
					
					if(addedToList && m_lockedTargets.Count > 1)
						m_lockedTargets.Sort(ClosestSort);
				}
			}
		}
	}
}
