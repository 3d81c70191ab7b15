using UnityEngine;

public class TutorialGameStarter : MonoBehaviour
{
	private float m_delayTimer = 0.5f;
	
	// Use this for initialization
	private void Start ()
	{
		if (Global.TutorialMode)
		{
			Global.Lobby.RequestPlayerSlot(PhotonNetwork.player, 0);
			m_delayTimer = 0.5f;
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if(Global.TutorialMode)
		{
			m_delayTimer -= Time.deltaTime;
			if (m_delayTimer < 0)
			{
				Global.Lobby.StartLaunchGame();
				m_delayTimer = 1000;
			}
		}
	}
}
