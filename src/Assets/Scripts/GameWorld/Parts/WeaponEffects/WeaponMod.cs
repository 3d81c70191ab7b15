/*
 * On each hit, raises the configured negative status effect on a live ship target by
 * TriggerIncrease at the set potency, ignoring null, destroyed or non-ship targets.
 */
using UnityEngine;

public class WeaponMod : WeaponEffect {

    public DamageTypeManager.StatusEffects CurrentNegEffectType;
    public NegativeEffectManager.NegEffectPotency CurrentNegEffectPotency= NegativeEffectManager.NegEffectPotency.Normal;
    public float TriggerIncrease = 3f;

    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if (_target && !_target.IsTargetDestroyed && _target is ShipTargetableObject)
            ((ShipTargetableObject)_target).IncreaseNegEffect(CurrentNegEffectType, CurrentNegEffectPotency, TriggerIncrease);
    }
}
