/*
 * Triggers the black-hole effect on a hit ship, ignoring null, destroyed and non-ship targets.
 */
using UnityEngine;

public class BlackHoleEffect :WeaponEffect{

    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null)&&(!_target.IsTargetDestroyed) && (_target is ShipTargetableObject))
        {
            ((ShipTargetableObject)_target).ActivateBlackHoleEffect();
        }
    }

}
