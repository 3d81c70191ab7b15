/*
 * Completes a tutorial objective when the local player's current ship enters this trigger,
 * optionally only while manoeuvring and only once the step's completed-objective count equals
 * RequireObjectiveCount. Its indicator stays hidden until that count is reached, and the zone
 * deactivates itself after completion.
 */
using UnityEngine;

public class TutorialReachArea : TutorialObjective
{
	public bool RequireManoeuver = false;
	public int RequireObjectiveCount = 0;
	public bool AllyIndicator = true;
	private IndicatorDisplay m_indicator;
	private bool m_show = true;
	
	void Start ()
	{
		m_indicator = GetComponent<IndicatorDisplay>();
		if (m_indicator)
		{
			// Enemy team ID by example: TeamID 1 gives 1%2+1 = 2, and TeamID 2 gives 2%2+1 = 1.
			int teamID = (AllyIndicator)?ConnectedShipList.LocalPlayer.TeamID:ConnectedShipList.LocalPlayer.TeamID%2 + 1;
			m_indicator.ServerTeam = teamID;
		}
	}

	public void Init(int _stepID)
	{
		base.Init(_stepID);
		m_show = true;
	}

	private void Update()
	{
		base.Update();
		if (Step != -1)
		{
			bool objectivesDone = Global.TutorialManager.Steps[Step].NbCompletedObjectives == RequireObjectiveCount;
			// Only reacts when visibility must change, so SetMaxDistance runs once per reveal
			// rather than every frame.
			if (m_indicator && objectivesDone != m_indicator.Invisible)
			{
				m_indicator.Invisible = !objectivesDone;
				if (objectivesDone)
				{
					m_indicator.SetMaxDistance(3000);
				}
			}
		}
		// m_show, reset by Init, makes the deactivation happen once per completion.
		if (m_show && m_isComplete)
		{
			m_show = false;
			gameObject.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider _collider)
	{
		if (!m_isComplete)
		{
			// A count of 0 skips the step check entirely.
			if (RequireObjectiveCount == 0 || Global.TutorialManager.Steps[Step].NbCompletedObjectives == RequireObjectiveCount)
			{
				TargetableObject target = _collider.RetreiveTargetObjFromCollider();
				if (target == ConnectedShipList.LocalPlayer.PlayerCurrentShip.TargetObj)
				{
					if (!RequireManoeuver || ConnectedShipList.LocalPlayer.PlayerCurrentShip.ShipThrusters.InManeuver)
						Complete();
				}
			}
		}
	}
}
