/*
 * Heals a live target by dealing negative damage scaled by potency and signals a shield supply. It
 * then clamps health to the maximum so healing can't overfill.
 */
using UnityEngine;

public class PunctualHealing : WeaponEffect
{
    public float Heal;
    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
            _target.ReceiveDamage(-Heal *m_effectPotency, OwnerID, OwnerTargetID);
            _target.Supply(TargetableObject.SupplyTypes.Shield);
            if (_target.TargetHealth > _target.MaxTargetHealth)
            {
                _target.TargetHealth = _target.MaxTargetHealth;
            }
        }
    }
}
