/*
 * In tutorial mode, waits 0.5 seconds and then, once the game has started, launches the player's
 * ship a single time and sets it to a fixed pose at speed state 0.
 */
using UnityEngine;

public class TutorialShipStarter : MonoBehaviour
{
	public DockMenu DockMenu;
	private float m_delayTimer = 0.5f;
		
	Vector3 m_defaultPos = new Vector3(-145, -416, -219);
	/// <summary>
	/// Euler angles in degrees, converted with Quaternion.Euler when applied.
	/// </summary>
	Vector3 m_defaultRot = new Vector3(0, 250, 3);
	
	 // Use this for initialization
	private void Start ()
	{
		if (Global.TutorialMode)
		{
			m_delayTimer = 0.5f;
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if(Global.TutorialMode)
		{
			if (m_delayTimer > 0)
			{
				m_delayTimer -= Time.deltaTime;
			}
			else if(Global.GameStarted && m_delayTimer < 0 && m_delayTimer > -999)
			{
				DockMenu.LaunchShip(0, 0);
				ConnectedShipList.LocalPlayer.PlayerCurrentShip.LeavingDock = false;
				ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform.position = m_defaultPos;
				ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform.rotation = Quaternion.Euler(m_defaultRot);
				ConnectedShipList.LocalPlayer.PlayerCurrentShip.ShipThrusters.SendSpeedState(0);
				m_delayTimer = -9999;
			}
		}
	}
}
