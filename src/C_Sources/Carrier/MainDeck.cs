/*
 * A carrier part that, once destroyed, passes ReducedFireRateModifier, 2 by default, to the owner
 * carrier's UpdateTurretsFireRate.
 */
using UnityEngine;

public class MainDeck : CarrierPart
{
	public float ReducedFireRateModifier = 2f;

	private void Start()
	{
		Description = "The Carrier turrets' fire rate is halved.";
		base.Start();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.MAIN_DECK);
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		m_carrierOwner.UpdateTurretsFireRate(ReducedFireRateModifier);
	}
}
