/*
 * Sets up a ship's cockpit part. After init it instantiates its visuals and parents them to the
 * cockpit holder on the owner ship's hull. A networked call names the part, marks it as a cockpit
 * and passes on to the shared part setup.
 */
using UnityEngine;

public class Cockpit : ShipPart
{

	// Use this for initialization
	void Start () {
		base.Start();
	}

	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID) {
		base.InitPart (_owner, _ownerStats, _mark, _partNature, _playerID);

		PositionPart();
	}

	protected override void LateInit() {
		base.LateInit ();
	}

	protected override void PositionPart() {
		base.PositionPart();
		// Without PartsVisuals nothing is spawned and the part stays unpositioned. If the holder
		// is missing, the copy is left unparented and an error is logged, but it still counts as
		// positioned.
		if(PartsVisuals) {
			Transform visuals = (Transform)Instantiate(PartsVisuals);
			Transform holderCockpit = m_ownerShip.ShipHull.BodyCockpit;

			if(holderCockpit) {
				visuals.parent = holderCockpit;
				visuals.localPosition = Vector3.zero;
				visuals.localRotation = Quaternion.identity;
			}
			else {
				Debug.LogError("Could not attach the Cockpit to the Hull, the Hull seems missing");
			}

			m_partHasBeenPositioned = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	[RPC]
	void SetPlayerCockpit(PhotonPlayer _player, int _playerID, int _shipID, int _mark) {
		name = "Cockpit " + _playerID;
		m_nature = PartTypeIDs.COCKPIT;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
}
