using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One tutorial stage. When activated it shows its alert, applies its control permissions and
/// enables its objective transforms, which receive its index through a broadcast Init call.
/// Objectives report through ObjectivePreComplete and ObjectiveComplete. Once enough have reported,
/// or its timer runs out, End marks it completed, and TutorialManager then moves on.
/// </summary>
[System.Serializable]
public class TutorialStep
{
	public string StepName = "TutorialStep";
	public string ChatAlert = string.Empty;
	/// <summary>
	/// -1 is treated as a permanent message: NextStep hides the permanent message only for this
	/// value.
	/// </summary>
	public float AlertLifespan = -1;
	[HideInInspector] public bool IsActive = false;
	private int m_stepID = -1;
	
	public bool IsControlSpecific;
	public TutStepEndCondition EndCondition;
	public bool UnSkippable;
	private float m_endTimer = 0;
	public float EndTime;
	public bool DeactivatePermanentMessage = false;
	public bool AllowYawMovement;
	public bool AllowPitchMovement;
	public bool AllowRollMovement;
	public bool AllowManeuvers;
	public bool AllowIncreaseSpeed;
	public bool AllowDecreaseSpeed;
	public bool AllowBoost;
	public bool AllowSpeciesAbility; 
	public bool AllowAddOnAbility;
	/// <summary>
	/// ObjectiveComplete ends the step only once the pre-complete count reaches this number; with
	/// 0, the first ObjectiveComplete ends it.
	/// </summary>
	public int RequiredObjectives;
	private int m_objectivesComplete = 0;

	public Transform[] EnabledDisabledTrans; // List of the transform with the objectives to enabled/disabled for this step
	
	private bool m_complete = false;
	private bool m_nextStep = false;

	public enum TutStepEndCondition {TIME, PLAYER_ACTION}

	public void Update()
	{
		// TIME steps end EndTime seconds after activation, so EndTime 3 ends the step 3 seconds
		// in. PLAYER_ACTION steps count down only after NextStep sets a one-second timer.
		if (m_nextStep || EndCondition == TutStepEndCondition.TIME)
		{
			m_endTimer -= Time.deltaTime;
			if(m_endTimer <= 0)
				End();
		}
	}

	public void Activate(int _stepID)
	{
		m_stepID = _stepID;
		IsActive = true;
		m_endTimer = EndTime;
		// The completed flag is not cleared here; ResetStep does that, so a step that has ended is
		// not activated again until it is reset.
		m_objectivesComplete = 0;

		if (!string.IsNullOrEmpty(ChatAlert))
		{
			Global.TutorialManager.ShowAlert(ChatAlert, AlertLifespan, UnSkippable, IsControlSpecific);
		}

		Global.LocalPlayerSystem.PlayerShipControls.SetMovementAllowed(AllowYawMovement, AllowPitchMovement, AllowRollMovement, AllowManeuvers);
		Global.LocalPlayerSystem.PlayerShipControls.SetSpeedChangeAllowed(AllowIncreaseSpeed, AllowDecreaseSpeed, AllowBoost);
		Global.LocalPlayerSystem.PlayerShipControls.SetAbilityAllowed(AllowSpeciesAbility, AllowAddOnAbility);

		foreach (Transform m_trans in EnabledDisabledTrans)
		{
			m_trans.gameObject.SetActive(true);
			// DontRequireReceiver lets transforms without an Init method take the message without
			// logging an error.
			m_trans.gameObject.BroadcastMessage("Init", m_stepID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void End()
	{
		IsActive = false;
		// Marking the step complete makes TutorialManager advance on its next Update.
		m_complete = true;
		m_nextStep = false;
		foreach (Transform m_trans in EnabledDisabledTrans)
		{
			m_trans.gameObject.SetActive(false);
		}
	}

	public void NextStep()
	{
		m_nextStep = true;
		m_endTimer = 1;
		if(AlertLifespan == -1)
			Global.TutorialManager.MessageDisplay.DeactivatePermanentMessage();
	}

	public void ResetStep()
	{
		m_complete = false;
		IsActive = false;
		foreach (Transform m_trans in EnabledDisabledTrans)
		{
			m_trans.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Skippable steps end at once; unskippable ones go through NextStep and end one second later.
	/// </summary>
	public void ObjectiveComplete()
	{
		if (m_objectivesComplete >= RequiredObjectives)
		{
			if(DeactivatePermanentMessage)
				Global.TutorialManager.MessageDisplay.DeactivatePermanentMessage();
			
			if (!UnSkippable)
			{
				End();
			}
			else
			{
				NextStep();
			}
		}
	}
	
	public void ObjectivePreComplete()
	{
		m_objectivesComplete++;
		// Counted at the first Complete call, which may come WaitingTime seconds before the
		// matching ObjectiveComplete.
		if (m_objectivesComplete >= RequiredObjectives && UnSkippable)
		{
			Global.TutorialManager.MessageDisplay.StepCompleted();
		}
	}

	public int NbCompletedObjectives
	{
		get { return m_objectivesComplete; }
	}
	public bool IsCompleted
	{
		get { return m_complete; }
	}
}
