/*
 * Locks targets in front of the weapon. A target qualifies when one of its points is in range,
 * inside an angular zone around transform.forward, and in view. SyncStats sizes that zone from the
 * owner's TargetingWidth. UpdateTargets ages or drops locks, and AddTargets fills or replaces the
 * last slot, which CenterSort leaves as the empty or highest-scoring one.
 */
using UnityEngine;

public class FrontWLS : WeaponLockingSystem 
{
    /// <summary>
    /// Zone limits in degrees, compared with Vector3.Angle results in InAimingZone.
    /// </summary>
    protected const float AUTO_AIM_ZONE_WIDTH = 22.5f;
    protected const float AUTO_AIM_ZONE_HEIGHT = 13.3f;

	protected float m_autoAimZoneWidth;
    protected float m_autoAimZoneHeight;
    protected float m_sqrAutoAimZoneWidth;
    protected float m_sqrAutoAimZoneHeight;

	protected override void InitTargetTools()
	{
		m_lockType = LockTypes.HUD;
		// Called before base.InitTargetTools, so the zone is sized before base setup runs.
		SyncStats();
	
		base.InitTargetTools();
	}
	
	protected virtual void InitAimingZone()
	{
		m_sqrAutoAimZoneWidth = m_autoAimZoneWidth * m_autoAimZoneWidth;
		m_sqrAutoAimZoneHeight = m_autoAimZoneHeight * m_autoAimZoneHeight;
	}
	
	public override void SyncStats()
	{
		base.SyncStats();
		
		Stats stats = GetComponent<Stats>();
		
		// Without a Stats component the zone keeps its earlier size. When sized, a TargetingWidth
		// of 1.2 gives 27 by 15.96 degrees.
		if(stats)
		{
			m_autoAimZoneWidth = WeaponMount.OwnerStats.TargetingWidth * AUTO_AIM_ZONE_WIDTH;
			m_autoAimZoneHeight = WeaponMount.OwnerStats.TargetingWidth * AUTO_AIM_ZONE_HEIGHT;
		}
		
		InitAimingZone();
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
				if( m_lockedTargets[i].Target != null &&
					ValidTarget(m_lockedTargets[i]))
				{
					// Empty ammo only pauses the ready timer here. The lock itself stays while the
					// target is valid.
					if(	!WeaponMount.MountedFS.IsEmptyAmmo
						&& !m_lockedTargets[i].IsReady)
					{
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
    					m_lockedTargets.Sort(CenterSort);
				}
			}
		}
		
