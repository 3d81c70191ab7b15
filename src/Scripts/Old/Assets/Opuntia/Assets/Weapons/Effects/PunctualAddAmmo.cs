/*
 * When it hits a live ship, asks that ship's owner over RPC to supply ammo, sending
 * RecoveryPercentage scaled by potency.
 */
using UnityEngine;

public class PunctualAddAmmo : WeaponEffect
{
    public float RecoveryPercentage;
    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
            Ship targetShip = _target.GetComponent<Ship>();
            if (targetShip)
            {
                targetShip.photonView.RPC("SupplyAmmo", targetShip.TheOwner, ((RecoveryPercentage) *m_effectPotency));
            }
        }
    }
}
