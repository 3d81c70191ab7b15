///*********************************************************
/// The lobby SYSTEM acts as a central hub for all NetworkPlayers
/// to keep track of other NetworkPlayers and sync information.
/// The lobby keep a list of current players, their ready status
/// and choices being set in the lobby
///*********************************************************

using UnityEngine;

public class LobbySystem : Photon.MonoBehaviour
{   
	private const float X_LOBBYSLOT_OFFSET = 1.0f;
	private const float Y_LOBBYSLOT_OFFSET = 1.3f;

	/// <summary>
	/// Resource path of the prefab loaded in Start and instantiated for each player.
	/// </summary>
	private const string PATH_PLAYERSYSTEM =  "_Network/PlayerSystem";
	public bool InRoom = false;
	/*****************************/

    private GameObject  	m_playerSystemPrefab;
    private LobbyMenu   	m_lobbyMenu;
    private Transform   	m_playerSystemStorage;
    private PlayerSystem 	m_offlinePlayerSystem;
    private PlayerSystem  	m_localPlayerSystem;
	/// <summary>
	/// Sized to the slot count; the first m_connectedPlayerCount entries are filled without gaps,
	/// and RemovePlayer shifts later entries down to keep it that way.
	/// </summary>
	private PlayerSystem[] 	m_connectedPlayers;
    private int         	m_connectedPlayerCount;
    private int         	m_readyPlayerCount;
	
    private LobbySlot[] 	m_lobbySlots;
    private bool         	m_lobbyWasActive =  false;

	/// <summary>
	/// Both strings hold one "True"/"False" per slot, separated by ';'. The server string is the
	/// latest state produced or received, the local string is what was last applied to the slots,
	/// and Update applies the server string when they differ.
	/// </summary>
	private string m_localSlotsReady =  string.Empty;
	private string m_serverSlotsReady =  string.Empty;

	private bool m_gameIsStarting = false;
    public float StartingMatchTime =  3.0f;
	private float m_gameStartTime = 0.0f;

	/// <summary>
	/// Makes sure drone ships are requested only on the first frame the lobby is shown.
	/// </summary>
	private bool m_lobbyFirstLoading =  true;

	private float m_updateReadyTimer =  0.0f;
	private const float READY_SYNC_RATE =  0.5f;
	/*********************************/

	void Awake()
	{
		ConnectedShipList.LoadLevelEventReceivers.Add(transform);

		// The lobby object survives scene loads, so the player list persists into GamePlay and
		// back.
		DontDestroyOnLoad(this);

		photonView.group = 3;

		// A child named "Players" must exist; it is exposed as PlayerSystemStorage.
		m_playerSystemStorage = transform.Find("Players").transform;

        GameObject networkEntity =  GameObject.Find("NetworkEntity");
        if (networkEntity)
            m_offlinePlayerSystem =  networkEntity.GetComponent<PlayerSystem>();

		// Registers the instance that GameStatusManager resets through Global.Lobby on leaving a
		// room.
		Global.Lobby = this;
	}
	
	// Use this for initialization
	void Start ()
	{	
		m_playerSystemPrefab = (GameObject)Resources.Load(PATH_PLAYERSYSTEM);
	}
    /*********************************/

    public void InitLobbySlots(LobbySlot[] _slots)
	{
		// The arrays are allocated only on the first call, using that call's slot count, and
		// reused afterwards. Each slot is stored at its SlotID, so the IDs must cover 0 to n-1.
		// The ready string is rebuilt as all false, for example "False;False;False" for 3 slots.
		m_serverSlotsReady  =  string.Empty;

		Debug.Log("InitLobbySLot");
		int lenght =  _slots.Length;

		if (m_lobbySlots ==  null)
			m_lobbySlots =  new LobbySlot[lenght];
		if (m_connectedPlayers ==  null)
			m_connectedPlayers =  new PlayerSystem[lenght];

		for (int i = 0 ; i < _slots.Length ; i++)
		{
			int id =  _slots[i].SlotID;

			m_lobbySlots[id] =  _slots[i];
			m_serverSlotsReady +=  "False";

			if (i < lenght-1)
				m_serverSlotsReady +=  ";";
		}
	}

