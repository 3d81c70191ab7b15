/*
 * A carrier part whose destruction turns off the owner carrier's health alert display, notifies
 * the map when the tower belongs to the local player's team, and hides the CommTowerHarp child.
 */
using UnityEngine;

public class ComTower : CarrierPart
{
	private Transform m_harp;

	private void Start()
	{
		Description = "The enemies have no alerts when their Carrier parts are attacked.";
		base.Start();
		m_harp = base.transform.Find("CommTowerHarp");
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.COM_TOWER);
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		m_carrierOwner.UpdateHealthAlertDisplay(false);
		if (TargetObj.ServerTeam == Global.LocalPlayerSystem.TeamID)
		{
			Global.Map.CommTowerDestroyed();
		}
		// m_harp is looked up in Start after base.Start, so it must exist before the part can be
		// destroyed.
		m_harp.gameObject.SetActive(value: false);
	}
}
