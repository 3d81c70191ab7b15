/*
 * A carrier part that, once destroyed, sets the owner's DamageReceivedRatio to 1.33 and calls
 * UpdateDamageMultiplier so the new ratio takes effect.
 */
using UnityEngine;

public class Hull : CarrierPart
{
	public float InscreasedDamagedReceivedRatio = 1.33f;

	private void Start()
	{
		Description = "Other parts take 33% more damage from attacks.";
		base.Start();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.HULL);
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		CarrierOwner.DamageReceivedRatio = InscreasedDamagedReceivedRatio;
		CarrierOwner.UpdateDamageMultiplier();
	}
}
