/*
 * When it hits a live ship, sends the owner an energy-supply RPC of AmmountRecovered times
 * potency, and also calls Supply with the energy type on the target.
 */
using UnityEngine;

public class PunctualAddEnergy : WeaponEffect
{

    public float AmmountRecovered;
    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
            Ship targetShip = _target.GetComponent<Ship>();
            if (targetShip)
            {
                targetShip.photonView.RPC("SupplyEnergy", targetShip.TheOwner, ((AmmountRecovered) * m_effectPotency));
                _target.Supply(TargetableObject.SupplyTypes.Energy);
            }
        }
    }
}
