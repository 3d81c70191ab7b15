/*
 * Holds one weapon lock: the target, which of its lockable points is aimed at, and a timer and
 * flag marking when the lock is ready.
 */
using UnityEngine;

public class TargetWeaponLockElement
{
    public TargetableObject Target;

    public int SelectedLockablePointIndex;

    public float ReadyTimer;

    public bool IsReady;

    public TargetWeaponLockElement() { }
    public TargetWeaponLockElement(TargetableObject _targetObj)
    {
        Target = _targetObj;
    }
    
    /// <summary>
    /// Only rewinds the lockable point; unlike the overload below, it keeps the target, timer and
    /// ready flag.
    /// </summary>
    public void ResetTarget()
    {
        SelectedLockablePointIndex = 0;
    }
    public void ResetTarget(TargetableObject _to, int _index = 0)
    {
        Target = _to;
        ResetTimer();
        SelectedLockablePointIndex = _index;
    }

    public void ResetTimer()
    {
        IsReady = false;
        ReadyTimer = 0.0f;       
    }
    public Vector3 CoordsOnScreen
    {
        // Needs a non-null Target and an index within its point arrays.
        get { return Target.AllCoordsOnScreen[SelectedLockablePointIndex]; }
    }

    public Vector3 LockedPosition
    {
        get { return Target.transform.TransformPoint(Target.LockablePoints[SelectedLockablePointIndex]); }
    }
}
