/*
 * Attaches a ship's two wing models to its hull and keeps references to their weapon, thruster and
 * shield mount points. PositionPart instantiates the PartsVisuals prefab, moves each wing and its
 * collider under the hull's wing bodies, mirrors the second wing, and destroys the rest of the
 * instance.
 */
using UnityEngine;

public class Wings : ShipPart
{
	public Transform Wing1WeaponHolder1;
	public Transform Wing1WeaponHolder2;
	public Transform Wing1ThrusterHolder1;
	public Transform Wing1ThrusterHolder2;
	public Transform Wing1Shield;
	public Transform Wing2WeaponHolder1;
	public Transform Wing2WeaponHolder2;
	public Transform Wing2ThrusterHolder1;
	public Transform Wing2ThrusterHolder2;
	public Transform Wing2Shield;

	void Start()
	{
		base.Start();
	}

	public override void InitPart( Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID )
	{
		base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
		PositionPart();
	}

	protected override void LateInit()
	{
		base.LateInit();

		// Pairs with the mirroring of wing 2: each ThrusterFX under BodyWing2 has its particle
		// speed reversed.
		foreach (ThrusterFX thr in m_ownerShip.ShipHull.BodyWing2.GetComponentsInChildren<ThrusterFX>())
		{
			thr.ReverseParticleSpeed();
		}
	}

	/// <summary>
	/// Both wings use the same child names; these references still point at the moved transforms
	/// after reparenting.
	/// </summary>
	protected void FindHolders(Transform _wings)
	{
		Transform wing1 = _wings.Find("Wing1Model");
		
		Wing1Shield = wing1.FindInAllChildren("shieldWing");
		
		Wing1WeaponHolder1 = wing1.FindInAllChildren("WingWeapon1");
		Wing1WeaponHolder2 = wing1.FindInAllChildren("WingWeapon2");

		Wing1ThrusterHolder1 = wing1.FindInAllChildren("WingThruster1");
		Wing1ThrusterHolder2 = wing1.FindInAllChildren("WingThruster2");

		Transform wing2 = _wings.Find("Wing2Model");

		Wing2Shield = wing2.FindInAllChildren("shieldWing");
		
		Wing2WeaponHolder1 = wing2.FindInAllChildren("WingWeapon1");
		Wing2WeaponHolder2 = wing2.FindInAllChildren("WingWeapon2");

		Wing2ThrusterHolder1 = wing2.FindInAllChildren("WingThruster1");
		Wing2ThrusterHolder2 = wing2.FindInAllChildren("WingThruster2");
	}
	
	protected override void PositionPart()
	{
		base.PositionPart();

		if( PartsVisuals )
		{
			Transform builtParts = Instantiate(PartsVisuals) as Transform;
			FindHolders(builtParts);

			Transform wing1 = builtParts.transform.Find("Wing1Model");
			Transform wing2 = builtParts.transform.Find("Wing2Model");
			Transform w1Col = builtParts.transform.Find("WCollider1");
			Transform w2Col = builtParts.transform.Find("WCollider2");

			// Teams start at 1 here, so team 1 uses index 0 of ShipShieldLayersID.
			w1Col.gameObject.layer = Ship.ShipShieldLayersID[m_ownerShip.TargetObj.ServerTeam - 1];
			w2Col.gameObject.layer = Ship.ShipShieldLayersID[m_ownerShip.TargetObj.ServerTeam - 1];

			w1Col.collider.tag = "Ship";
			w2Col.collider.tag = "Ship";
			
			Transform Trail = Resources.Load("_FX/WingTrail", typeof(Transform)) as Transform;

			Transform Body = null;

			Body = m_ownerShip.ShipHull.BodyWing1;
			if(Body)
			{
				// Reparenting takes the wing out of builtParts so it survives the DestroyObject
				// call; with no hull body it stays there and is destroyed.
				wing1.parent = Body;
				w1Col.parent = Body;
				
				wing1.localPosition = Vector3.zero;
				wing1.localRotation = Quaternion.identity;
				wing1.localScale = new Vector3(1, 1, 1);

				w1Col.localPosition = Vector3.zero;
				w1Col.rotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));

				if(m_ownerShip.ShipHull.EmptyW1 != null)
				{
					// Only when the hull has an EmptyW1 point does its rotation replace the
					// wing's, and only then is a trail added.
					wing1.transform.rotation = m_ownerShip.ShipHull.EmptyW1.rotation;
					#region trail	
					Trail = Instantiate(Trail) as Transform;
					Trail.parent = wing1.FindInAllChildren("WingTrail");
					Trail.ResetLocal();
					#endregion
				}
			}
			else
				Debug.LogError("Could not attach wings to the Hull, the Hull seems missing");

			Body = m_ownerShip.ShipHull.BodyWing2;
			if(Body)
			{
				wing2.parent = Body;
				w2Col.parent = Body;

				wing2.localPosition = Vector3.zero;
				wing2.localRotation = Quaternion.identity;
				wing2.localScale = new Vector3(1, 1, 1);

				w2Col.localPosition = Vector3.zero;
				w2Col.localScale = new Vector3(1, 1, 1);
				w2Col.rotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));

				if(m_ownerShip.ShipHull.EmptyW2 != null)
				{
					// mirror collider
					w2Col.localScale = new Vector3(-1, 1, 1);

					// mirror model
					if(m_ownerShip.Specie == SpeciesID.GUANTRI || m_ownerShip.Specie == SpeciesID.CHORION)
						wing2.localRotation = Quaternion.Euler(-90f, 180f, 0f);
					else
						wing2.localRotation = Quaternion.Euler(180f, 0f, 0f);
					// Together with the species-dependent rotation, this flip on all three axes
					// mirrors the model, while the collider is flipped on x only.
					wing2.localScale =  new Vector3(-1, -1, -1);

					#region trail	
					Trail = Instantiate(Trail) as Transform;
					Trail.parent = wing2.FindInAllChildren("WingTrail");
					Trail.ResetLocal();
					#endregion
				}
			}
			else
				Debug.LogError("Could not attach wings to the Hull, the Hull seems missing");

			DestroyObject(builtParts.gameObject);
			m_partHasBeenPositioned = true;
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// A Photon RPC names the part after the player ID and marks it as wings before calling
	/// SetPlayerPart.
	/// </summary>
	[RPC]
	private void SetPlayerWings(PhotonPlayer _player, int _playerID, int _shipID, int _mark)
	{
		name = "Wings " + _playerID;
		m_nature = PartTypeIDs.WINGS;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
}
