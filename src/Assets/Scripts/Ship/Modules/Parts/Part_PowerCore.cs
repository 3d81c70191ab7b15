/*
 * Power core part set up like the main computer: base init only, plus a networked call that names
 * it, sets its nature and runs the shared setup.
 */
using UnityEngine;

public class PowerCore : Part
{
	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID) {
		base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
	}

	protected override void LateInit() {
		base.LateInit();
	}

	[RPC]
	void SetPlayerPowerCore(PhotonPlayer _player, int _playerID, int _shipID, int _mark) {
		name = "PowerCore " + _playerID;
		m_nature = PartTypeIDs.POWER_CORE;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
}
