/*
 * Main computer part. Init and late init only defer to Part. A networked call names it
 * "MainComputer <id>", sets its nature and runs the shared setup.
 */
using UnityEngine;

public class MainComputer : Part
{
	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID) {
		base.InitPart (_owner, _ownerStats, _mark, _partNature, _playerID);
	}

	protected override void LateInit() {
		base.LateInit ();
	}

	[RPC]
	void SetPlayerMainComputer(PhotonPlayer _player, int _playerID, int _shipID, int _mark) {
		name = "MainComputer " + _playerID;
		m_nature = PartTypeIDs.MAIN_COMPUTER;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
}