	// Reset the lobby in its original position
	public void ResetLobbySystem()
	{
		Debug.Log("Reset Lobby");
		m_gameIsStarting =  false;

		// The arrays must already exist from InitLobbySlots. Slots nulled after GamePlay loads are
		// skipped here.
		for (int i = 0 ;i < m_lobbySlots.Length ; i++)
		{
			if (m_lobbySlots[i] !=  null)
				m_lobbySlots[i].ResetSlot();
			m_connectedPlayers[i] =  null;
		}

		m_localPlayerSystem =  null;
		m_readyPlayerCount =  0;
		m_connectedPlayerCount =  0;

		m_updateReadyTimer =  0.0f;
	}

    void Update()
    {
		if (m_lobbyMenu && m_lobbyMenu.LobbyElements.gameObject.activeInHierarchy)
        {       
			if (m_gameIsStarting == true)
			{				
				// Photon's shared server time and the start time from the RPC keep every client's
				// countdown in step. With 3 s and a start at 100.0, time 101.4 leaves 1.6 and
				// shows "1", because the int cast truncates.
				float timeBeforeStart =  (float)(StartingMatchTime - (PhotonNetwork.time-m_gameStartTime));
				timeBeforeStart = Mathf.Clamp(timeBeforeStart, 0.0f, StartingMatchTime);
				Global.Loading.Text =  "Game is about to start in\n" + string.Format("{0:0}", ((int)timeBeforeStart).ToString());
				// Each client launches the game itself once its own countdown reaches zero.
				if (timeBeforeStart <= 0.0f)
				{
					m_gameIsStarting =  false;
					Global.Loading.Text =  "Loading scene";
					Global.ConnectMaster.LaunchGameLocally();
				}
			}

			if (m_lobbyFirstLoading ==  true)
			{
				StartCoroutine(DatabaseManager.RequestDroneShipsCoroutine());
				m_lobbyFirstLoading =  false;
			}

			// The timer counts up to 0.5 s and then checks every frame until UpdateReadySlot
			// resets it, which happens only when the ready strings differ.
			if (m_updateReadyTimer < READY_SYNC_RATE)
			{
				m_updateReadyTimer +=  Time.deltaTime;
			}
			else if (m_updateReadyTimer >= READY_SYNC_RATE)
			{
				if (m_localSlotsReady !=  m_serverSlotsReady)
					UpdateReadySlot();
			}

			// Ship changes made to the offline player system found on NetworkEntity are copied to
			// the networked local one.
			if (m_offlinePlayerSystem.IsPartsHaveChanged)
			{
				SyncOfflinePS();
			}
		}
		else if (m_lobbyMenu && m_lobbyWasActive)
		{
		    m_lobbyWasActive =  false;
		}
    }
    /*********************************/

	private void SyncOfflinePS()
	{
		// If either system is missing, the change flag stays set and the copy is retried next
		// frame.
		if (m_localPlayerSystem && m_offlinePlayerSystem)
		{
			m_localPlayerSystem.ChosenShipsIndex =  m_offlinePlayerSystem.ChosenShipsIndex;
			m_localPlayerSystem.PlayerShipsHangar =  m_offlinePlayerSystem.PlayerShipsHangar;
			m_localPlayerSystem.SyncPlayerSystemParts();

			m_offlinePlayerSystem.IsPartsHaveChanged =  false;
		}
	}

	private void UpdateReadySlot()
	{
		if (m_serverSlotsReady != string.Empty)
		{
			// The string needs at least one entry per slot; bool.Parse reads the "True"/"False"
			// text written by ConvertSlotsReady2String.
			string[] lobbySlotsReady =  m_serverSlotsReady.Split(';');
			for (int i = 0 ; i < m_lobbySlots.Length ; i++)
			{
				m_lobbySlots[i].PlayerIsReady =  bool.Parse(lobbySlotsReady[i]);
			}
			m_localSlotsReady =  m_serverSlotsReady;
		}

		// The timer resets even when there is no server string yet, so the next check waits
		// another 0.5 s.
		m_updateReadyTimer =  0.0f;
	}
    /*********************************/

	public void ShowMessage(string _message, Color _color)
    {
        m_lobbyMenu.ShowMessage(_message, _color);
    }

    public void ReadyLocalPlayer(int _slotID, bool _ready)
    {
        m_lobbySlots[_slotID].PlayerIsReady = _ready;
    }
    /*********************************/

