/*
 * Completes its objective when the local ship performs the listened maneuver, optionally only
 * after holding it for DriftTime seconds.
 */
using UnityEngine;

public class TutorialManeuverListener : TutorialObjective
{
	public Thrusters.ManoeuverID ListenedManeuver;
	public bool Drift = false;
	public float DriftTime = 2;
	private float m_driftTimer = 0;
	
	private Ship m_playerShip;
	
	public void Init(int _stepID)
	{
		base.Init(_stepID);
		// The ship is captured when the step broadcasts Init; if it is null, the check below never
		// passes.
		m_playerShip = ConnectedShipList.LocalPlayer.PlayerCurrentShip;
	}
	
	// Update is called once per frame
	protected new void Update ()
	{
		base.Update();

		if(!m_isComplete)
		{
			// With Drift enabled and DriftTime 2, the maneuver must stay current, and not in LAST
			// status, for 2 consecutive seconds; any frame that fails the check resets the timer
			// to 0.
			if (m_playerShip && m_playerShip.ShipThrusters.CurrentManeuverStatus != Thrusters.ManeuverStatus.LAST && m_playerShip.ShipThrusters.CurrentManoeuverID == ListenedManeuver)
			{
				if (Drift)
					m_driftTimer += Time.deltaTime;

				if (!Drift || m_driftTimer >= DriftTime)
				{
					Complete();
				}
			}
			else
			{
				m_driftTimer = 0;
			}
			
		}
	}
}
