/*
 * Spawns a networked carrier part on the master client as a tutorial target on the enemy carrier's
 * team, and gives it a copy of this object's TutorialUseWeapons settings. Update works in stages:
 * create the part once the game starts, wait until the part reports HasBeenInitialized, then pass
 * the step ID stored by Init to the part's TutorialUseWeapons. Init has to be called with the step
 * ID before that last stage runs.
 */
using UnityEngine;

public class DummyCarrierPart : CarrierPart
{
	public bool IsTutorialDummy = false;
	public Carrier.CarrierPartID DummyCarrierPartType;
}

public class DummyCarrierPartSpawner : MonoBehaviour 
{
	public bool IsTutorialDummy = false;
	public Carrier.CarrierPartID DummyPartType;

	private bool m_partCreated;
	private bool m_partInit;

	private CarrierPart m_dummyPart;
	private int m_stepID;
	private bool m_dummySpawned ;

	/// <summary>
	/// The cast DummyPartType value indexes this array, so its order has to match
	/// Carrier.CarrierPartID.
	/// </summary>
	private string[] CarrierPartName = {
		"Hull",
		"Radar",
		"Core",
		"AmmoWarehouse",
		"ShieldGenerator",
		"MainDeck",
		"ComTower",
		"CannonBattery",
		"SupportPowerSource"
	};



	// Use this for initialization
	void Start () 
	{
		Transform partPositions = transform.Find("PartPosition");
		if (PhotonNetwork.isNonMasterClientInRoom)
		{
			Destroy(partPositions.gameObject);
		}
	}

	public void Init(int _stepID)
	{
		m_stepID = _stepID;
		m_dummySpawned = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if (Global.GameStarted && (!m_partCreated) && PhotonNetwork.isMasterClient)
		{
			InitCarrierPart();
		}
		else if (m_partCreated && !m_partInit)
		{
			// Check if initialization is finished
			m_partInit = (m_dummyPart != null) && m_dummyPart.HasBeenInitialized;
		}
		else if (Global.GameStarted && !m_dummySpawned && m_dummyPart != null)
		{
			m_dummySpawned = true;
			// This branch is reached only after the part is created and initialized; calling Init
			// again resets m_dummySpawned, so this step runs again.
			m_dummyPart.gameObject.GetComponent<TutorialUseWeapons>().Init(m_stepID);
		}

	}

	void InitCarrierPart() 
	{
		Carrier enemyCarrier = ConnectedShipList.GetEnemyCarrier(ConnectedShipList.LocalPlayer.PlayerShips[0].TargetObj.TargetID);

		int enemyTeamID = enemyCarrier.TeamID;
		Transform partInstance = PhotonNetwork.Instantiate("_Carriers/" + CarrierPartName[(int)DummyPartType], Vector3.zero, Quaternion.identity, 0, new object[] {enemyTeamID, 0, Vector3.zero, Quaternion.identity}).transform;
		// This is set before the null checks, so a failed spawn is not retried on later frames.
		m_partCreated = true;
		
		if (partInstance)
		{
			CarrierPart dummy = partInstance.GetComponent<CarrierPart>() as CarrierPart;

			if (dummy)
			{
				m_dummyPart = dummy;
				m_dummyPart.TargetObj.MaxTargetHealth = m_dummyPart.Max_Health = m_dummyPart.TargetObj.TargetHealth = 600;
				m_dummyPart.RegenerationRate = 0;
				m_dummyPart.CarrierOwner = enemyCarrier;
				m_dummyPart.IsDummyPart = true;
				m_dummyPart.transform.parent = transform;
				m_dummyPart.transform.ResetLocal(true);
				m_dummyPart.gameObject.AddComponent<TutorialUseWeapons>().CopyInfo(GetComponent<TutorialUseWeapons>());
			}
			else
				Debug.LogError("Fail to initialize dummy carrier part");
		}
		else
			Debug.LogError("Fail to initialize dummy carrier part");

				
	}

}
