/*
 * A carrier part that, once destroyed, lowers the owner carrier's MaxAmmoRefilRatio to
 * ReducedAmmoRefilRatio. On non-master clients it also registers itself with the carrier under the
 * AMMO_WAREHOUSE slot.
 */
using UnityEngine;

public class AmmoWarehouse : CarrierPart
{
	public float ReducedAmmoRefilRatio = 0.6f;

	private void Start()
	{
		Description = "Docked enemy ships are only refilled up to 60% of their max ammo.";
		base.Start();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.AMMO_WAREHOUSE);
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		// This runs on every client once the base Update sees the target destroyed, so each client
		// applies the lowered ratio to its own copy of the carrier.
		CarrierOwner.MaxAmmoRefilRatio = ReducedAmmoRefilRatio;
	}
}
