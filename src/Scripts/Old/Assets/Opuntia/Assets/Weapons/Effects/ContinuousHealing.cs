/*
 * Heals a ship target by passing negative damage to ReceiveDamage, but only while its health is
 * below its shield generator's maximum, and clamps any overshoot back to that maximum.
 */
using UnityEngine;

public class ContinuousHealing : WeaponEffect
{
    public float Heal;
    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
            if ((_target.GetComponent<Ship>() != null) && (_target.TargetHealth < _target.GetComponent<Ship>().ShipShieldGenerator.MaxShieldPower))
            {
                // With Heal 10, _fireRate 0.5 and potency 1, this passes -5.
                _target.ReceiveDamage(-Heal * _fireRate * m_effectPotency, OwnerID, OwnerTargetID);
                _target.Supply(TargetableObject.SupplyTypes.Shield);
                if (_target.TargetHealth > _target.GetComponent<Ship>().ShipShieldGenerator.MaxShieldPower)
                {
                    _target.TargetHealth = _target.GetComponent<Ship>().ShipShieldGenerator.MaxShieldPower;
                }
            }
        }
    }


}
