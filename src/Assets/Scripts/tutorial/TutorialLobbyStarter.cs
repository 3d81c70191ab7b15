/*
 * On each enable in tutorial mode, asks the master connection to create a game and fires the
 * attached screen change; otherwise it disables that screen change.
 */
using UnityEngine;

public class TutorialLobbyStarter : MonoBehaviour
{
	private ScreenChange m_screenChange;
	// Use this for initialization
	private void Start ()
	{
		m_screenChange = GetComponent<ScreenChange>();
	}
	
	// Update is called once per frame
	private void Update ()
	{
	
	}
	
	private void OnEnable()
	{
		// OnEnable can run before Start, so the component is fetched here if it is still unset.
		if (m_screenChange == null)
			m_screenChange = GetComponent<ScreenChange>();
		if (Global.TutorialMode)
		{
			Global.ConnectMaster.CreateGame();
			m_screenChange.enabled = true;
			m_screenChange.Activate();
		}
		else
			m_screenChange.enabled = false;
	}
}
