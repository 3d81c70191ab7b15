/*
 * Builds a gunship hull. Init instantiates the hull visuals under the owner, looks up named
 * attachment points in that copy and keeps them in public fields. It also moves the shield
 * collider onto a team-specific layer and tags it "Ship". A networked call names the part "Hull
 * <id>", marks it as a hull and runs the shared part setup.
 */
using UnityEngine;

public class GunShipHull : ShipPart
{
	public Transform BodyThruster1;
	public Transform BodyThruster2;
	
	public Transform BodyWeapon1;
	public Transform BodyWeapon2;

	public Transform BodyShield;

	public Transform EnergyLinkA;
	public Transform EnergyLinkB;

	public Transform BodyWing1;
	public Transform BodyWing2;

	public Transform EmptyW1;
	public Transform EmptyW2;

	public Transform BodyCockpit;

	// Use this for initialization
	void Start () {
		base.Start();
	}

	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID) {
		base.InitPart (_owner, _ownerStats, _mark, _partNature, _playerID);
		
		PositionPart();
	}

	/// <summary>
	/// Every holder is searched inside the freshly spawned copy, so it moves with that copy. The
	/// energy links are searched only under the armature child, so if that child is absent they
	/// keep their earlier values.
	/// </summary>
	protected void FindHolders(Transform _hull) {
		Transform connectorHolder = _hull.Find(FindHolderName(_hull, "g_armature"));

		BodyThruster1 = _hull.FindInAllChildren("BodyThruster1");
		BodyThruster2 = _hull.FindInAllChildren("BodyThruster2");

		BodyWeapon1 = _hull.FindInAllChildren("BodyWeapon1");
		BodyWeapon2 = _hull.FindInAllChildren("BodyWeapon2");

		BodyShield = _hull.FindInAllChildren("shieldBody");

		EmptyW1 = _hull.FindContains("EmptyW1");
		EmptyW2 = _hull.FindContains("EmptyW2");

		if(connectorHolder) {
			EnergyLinkA = connectorHolder.FindInAllChildren("gBody1A");
			EnergyLinkB = connectorHolder.FindInAllChildren("gBody1B");
		}

		BodyWing1 = _hull.FindInAllChildren("Wing1");
		BodyWing2 = _hull.FindInAllChildren("Wing2");

		BodyCockpit = _hull.FindInAllChildren("Cockpit");
	}

	protected override void PositionPart () {
		base.PositionPart();
		if(PartsVisuals) {
			Transform hullTransform = (Transform)Instantiate(PartsVisuals);
			// Holders are looked up before the copy is reparented under the owner.
			FindHolders(hullTransform);
			hullTransform.name = "Visuals";
			hullTransform.parent = Owner.transform;
			hullTransform.localPosition = Vector3.zero;
			hullTransform.localRotation = Quaternion.identity;

			// The copy must contain a direct child named "BCollider"; Find returns null otherwise.
			Transform shildTransform = hullTransform.Find("BCollider");
			// ServerTeam is used 1-based here: team 1 maps to index 0 of ShipShieldLayersID, team
			// 2 to index 1.
			shildTransform.gameObject.layer = Ship.ShipShieldLayersID[m_ownerShip.TargetObj.ServerTeam-1];
			shildTransform.collider.tag = "Ship";

			m_partHasBeenPositioned = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[RPC]
	void SetPlayerHull(PhotonPlayer _player, int _playerID, int _shipID, int _mark) {
		name = "Hull " + _playerID;
		m_nature = PartTypeIDs.HULL;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
}