    public void AddPlayerToConnectedPlayer(PlayerSystem _newPlayer)
    {
        // Appends at the next free index; the array holds as many entries as there are lobby
        // slots.
        m_connectedPlayers[m_connectedPlayerCount] = _newPlayer;
        m_connectedPlayerCount++;
    }

    /// <summary>
    /// Sends the new player the slot owners first, then the ready states.
    /// </summary>
    public void SyncSlotToNewPlayer(PhotonPlayer _player)
    {
        string slotsString = ConvertNetworkPlayerIDArray2String();
        
		photonView.RPC("SyncSlotToEveryoneRPC", _player, slotsString);

		SyncSlotReadyToNewPlayer(_player);
    }

    private void SyncSlotToEveryone()
    {
        string slotsString = ConvertNetworkPlayerIDArray2String();

		photonView.RPC("SyncSlotToEveryoneRPC", PhotonTargets.Others, slotsString);
    }

    private void SyncInfoToNewPlayer(PhotonPlayer _player)
	{
        Debug.Log("SyncInfoToNewPlayer");

		for (int i = 0 ; i < m_connectedPlayerCount ; i++)
		{
			// Skips the new player's own system, since that player already has it.
			if (m_connectedPlayers[i].TheOwner != _player)
            	m_connectedPlayers[i].SyncPlayerSystemToNewPlayer(_player);
		}
	}

    private void SyncSlotReadyToNewPlayer(PhotonPlayer _player)
    {
        string boolString = ConvertSlotsReady2String();

		photonView.RPC("SyncSlotReadyToClientsRPC", _player, boolString);
    }

    private void SyncSlotReadyToClients()
    {
        string boolString = ConvertSlotsReady2String();
		// The master stores its own string too, so its Update applies the same state as the
		// clients.
		m_serverSlotsReady =  boolString;
		
		photonView.RPC("SyncSlotReadyToClientsRPC", PhotonTargets.Others, boolString);
    }
    /*********************************/

    private PlayerSystem RemovePlayer( PhotonPlayer _player)
	{
		PlayerSystem removedPlayer =  null;

		bool isRemoved =  false;

        // Once the player is found, each later entry moves down one place and the last is cleared.
        // Removing B from [A,B,C] gives [A,C,null] with a count of 2.
        for (int i = 0; i < m_connectedPlayerCount; i++)
        {
			if (m_connectedPlayers[i].TheOwner == _player)
			{
				removedPlayer =  m_connectedPlayers[i];
				isRemoved =  true;

				// Frees the player's slot and, if they were ready, lowers the ready count.
				if (m_connectedPlayers[i].LobbySlot != -1)
				{
					if (m_lobbySlots[m_connectedPlayers[i].LobbySlot])
						m_lobbySlots[m_connectedPlayers[i].LobbySlot].ResetSlot();
					if (m_connectedPlayers[i].IsReady == true)
						m_readyPlayerCount--;
				}
			}

			if (isRemoved && i < m_connectedPlayerCount-1)
				m_connectedPlayers[i] = m_connectedPlayers[i+1];
        }

		if (isRemoved)
		{
			m_connectedPlayers[m_connectedPlayerCount-1] = null;
			m_connectedPlayerCount--;
		}

		return removedPlayer;
	}

    public PlayerSystem GetPlayerSystemFromNetworkPlayer(int _id)
	{
		PlayerSystem tmpPlayer =  null;

        if (m_connectedPlayerCount > 0)
        {
            for (int i = 0; i < m_connectedPlayerCount; i++)
            {
                if (m_connectedPlayers[i] != null && m_connectedPlayers[i].TheOwner.ID == _id)
                {
                    tmpPlayer = m_connectedPlayers[i];
                    // Setting i to the count ends the loop at the first match.
                    i = m_connectedPlayerCount;
                }
            }
        }

		return tmpPlayer;
	}

    private void ResetAllPlayerReady()
    {
		// Non-master clients also switch their ready button back off.
		if (PhotonNetwork.isNonMasterClientInRoom)
        	m_lobbyMenu.ReadyButton.ChangeReadiness(false);
		
        m_readyPlayerCount =  0;
        // The loop runs over the full array and indexes the slots with the same i, so both arrays
        // must have the same length.
        for (int i = 0; i < m_connectedPlayers.Length; i++)
        {
            if (m_connectedPlayers[i] != null)
                m_connectedPlayers[i].ResetReady();
			m_lobbySlots[i].PlayerIsReady =  false;
        }
    }

