/*
 * A carrier turret built on CarrierPart. It replaces the base InitCarrierPart to set the weapon
 * owner, activate the turret, parent itself under CarrierTurretsHolder, register with the carrier,
 * and add itself to ConnectedShipList as a turret. Destruction disables its target and weapon
 * instead of calling the base, and on the master it damages the carrier's HULL part by
 * DamageToCarrier. Revive restores full health.
 */
using UnityEngine;

public class PerimeterTurret : CarrierPart
{
	public TurretWLS WLS;

	public TurretMount Turret;

	public int DamageToCarrier;

	public StatsModifier TurretStats;

	private void Start()
	{
		base.Start();
		TurretStats = GetComponent<StatsModifier>();
		Turret.InitPart(base.transform, TurretStats);
		object[] instantiationData = photonView.instantiationData;
		// This repeats what base.Start did and reads the instantiation data directly.
		SetCarrierPart((int)instantiationData[0], (int)instantiationData[1], (Vector3)instantiationData[2], (Quaternion)instantiationData[3]);
	}

	protected override void InitCarrierPart()
	{
		if (TargetObj.TargetID == -1)
		{
			return;
		}
		WLS.OwnerTargetID = TargetObj.TargetID;
		WLS.WeaponMount.Owner = base.transform;
		Turret.ActivateWeapon(_activate: true);
		if (!IsDummyPart)
		{
			GameObject gameObject = GameObject.Find("Carrier" + TargetObj.ServerTeam);
			if (gameObject)
			{
				m_carrierOwner = gameObject.GetComponent<Carrier>();
				base.transform.parent = m_carrierOwner.CarrierTurretsHolder.transform;
				base.transform.localPosition = m_prefabPosition;
				base.transform.localRotation = m_prefabRotation;
				m_hasBeenInitialized = true;
			}
			m_carrierOwner.SetTurret(this);
		}
		else
		{
			m_hasBeenInitialized = true;
		}
		if (m_hasBeenInitialized)
		{
			ConnectedShipList.AddTargetableObject(TargetObj, true, false);
		}
	}

	private void Update()
	{
		base.Update();
	}

	public void Revive()
	{
		// This restores Max_Health and re-enables the component and weapon that PartDestroyed
		// disabled.
		TargetObj.Revive(Max_Health);
		TargetObj.enabled = true;
		Turret.ActivateWeapon(_activate: true);
	}

	protected override void PartDestroyed()
	{
		TargetObj.enabled = false;
		Turret.ActivateWeapon(_activate: false);
		if (!IsDummyPart && PhotonNetwork.isMasterClient)
		{
			CarrierOwner.DamagePart(Carrier.CarrierPartID.HULL, DamageToCarrier);
		}
	}
}
