/*
 * The collider that closes the core access doors. Each ship entering it is remembered for 2
 * seconds so it is hit only once per pass. The local player's ship is pushed along the trigger's
 * forward axis and takes 500 damage with a 3-second Distortion effect. Non-master clients also
 * report the hit to the master.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoreAccessCloseDoorCollision : MonoBehaviour
{
	public float MoveForce = 100.0f;

	private DamageTypeManager.DamageTypes[] m_collisionDamageType = new DamageTypeManager.DamageTypes[1] { DamageTypeManager.DamageTypes.Distortion };

	private float[] m_collisionDamageTypeTime = new float[1] { 3f };

	private List<CollidedShips> m_collidedShipsList = new List<CollidedShips>();

	private void Update()
	{
		int i = 0;
		// The index only advances when nothing is removed, because Remove shifts the next entry
		// into slot i.
		while (i < m_collidedShipsList.Count)
		{
			m_collidedShipsList[i].ImmuneTimer -= Time.deltaTime;
			if (m_collidedShipsList[i].ImmuneTimer <= 0f)
			{
				m_collidedShipsList.Remove(m_collidedShipsList[i]);
			}
			else
			{
				i++;
			}
		}
	}

	private void OnTriggerEnter(Collider _collider)
	{
		ShipTargetableObject shipTargetableObject = _collider.RetreiveTargetObjFromCollider() as ShipTargetableObject;
		// The FindIndex check skips ships still within their immunity time.
		if (shipTargetableObject && m_collidedShipsList.FindIndex((CollidedShips obj) => obj.CollidedShip == shipTargetableObject) == -1)
		{
			Debug.Log(_collider);
			m_collidedShipsList.Add(new CollidedShips(shipTargetableObject));
			if (shipTargetableObject.OwnerShip.IsLocalPlayer)
			{
				// Force and damage are applied only by the client that owns the ship.
				shipTargetableObject.rigidbody.AddForce(base.transform.forward * 1f * MoveForce, ForceMode.Impulse);
				shipTargetableObject.ReceiveDamageAndTypes(500f, m_collisionDamageType, m_collisionDamageTypeTime, -1, -1);
			}
			if (PhotonNetwork.isNonMasterClientInRoom)
			{
				shipTargetableObject.OwnerShip.photonView.RPC("SendEnterInCollision", PhotonTargets.MasterClient, 500);
			}
		}
	}

	private class CollidedShips
	{
		public ShipTargetableObject CollidedShip;

		public float ImmuneTimer;

		public CollidedShips(ShipTargetableObject _collidedShip)
		{
			CollidedShip = _collidedShip;
			ImmuneTimer = 2f;
		}
	}
}
