/*
 * Shows a controller-choice panel and, once the player picks an input scheme, passes that choice
 * to the login menu and starts the tutorial by flagging tutorial initialisation, logging off the
 * local game status and firing the log-off screen change. Every public Select method follows the
 * same order: hide the panel, set the control scheme on the login menu, then start the sequence.
 */
using UnityEngine;

public class TutorialInitializeSequence : MonoBehaviour
{
	public ScreenChange LogOffButton;
	private LoginMenu m_loginMenu;
	private UIPanel m_tutoControllerSelectionPanel;
	
	// Use this for initialization
	private void Start ()
	{
		// GameObject.Find returns null when no active object has this name, so this line throws if
		// the login panel is missing or inactive at Start.
		m_loginMenu = GameObject.Find("Panel - Login").GetComponent<LoginMenu>();
		m_tutoControllerSelectionPanel = transform.Find("TutoControllerSelection").GetComponent<UIPanel>();
		NGUITools.SetActive(m_tutoControllerSelectionPanel.gameObject, false);
	}
	
	private void StartTutorialSequence()
	{
		// The flag is raised before LogOff so it is already true while the log-off and the screen
		// change that follows run.
		Global.InitTutorialMode = true;
		Global.LocalGameStatusManager.LogOff();
		LogOffButton.Activate();
	}
	
	private void ShowTutorialControllerSelection()
	{
		NGUITools.SetActive(m_tutoControllerSelectionPanel.gameObject, true);
	}
	
	private void HideTutorialControllerSelection()
	{
		NGUITools.SetActive(m_tutoControllerSelectionPanel.gameObject, false);
	}
	
	public void SelectMouseControl()
	{
		HideTutorialControllerSelection();
		m_loginMenu.SelectMouseControl();
		StartTutorialSequence();
	}
	
	public void SelectGamepadControl()
	{
		HideTutorialControllerSelection();
		m_loginMenu.SelectGamepadControl();
		StartTutorialSequence();
	}
	
	public void SelectJoystickControl()
	{
		HideTutorialControllerSelection();
		m_loginMenu.SelectJoystickControl();
		StartTutorialSequence();
	}

	public void SelectJoystickZControl()
	{
		HideTutorialControllerSelection();
		m_loginMenu.SelectJoystickZControl();
		StartTutorialSequence();
	}
}
