/*
 * Drives the tutorial as an ordered list of steps, advancing one index each time the current step
 * reports completion. The current step is activated, updated and ended from Update. After the last
 * step it shows an end alert, waits two seconds and leaves the match. Step objectives reach it
 * through Global.TutorialManager, which Awake sets in tutorial mode; outside tutorial mode the
 * object destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	public const string CONTROL_TAG_START = "[CTRL]"; // Used in the Localization file, this is used when a line should be different in Mouse vs Gamepad
	public const string CONTROL_TAG_END = "[/CTRL]"; // Used in the Localization file, this is used when a line should be different in Mouse vs Gamepad
	public List<TutorialStep> Steps = new List<TutorialStep>();
	public AudioSource SoundOnCompletedStep;
	[HideInInspector] public AlertTutorialManager MessageDisplay;
	[HideInInspector] public bool AllowFireWeapon = false;
	/// <summary>
	/// -1 means not started, 0 to Steps.Count-1 is the running step, and Steps.Count means every
	/// step is done.
	/// </summary>
	private int m_currentStep = -1;
	/// <summary>
	/// -1 means the end screen has not been reached; from 0 it counts up in seconds, and at 2 or
	/// more the match is left.
	/// </summary>
	private float m_leaveTimer = -1;
	private bool m_displayDebugTravel = false;
	/// <summary>
	/// Cooldown set when a step ends; skip input is ignored until it falls to 0 or below.
	/// </summary>
	private float m_nextTimer = 0;
	

	private void Awake()
	{
		if (!Global.TutorialMode)
		{
			Destroy(gameObject);
		}
		else
		{
			Global.TutorialManager = this;
			StartTutorial();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		m_leaveTimer = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Check if the current step is over
		if (m_currentStep < Steps.Count && m_currentStep != -1)
		{
			// A step that is neither active nor completed is activated, an active one is updated,
			// and a completed one advances the index, one transition per frame.
			if (!Steps[m_currentStep].IsActive && !Steps[m_currentStep].IsCompleted)
			{
				UnityEngine.Debug.Log("Start Step " + m_currentStep);
				Steps[m_currentStep].Activate(m_currentStep);
			}
			else if (!Steps[m_currentStep].IsCompleted)
			{
				Steps[m_currentStep].Update();
			}
			else
			{
				CurrentStepEnded();
			}
		}
		else if (m_currentStep == Steps.Count && m_leaveTimer == -1)
		{
			//End Screen
			UnityEngine.Debug.Log("Tutorial is completed");
			// Setting the timer to 0 makes this branch run only once; the -1 lifespan is passed to
			// the end alert.
			m_leaveTimer = 0;
			ShowAlert("Tuto_End", -1);
		}
		else if (m_leaveTimer >= 0 && m_leaveTimer < 2)
		{
			m_leaveTimer += Time.deltaTime;
		}
		else if (m_leaveTimer >= 2)
		{
			// Once the timer passes 2 it is no longer increased, so this call is reached on every
			// later frame.
			Global.LocalGameStatusManager.LeaveMatch();
		}
		
		if(m_nextTimer > 0)
			m_nextTimer -= Time.deltaTime;
		
		// Skip the step correctly
		if (ControlsInput.SkipStep() && m_currentStep >= 0 && m_currentStep < Steps.Count && !Steps[m_currentStep].UnSkippable && m_nextTimer <= 0)
		{
			// NextStep does not end the step directly; it arms a one-second end timer that
			// TutorialStep.Update counts down.
			Steps[m_currentStep].NextStep();
		}
	}

	private void ToggleDebugPanel()
	{
		m_displayDebugTravel = !m_displayDebugTravel;
		NetworkLoadLevel.SetFocusOnGame(!m_displayDebugTravel);
	}

	private void StartTutorial()
	{
		m_currentStep = 0;
		UnityEngine.Debug.Log("Tutorial Started");
	}

	/// <summary>
	/// Steps after the target are reset so they activate again when reached; the target step and
	/// earlier steps keep their state.
	/// </summary>
	public void MoveToStep(int _step)
	{
		m_currentStep = _step;
		for(int i = _step+1; i < Steps.Count; i++)
		{
			Steps[i].ResetStep();
		}
	}

	public void ShowAlert(string _alertKey, float _lifespan = 0, bool _actionStep = false, bool _isControlSpecific = false)
	{
		// Alerts are dropped silently before the game has started or while no message display is
		// assigned.
		if(Global.GameStarted && MessageDisplay)
			MessageDisplay.AlertKey(_alertKey, Global.WHITE_GRAY, _lifespan, _actionStep, _isControlSpecific);
	}

	public void PlayCompleteSound()
	{
		SoundOnCompletedStep.Play();
	}

	private void CurrentStepEnded()
	{
		UnityEngine.Debug.Log("TutorialStep Ended " + m_currentStep);
		m_nextTimer = 0.75f;
		m_currentStep++;
	}

	private void OnGUI()
	{
		if (m_displayDebugTravel)
		{
			int tempStep = -1;
			// Debug jumps use fixed step indices. For example, "Skip to Shooting" calls
			// CurrentStepEnded to start the cooldown, then MoveToStep(18) overrides the
			// incremented index and resets steps 19 onward.
			if (GUI.Button(new Rect(Screen.width/4,Screen.height/4,150,30),"Skip to Movements"))
				tempStep = 1;
			if (GUI.Button(new Rect(Screen.width/4,Screen.height/4+40,150,30),"Skip to Shooting"))
				tempStep = 18;
			if (GUI.Button(new Rect(Screen.width/4,Screen.height/4+80,150,30),"Skip to Manoeuvers"))
				tempStep = 27;
			if (GUI.Button(new Rect(Screen.width/4,Screen.height/4+120,150,30),"Skip to Carriers"))
				tempStep = 47;
			if (GUI.Button(new Rect(Screen.width/4,Screen.height/4+160,150,30),"Skip to Docking"))
				tempStep = 56;
			
			if (tempStep != -1)
			{
				ToggleDebugPanel();
				CurrentStepEnded();
				MoveToStep(tempStep);
			}
		}	
	}
}
