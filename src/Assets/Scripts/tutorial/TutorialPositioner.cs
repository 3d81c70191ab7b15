/*
 * Each time it is enabled, moves this object to the local player's current ship position and
 * rotation.
 */
using UnityEngine;

public class TutorialPositioner : MonoBehaviour
{
	// Use this for initialization
	private void OnEnable ()
	{
		if(this != null && transform != null)
		{
			transform.position = ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform.position;
			transform.rotation = ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform.rotation;
		}
	}
}