    public void PlacePlayersBackIntoSlots()
    {
        for (int i = 0; i < m_connectedPlayerCount; i++)
        {
            m_lobbySlots[m_connectedPlayers[i].LobbySlot].SetSlot(m_connectedPlayers[i]);
        }
    }
    /*********************************/

    public void StartLaunchGame()
    {
        // Hiding the room stops new joins during the countdown; a join that happens anyway cancels
        // the start in OnPhotonPlayerConnected.
        PhotonNetwork.room.visible = false;
		// Every client receives the master's server time as the shared start point.
		photonView.RPC("StartLaunchGameRPC", PhotonTargets.All, (float)PhotonNetwork.time);
    }
    /*********************************/

    #region RPCs

    [RPC]
	public void RequestPlayerSlot(PhotonPlayer _player, int _slotID)
    {
        // Only the master allocates slots, and a slot is granted only if it is free. The player's
        // previous slot is released first.
        if (PhotonNetwork.isMasterClient)
        {
            PlayerSystem playerSystem = GetPlayerSystemFromNetworkPlayer(_player.ID);
            if (playerSystem && m_lobbySlots[_slotID].SlotPlayerSystem ==  null)
            {
 
                if (playerSystem.LobbySlot != -1)
                {
                    m_lobbySlots[playerSystem.LobbySlot].ResetSlot();
                }

                playerSystem.LobbySlot = _slotID;
				// The first half of the slots is team 1 and the second half team 2; with 8 slots,
				// 0-3 are team 1 and 4-7 are team 2.
				if (_slotID <  m_connectedPlayers.Length/2)
					playerSystem.TeamID = 1;
				else
					playerSystem.TeamID = 2;

				if (playerSystem == m_localPlayerSystem)
					Global.LocalPlayerSystem.TeamID =  playerSystem.TeamID;

                m_lobbySlots[_slotID].SetSlot(playerSystem);

				playerSystem.photonView.RPC("ConfirmSlotAttribution", PhotonTargets.Others, _slotID, true);
            }

            // State is broadcast even when the request is refused, so the requester sees the
            // current slots.
            SyncSlotToEveryone();
        }
    }

    [RPC]
	protected void SyncSlotToEveryoneRPC(string _slots)
    {
        // The string has one entry per slot holding an owner's Photon ID, or empty for a free
        // slot; player 3 in slot 0 and player 5 in slot 2 of 4 slots gives "3;;5;".
        string[] strIDArray = ConvertString2NetworkPlayerID(_slots);

        // A string whose slot count differs from the local one is ignored completely.
        if (strIDArray.Length == m_lobbySlots.Length)
        {
            for (int i = 0; i < m_lobbySlots.Length; i++)
            {
                if (strIDArray[i] != string.Empty)
                {
                    PlayerSystem playerSystem = GetPlayerSystemFromNetworkPlayer(int.Parse(strIDArray[i]));
                    if (playerSystem != null)
					{
						if (i <  m_connectedPlayers.Length/2)
							playerSystem.TeamID = 1;
						else
							playerSystem.TeamID = 2;
						if (playerSystem ==  m_localPlayerSystem)
							Global.LocalPlayerSystem.TeamID =  playerSystem.TeamID;
                    	m_lobbySlots[i].SetSlot(playerSystem);
					}
                }
                else if (m_lobbySlots[i].SlotPlayerSystem != null || m_lobbySlots[i].Name != "Available")
                {
                    m_lobbySlots[i].ResetSlot();
                }
            }
        }
    }

    [RPC]
	protected void SetPlayerReady(PhotonPlayer _player, bool _isReady)
    {
        PlayerSystem playerSystem = GetPlayerSystemFromNetworkPlayer(_player.ID);
        if (playerSystem)
        {
            m_lobbySlots[playerSystem.LobbySlot].PlayerIsReady = _isReady;

            // The ready count changes only on a real transition, comparing against IsReady before
            // SendReady updates it, so a repeated value is not counted twice.
            if (playerSystem.IsReady == false && _isReady == true)
            {
                m_readyPlayerCount++;
            }
            else if (playerSystem.IsReady == true && _isReady == false)
            {
                m_readyPlayerCount--;
            }

			 playerSystem.photonView.RPC("SendReady", PhotonTargets.All, _isReady);

            SyncSlotReadyToClients();
        }
    }

