/*
 * A carrier part that, once destroyed on the local player's team, caps each of the local player's
 * ships at ReducedRange radar range.
 */
using UnityEngine;

public class Radar : CarrierPart
{
	public float ReducedRange = 100f;

	private void Start()
	{
		base.Start();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.RADAR);
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		// The enemy's radar loss has no effect on the local player's ships.
		if (TargetObj.ServerTeam != ConnectedShipList.LocalPlayer.TeamID)
		{
			return;
		}
		for (int i = 0; i < ConnectedShipList.LocalPlayer.PlayerShips.Length; i++)
		{
			ConnectedShipList.LocalPlayer.PlayerShips[i].MaxRadarRange = ReducedRange;
		}
	}
}
