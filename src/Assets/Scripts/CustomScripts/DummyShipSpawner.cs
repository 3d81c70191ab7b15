/*
 * Once the game has started, loads and instantiates a dummy ship and gives it a freshly allocated
 * network view ID. On a later frame it initializes the ship's tutorial weapon script with the step
 * ID from Init and places the ship at this spawner's pose.
 */
using UnityEngine;

public class DummyShipSpawner : MonoBehaviour 
{
	[SerializeField]
	private DummyShip m_dummyShip;
	private TutorialUseWeapons m_tutoUseWeapon;
	private bool m_dummySpawned;
	private int m_stepID;

	public void Init(int _stepID)
	{
		m_stepID = _stepID;
		m_dummySpawned = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if (Global.GameStarted && (m_dummyShip == null))
		{
			Transform dummyShipPrefab = (Transform)Resources.Load("_Ships/DummyShip", typeof(Transform));
			Transform dummyShip = null;
			dummyShip = (Transform)Instantiate(dummyShipPrefab);
			if (dummyShip)
			{
				m_dummyShip = dummyShip.GetComponent<DummyShip>();
				m_tutoUseWeapon = dummyShip.GetComponent<TutorialUseWeapons>();
				m_dummyShip.photonView.viewID = PhotonNetwork.AllocateViewID();
			}
			else
				Debug.LogError("Could Not Instantiate Dummy Ship");
		}
		else if (Global.GameStarted && !m_dummySpawned)
		{
			// Set first so the restart runs only once until Init clears it again.
			m_dummySpawned = true;

			// Init Tuto Script
			m_tutoUseWeapon.Init(m_stepID);

			// Send Information to the dummy (position, orientation, etc)
			m_dummyShip.RestartDummy(this.transform.position, this.transform.rotation);
		}
	}
}