		base.UpdateTargets();
	}
	
	protected override void AddTargets()
	{
		TargetableObject newTarget = null;
		int lockableIndex = -1;
        if ( (m_lockedTargets.Count > 0 && m_lockedTargets[m_lockedTargets.Count - 1].Target == null) ||
            !WeaponMount.IsFiring)
		{
			for(int i = 0; i < m_eligibleTargets.Length; ++i)
			{
				newTarget = m_eligibleTargets[i];
				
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
					// Replace the last target if new target is closer to center of screen
					else if(!WeaponMount.IsFiring && 
							CloserToCenter(newTarget.GetLockablePointTransformPosition(lockableIndex), 
									m_lockedTargets[m_lockedTargets.Count - 1].LockedPosition))
					{
						m_lockedTargets[m_lockedTargets.Count - 1].ResetTarget(newTarget, lockableIndex);
						addedToList = true;
					}
					
					if(addedToList && m_lockedTargets.Count > 1)
						m_lockedTargets.Sort(CenterSort);
				}
			}
		}
	}

    protected override bool ValidTarget(TargetableObject _to, ref int _index)
    {
        bool ret = false;
        if (_to && !_to.UnTargetable)
        {
            // Check if targetabled is in state to be target
            bool canBeTargetted = !_to.IsTargetDestroyed;
            if (canBeTargetted)
            {
                // Check if targetable is in range
                // (can be false but with at least one of its locking point still valid)
                float sqrDistance = 0;
                // This coarse check passes if point 0 is in range, or if the squared distance
                // minus the object's largest squared point spread is under the squared range. For
                // example, range 100, sqrDistance 10500 and spread 900 give 9600, which is under
                // 10000, so a large object goes on to the per-point checks.
                bool inRange = InRange(_to.GetLockablePointTransformPosition(0), out sqrDistance) ||
                        sqrDistance - _to.MaxSquareDistanceBetweenLockingPoints < RealMaxLockingRange * RealMaxLockingRange;

                if (inRange)
                {
                    // Check if in radar range and has line of sight to it with at least one locking point
                    int closestLockIndex = -1;
                    for (int i = 0; i < _to.LockablePoints.Length; ++i)
                    {
                        // Store position 
                        Vector3 lockPos = _to.transform.TransformPoint(_to.LockablePoints[i]);

                        // Check in range
                        bool thisInRange = InRange(lockPos);

                        // Check in front
                        bool inAimingZone = InAimingZone(_to, i);

                        // Check line of sight
                        bool lineOfSight = false;
                        // The raycast runs only for points already in range and in the zone.
                        // Passthrough skips the raycast, but a stealthed target fails either way.
                        if (thisInRange && inAimingZone) // Skip Raycast to save cpu if not in range
                        {
                            lineOfSight = (Passthrough || ClearView(transform.position, lockPos, _to, i)) && !_to.Stealth;
                        }

                        // if at least one true
                        if (thisInRange && lineOfSight && inAimingZone)
                        {
                            // Check if it is closer than others found
                            if (closestLockIndex == -1 || CloserToCenter(lockPos, _to.transform.TransformPoint(_to.LockablePoints[closestLockIndex])))
                            {   // Store best lockable
                                closestLockIndex = i;
                            }
                        }
                    } // End of For Locks

                    // If at least one is valid
                    if (closestLockIndex != -1)
                    {   // Store and return true
                        _index = closestLockIndex;
                        ret = true;
                    }
                } // End if in Range
            }
        }
        return ret;
    }

    protected virtual int CenterSort(TargetWeaponLockElement _target1, TargetWeaponLockElement _target2)
    {		
		// Scores each slot by the squared length of LockedPosition minus its forward projection
		// relative to this transform, and lower sorts first. Empty slots score +infinity, so they
		// end up last.
		float f1 = float.PositiveInfinity;
		float f2 = float.PositiveInfinity;
		
		if(_target1.Target != null)
			f1 = Vector3.SqrMagnitude(_target1.LockedPosition - Vector3.Project(_target1.LockedPosition - transform.position, transform.forward));
		if(_target2.Target != null)
        	f2 = Vector3.SqrMagnitude(_target2.LockedPosition - Vector3.Project(_target2.LockedPosition - transform.position, transform.forward));
       	
		return (f1.CompareTo(f2));
    }

    protected virtual bool CloserToCenter(Vector3 _target1Pos, Vector3 _target2Pos)
    {
        float f1 = Vector3.SqrMagnitude(_target1Pos - Vector3.Project(_target1Pos - transform.position, transform.forward));
        float f2 = Vector3.SqrMagnitude(_target2Pos - Vector3.Project(_target2Pos - transform.position, transform.forward));
        return (f1 < f2);
    }

    protected virtual bool InAimingZone(Vector3 _targetPos)
    {
        // Find the coordinates of target in forward, right and up directions
        Vector3 forward = Vector3.Project(_targetPos - transform.position, transform.forward);
        Vector3 right = Vector3.Project(_targetPos - transform.position, transform.right);
        Vector3 up = Vector3.Project(_targetPos - transform.position, transform.up);

        float horizontalAngleToTarget = Vector3.Angle((up + forward).normalized, transform.forward);
        float verticalAngleToTarget = Vector3.Angle((right + forward).normalized, transform.forward);
        
        return (horizontalAngleToTarget <= m_autoAimZoneHeight && 
                verticalAngleToTarget <= m_autoAimZoneWidth
        );
    }

    protected virtual bool InAimingZone(TargetableObject _to, int _index)
    {
        Vector3 targetPos = _to.GetLockablePointTransformPosition(_index);
        return InAimingZone(targetPos);
    }
}