    [RPC]
	protected void SyncSlotReadyToClientsRPC(string _readySlotsString)
    {
		Debug.Log("Synched");
        // Only stored here; Update applies it to the slots after its throttle.
        m_serverSlotsReady =  _readySlotsString;
    }

    [RPC]
	protected void DisconnectPlayer(PhotonPlayer _player)
	{
        // Every client drops the player from its own list, but only the master removes their RPCs
        // and network objects.
        PlayerSystem playerToDestroy = RemovePlayer(_player);

        if(PhotonNetwork.isMasterClient && playerToDestroy)
        {
            PhotonNetwork.RemoveRPCs(_player);
            PhotonNetwork.DestroyPlayerObjects(_player);

			if (playerToDestroy.photonView.owner ==  PhotonNetwork.player)
            	PhotonNetwork.Destroy(playerToDestroy.photonView);
        }
	}

    [RPC]
	protected void CreateNewPlayerSystem(PhotonPlayer _player, PhotonViewID _viewID = null)
	{
        // The player index comes from the Photon ID minus one, and the spawn point is chosen by
        // how many players are connected so far.
        int playerIndex =  _player.ID-1;

        Transform newPlayerSystem =  (Transform)Instantiate(m_playerSystemPrefab.transform, SpawnScript.PlayerStartingPos[m_connectedPlayerCount], SpawnScript.PlayerStartingRotation[m_connectedPlayerCount]);
        if (PhotonNetwork.isMasterClient)
        {
            if (newPlayerSystem)
            {
                // The master allocates the view ID and forwards it, so every copy of this player
                // system shares one ID; other clients use the ID they receive.
                PhotonViewID viewID =  PhotonNetwork.AllocateViewID();
                newPlayerSystem.GetComponent<PlayerSystem>().photonView.viewID =  viewID;
                
				photonView.RPC("CreateNewPlayerSystem", PhotonTargets.Others, _player, viewID);
                newPlayerSystem.GetComponent<PlayerSystem>().SetPlayerSystem(_player, playerIndex);
            }
            else
			{
				Debug.LogError("Could not create PlayerSystem for player " + _player.ID);
			}
        }
        else
        {
            if (newPlayerSystem)
            {
                newPlayerSystem.GetComponent<PlayerSystem>().photonView.viewID =  _viewID;
                Debug.Log(_player + " " + newPlayerSystem.GetComponent<PlayerSystem>().photonView.viewID);
                newPlayerSystem.GetComponent<PlayerSystem>().SetPlayerSystem(_player, playerIndex);
            }
        }
    }

    [RPC]
	protected void StartLaunchGameRPC(float _time)
	{  
		Global.Loading.Show(string.Empty);
        m_gameIsStarting =  true;
		m_gameStartTime =  _time;
        // The chosen ships are saved when the countdown starts, on every client.
        m_localPlayerSystem.SaveLastUsedShips();
	}
    /*********************************/

	#endregion
	#region Native Methods


	void OnJoinedRoom()
	{
        Debug.Log("Connected to Server");
		InRoom =  true;
	}

	void OnLeftRoom()
	{
		InRoom =  false;
        Debug.Log("LeftRoom");
	}

	void OnCreatedRoom()
	{
        Debug.Log("Server initialized and ready");
        CreateNewPlayerSystem(PhotonNetwork.player);
		InRoom =  true;
	}

	void OnPhotonPlayerConnected(PhotonPlayer _player)
    {
		// A join during the countdown cancels the start and, on the master, makes the room visible
		// again.
		if (m_gameIsStarting == true)
		{
			m_gameIsStarting =  false;
			Global.Loading.Hide();
            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.room.visible = true;
		}
	
        if (PhotonNetwork.isMasterClient)
        {
            // The new player is first told to build a system for each existing player with its
            // current view ID. Their own system is then created, which the RPC in
            // CreateNewPlayerSystem also sends to them, before existing player data is synced.
            for (int i = 0; i < m_connectedPlayerCount; i++)
            {
				photonView.RPC("CreateNewPlayerSystem", _player, m_connectedPlayers[i].TheOwner, m_connectedPlayers[i].photonView.viewID);
			}
            CreateNewPlayerSystem(_player);
            SyncInfoToNewPlayer(_player);
        }
    }

