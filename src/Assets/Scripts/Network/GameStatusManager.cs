/*
 * Tracks the local client's match phase through Photon room callbacks and level loads, and runs
 * the end-of-match sequence. EndGame marks the match ended and records the losing team. Update
 * then has the master client broadcast SendEndGame, and every client shows the result, awards XP
 * and reports stats. Five seconds later each client goes back to the lobby. A master-client switch
 * seen after one has already been recorded is treated as the host leaving, and the client leaves
 * the match.
 */
using UnityEngine;

public class GameStatusManager : Photon.MonoBehaviour
{
	public enum WinStates
	{
		WIN,
		LOSS,
		DRAW,
		COUNT,
	};

    public enum GameStates
    {
        OUT,
        LOBBY,
        IN,
		ENDED,
        COUNT,
    };

    public GameStates GameState;
    public bool KickedFromHostLeaved;
	/// <summary>
	/// Seconds spent in ENDED; it is reset when the GamePlay level loads.
	/// </summary>
	private float m_endGameTimer = 0.0f;
	/// <summary>
	/// The losing team ID, or -1 for none or a draw.
	/// </summary>
	private int m_loser = -1;
	private string m_lastMasterClientName = string.Empty;

	private void Awake()
	{
		ConnectedShipList.LoadLevelEventReceivers.Add(transform);
	}

	// Use this for initialization
	void Start ()
	{		
	}

	void OnLevelWasLoaded(int level)
	{
		if (Application.loadedLevelName == "GamePlay")
		{
			GameState = GameStates.IN;
            m_loser = -1;
			m_endGameTimer = 0.0f;
		}
	}

	// Update is called once per frame
	void Update ()
	{
        if (GameState == GameStates.ENDED)
        {
			// The timer is exactly zero only on the first ENDED frame, because it is incremented
			// after this check, so the master sends the end RPC once.
			if (m_endGameTimer == 0.0f)
			{
				if (PhotonNetwork.isMasterClient)
					photonView.RPC("SendEndGame", PhotonTargets.All,  m_loser);
			}
			else if (m_endGameTimer >= 5.0f)
			{
				// Switching to LOBBY stops this block, so the timer is not advanced again until it
				// is reset.
				GameState = GameStates.LOBBY;
				NetworkLoadLevel.ReturnToLobbyFromGame();
			}
                
			m_endGameTimer +=  Time.deltaTime;
        }
	}

    public void EndGame(int _loser)
    {
		GameState = GameStates.ENDED;
		// A second EndGame call before reset toggles back to -1, which SendEndGame treats as a
		// draw; for example EndGame(1) then EndGame(2) leaves -1.
		m_loser =  m_loser ==  -1 ? _loser : -1;
    }

    public void LeaveMatch()
    {
        if (PhotonNetwork.room !=  null)
		{
            PhotonNetwork.LeaveRoom();
		}

		// In tutorial mode, leaving the match also logs the player off.
		if (Global.TutorialMode)
		{
			this.LogOff();
		}
    }

    public void LogOff()
    {   
		// This records whether a room existed before leaving, so the inventory reset below runs
		// only when LogOff is called outside a room.
		bool Initialized =  PhotonNetwork.room !=  null;
		
		Global.LocalPlayerSystem.FirstLoading =  true;

		if (PhotonNetwork.room !=  null)
		{
            LeaveMatch();
		}
		
        if (Network.peerType !=  NetworkPeerType.Disconnected)
		{
            Network.Disconnect(200);
		}

	    // Reset player inventory to free now
	    if (!Initialized)
		{
	        StatsManager.ResetDictionary();
			Global.HangarMenu.ResetPlayerShips();
		}
		PhotonNetwork.Disconnect();

    }

    [RPC]
    private void SendEndGame(int _loser)
    {
        GameState = GameStates.ENDED;

        WinStates state =  WinStates.COUNT;
		int    XP = 0;
        
		int XPtoGive = 0;
        // The losing team is compared with the local team: a match gives DEFEAT and 70 XP, another
        // team ID gives VICTORY and 100 XP, and -1 gives DRAW and 85 XP.
        if (_loser ==  ConnectedShipList.LocalPlayer.TeamID)
        {
			if (Global.HudCamera)
            	Global.HudCamera.Hud.Alert("DEFEAT",  false);

			XPtoGive =  70;
			state =  WinStates.LOSS;
		} 
		else if (_loser !=  -1)
		{
			if (Global.HudCamera)
            	Global.HudCamera.Hud.Alert("VICTORY",  true);
			XPtoGive =  100;
			state =  WinStates.WIN;
		}
        else
        {
			if (Global.HudCamera)
           		Global.HudCamera.Hud.Alert("DRAW",  true);
			XPtoGive =  85;
			state =  WinStates.DRAW;
		}

		// Part mastery is updated only when the database call returns a nonzero XP value.
		XP =  DatabaseManager.ReceiveXP(XPtoGive);
		if (XP !=  0)
            StatsManager.UpdatePartMasteryPoints(XPtoGive, XP);
		
        if (state !=  WinStates.COUNT)
        	DatabaseManager.SendEndGameStats((int)state);
		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.ClearInstantiationCache();
		Global.GameStarted = false;
    }

	void OnMasterClientSwitched()
	{
		// The name is empty after OnLeftRoom, so the first switch only records the master, and
		// only a later switch counts as the host leaving.
		if (m_lastMasterClientName !=  string.Empty)
		{
			Debug.LogWarning("Host has left the match. Returning to server browser");
			LeaveMatch();
			
			KickedFromHostLeaved = true;
		}
		m_lastMasterClientName = PhotonNetwork.masterClient.name;
	}

	void OnNetworkLoadedLevel()
	{
		if (Application.loadedLevelName == "GamePlay")
		{
			GameState = GameStates.IN;
		}
	}

	void OnCreatedRoom()
	{
		 GameState = GameStates.LOBBY;
		 Global.GameStarted = false;
	}

	void OnJoinedRoom()
	{
	    GameState = GameStates.LOBBY;
		 Global.GameStarted = false;
	}

	void OnLeftRoom()
	{
		// Clearing the name lets the next room start with a fresh host-left check.
		m_lastMasterClientName = string.Empty;
		GameState = GameStates.OUT;
		Global.Lobby.ResetLobbySystem();
		Global.GameStarted = false;
	}
}
