/*
 * On the master client, once the game has started, spawns one networked perimeter turret per
 * TurretPlaceholder under the child named TurretPositions. It then keeps checking until every
 * turret reports initialized with a targeting distance modifier of zero. Non-master clients
 * destroy the placeholders in Start, so only the master builds turrets.
 */
using UnityEngine;

public class DummyTurretSpawner : MonoBehaviour 
{
	public bool IsTutorialDummy = false;

	private PerimeterTurret[] m_dummyTurrets;
	private bool m_turretCreated;
	private bool m_turretInit;

	// Use this for initialization
	void Start () 
	{
		Transform turretPosition = transform.Find("TurretPositions");
		if(PhotonNetwork.isNonMasterClientInRoom)
		{
			Destroy(turretPosition.gameObject);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (Global.GameStarted && (!m_turretCreated) && PhotonNetwork.isMasterClient) 
		{
			InitTurret();
		} 
		else if (m_turretCreated && !m_turretInit)
		{
			// Assumed done, then ANDed with each turret's state; any turret that is not yet
			// initialized or still has a nonzero modifier keeps the check running next frame.
			m_turretInit = true;
			// Check if initialization is finished
			for (int i = 0; i < m_dummyTurrets.Length; i++)
			{
				if (m_dummyTurrets[i].HasBeenInitialized && (m_dummyTurrets[i].TurretStats.TargetingDistanceModifier != 0))
				{
					m_dummyTurrets[i].TurretStats.TargetingDistanceModifier = 0;
				}

				m_turretInit = m_turretInit && m_dummyTurrets[i].HasBeenInitialized && (m_dummyTurrets[i].TurretStats.TargetingDistanceModifier == 0);
			}
		}

	}

	void InitTurret() 
	{
		Transform turretPosition = transform.Find("TurretPositions");

		TurretPlaceholder[] turretPositions = turretPosition.GetComponentsInChildren<TurretPlaceholder>();
		m_dummyTurrets = new PerimeterTurret[turretPositions.Length];
		
		// Turrets get the team ID of the carrier returned for the target of the local player's
		// first ship.
		Carrier enemyCarrier = ConnectedShipList.GetEnemyCarrier(ConnectedShipList.LocalPlayer.PlayerShips[0].TargetObj.TargetID);
		int enemyTeamID = enemyCarrier.TeamID;

		string prefabToLoad = IsTutorialDummy ? "TutorialPerimeterTurret" : "PerimeterTurret";
		for (int i = 0; i < turretPositions.Length; i++)
		{
			// The spawn pose travels in the instantiation data; the turret is then reparented and
			// given the placeholder's local pose.
			Transform turretInstance = PhotonNetwork.Instantiate("_Carriers/" + prefabToLoad, Vector3.zero, Quaternion.identity, 0, new object[] {enemyTeamID, 0, turretPositions[i].transform.position, turretPositions[i].transform.rotation}).transform;
			if (turretInstance)
			{
				PerimeterTurret turret = turretInstance.GetComponent<PerimeterTurret>();
				if (turret)
				{
					turret.IsDummyPart = true;
					// Disable distance check from trigger
					turret.TargetObj.DTypeTriggerThreshold = 2.0f;

					// Transfer turret to final position
					turret.transform.parent = turretPosition;
					turret.transform.localPosition = turretPositions[i].transform.localPosition;
					turret.transform.localRotation = turretPositions[i].transform.localRotation;

					m_dummyTurrets[i] = turret;
					if(IsTutorialDummy)
						m_dummyTurrets[i].gameObject.AddComponent<TutorialUseWeapons>().CopyInfo(GetComponent<TutorialUseWeapons>());
				}
				else
					Debug.LogError("Fail to initialize Dummy Turret");
			}
			else
				Debug.LogError("Fail to initialize Dummy Turret");

			// Each placeholder is destroyed whether or not its turret spawned.
			Destroy(turretPositions[i].gameObject);
		}
				
		// Set after the loop so Update switches to the initialization check from the next frame.
		m_turretCreated = true;
	}

}