	void OnPhotonPlayerDisconnected(PhotonPlayer _player)
	{
		string message =  _player + " has disconnected.";
        m_lobbyMenu.SendChatMessage(message, _player.name, 3, 0);

        DisconnectPlayer(_player);
	}

	void OnDisconnectedFromServer(NetworkDisconnection _info)
	{	
		if (PhotonNetwork.isMasterClient)
			Debug.Log("Local server connection disconntected");
		else if (_info ==  NetworkDisconnection.LostConnection)
			Debug.Log("Lost connection to the server");
		else
			Debug.Log("Successfully disconnected from the server");
	}

	void OnNetworkLoadedLevel()
	{
		if (Application.loadedLevelName ==  "GamePlay")
		{
			// On entering GamePlay, readiness is cleared and slot references are dropped, and the
			// arrays keep their length for the next InitLobbySlots call.
			ResetAllPlayerReady();
			for (int i = 0 ; i < m_lobbySlots.Length ; i++)
			{
				m_lobbySlots[i] =  null;
			}
		}
	}

    void OnLevelWasLoaded()
    {   
		// The lobby menu is looked up again whenever a scene with "Menus" in its name loads.
		if (Application.loadedLevelName.Contains("Menus"))
		{
        	m_lobbyMenu = (LobbyMenu)FindObjectOfType(typeof(LobbyMenu));
		}
    }
    /*********************************/

	#endregion
	#region Accessors

    public PlayerSystem LocalPlayerSystem   { get { return m_localPlayerSystem; } set { m_localPlayerSystem =  value; } }

    public int              ReadyPlayerCount        { get { return m_readyPlayerCount; } }
	public PlayerSystem[]	ConnectedPlayers		{ get { return m_connectedPlayers; } }
	public int              ConnectedPlayerCount    { get { return m_connectedPlayerCount; } }
    public Transform        PlayerSystemStorage     { get { return m_playerSystemStorage; } }
    /// <summary>
    /// True once every player in Photon's player list has a PlayerSystem registered here.
    /// </summary>
    public bool             InRoomAndReady { get { return InRoom && ConnectedPlayerCount == PhotonNetwork.playerList.Length; } }
    public LobbySlot[]      PlayerLobbySlot        { get { return m_lobbySlots; } }

    public void             SetLobbyChat(LobbyChat _chat)   { m_lobbyMenu.SetLobbyChat(_chat); }
    public LobbyMenu        LobbyVisual       { get { return m_lobbyMenu; } }
    /*********************************/

	#endregion

	#region Toolbox Methods

    private string ConvertNetworkPlayerIDArray2String()
    {
        string id = string.Empty;
        for (int i = 0; i < m_lobbySlots.Length; i++)
        {
			// A free slot adds nothing, leaving an empty entry between separators.
			if (m_lobbySlots[i].SlotPlayerSystem)
            	id += m_lobbySlots[i].SlotPlayerSystem.TheOwner.ID;
            if (i < m_lobbySlots.Length - 1)
            {
                id += ";";
            }
        }
        return id;
    }

    private string[] ConvertString2NetworkPlayerID(string _slots)
    {
        string[] idArray = _slots.Split(';');
        string[] idArrayTmp = new string[idArray.Length];
        for (int i = 0; i < idArray.Length; i++)
        {
            // Returns a copy of the split entries; empty strings mark free slots.
            idArrayTmp[i] = idArray[i];
        }

        return idArrayTmp;
    }

    private string ConvertSlotsReady2String()
    {
        string lobbySlotString = string.Empty;
        for (int i = 0; i < m_lobbySlots.Length; i++)
        {
            // Appending a bool writes "True" or "False", which UpdateReadySlot reads back with
            // bool.Parse.
            lobbySlotString += m_lobbySlots[i].PlayerIsReady;
            if (i < m_lobbySlots.Length-1)
            {
                lobbySlotString += ";";
            }
        }
        return lobbySlotString;
    }

	#endregion
}
