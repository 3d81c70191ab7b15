/*
 * Completes its objective when the local ship reaches the listened speed state; it can also lock
 * speed changes at that moment.
 */
using UnityEngine;

public class TutorialSpeedListener : TutorialObjective
{
	public Thrusters.SpeedState ListenedSpeed;
	public bool StopChangingSpeed = false;
	
	private Ship m_playerShip;
	
	public void Init(int _stepID)
	{
		base.Init(_stepID);
		m_playerShip = ConnectedShipList.LocalPlayer.PlayerCurrentShip;
	}
	
	// Update is called once per frame
	private new void Update ()
	{
		base.Update();
		if(m_playerShip && m_playerShip.GetSpeedState() == ListenedSpeed && !m_isComplete)
		{
			// Blocks speed increase, decrease and boost so the ship stays at this speed; the next
			// step's Activate applies its own speed permissions again.
			if(StopChangingSpeed)
				Global.LocalPlayerSystem.PlayerShipControls.SetSpeedChangeAllowed(false, false, false);
			Complete();
		}
	}
}
