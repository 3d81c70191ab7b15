/*
 * Wraps the Photon connection and room handling for one scene object. ConnectToServers picks the
 * server address from CurrentPhotonType, then either connects or switches to offline mode, and it
 * can also open a second Unity Network link to a room manager. CreateGame and ConnectToGame first
 * write the IsDev flag into the local player's custom properties, then create or join a room only
 * when a name check against the cached room list allows it. LaunchGame hides the room and tells
 * every client to load the gameplay scene through the NetworkLoadLevel component fetched in Awake.
 * After a Photon disconnect it retries a limited number of times, and each successful connection
 * resets the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectPhotonMaster : Photon.MonoBehaviour
{
	/// <summary>
	/// Caps the retries in OnDisconnectedFromPhoton; because OnConnectedToPhoton sets the counter
	/// back to zero, the cap applies to each outage separately.
	/// </summary>
	const int RECONNECT_MAX = 5;
	
	public enum PhotonType
	{
		PhotonCloud,
		PhotonNetwork,
		PhotonOffline,
	}

	public enum DisconnectionInfo
	{
		MATCH_NOT_STARTED_YET,
	}
	
	public PhotonType CurrentPhotonType;
	public bool UseExternServerManager = false;
    public bool IsDev = false;

	private NetworkLoadLevel m_levelLoader;
    private int m_reconnectionAttempts;

    public int NbMaxPlayerPerGame = 8;

	public string GamePlaySceneName = "GamePlay";
    public string PhotonMasterServerAdress = "192.168.1.100";
    public string RoomManagerAdress = string.Empty;
    public int PhotonCloudRoomManagerPort = 25002;
	public int PhotonNetworkRoomManagerPort = 25003;
    public string GameVersion = "GoDF Alpha 1.0.4c";

    void Awake()
    {
        Global.ConnectMaster = this;
        m_levelLoader = GetComponent<NetworkLoadLevel>();
    }

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

    public bool CreateGame()
    {
        return CreateGame(PhotonNetwork.player.name + "'s game");
    }
	
	public  bool CreateGame(string _name)
	{
        // Inside a room nothing is changed and the method returns false.
        if (PhotonNetwork.room == null)
        {
            if (!PhotonNetwork.player.customProperties.ContainsKey("IsDev"))
            {
                PhotonNetwork.player.customProperties.Add("IsDev", IsDev);
            }
            else
            {
                PhotonNetwork.player.customProperties["IsDev"] = IsDev;
            }

            List<string> lstName = new List<string>();
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            for (int i = 0; i < rooms.Length; i++)
            {
                lstName.Add(rooms[i].name);
            }

            // Uniqueness is checked only against Photon's cached room list, so a player named Ann
            // gets false if "Ann's game" is already listed.
            if (!lstName.Contains(_name))
            {
                PhotonNetwork.CreateRoom(_name, true, true, 8);
                return true;
            }
        }

        return false;
	}
	
	public void LaunchGame()
	{
        // A hidden room drops out of lobby room lists, so no new player finds the match once it
        // has started.
        PhotonNetwork.room.visible = false;

        // Clears the buffered RPCs in groups 0 and 1 before the load call, so players who join
        // later do not replay them.
        PhotonNetwork.RemoveRPCsInGroup(0);
        PhotonNetwork.RemoveRPCsInGroup(1);

        // The target is All, so the sender loads the scene too; LaunchGameLocally loads it without
        // any RPC.
        photonView.RPC("LoadLevel", PhotonTargets.All, GamePlaySceneName, 1, true);
	}
	
	public void LaunchGameLocally()
	{
		m_levelLoader.LoadLevel(GamePlaySceneName, 1, true);		
	}
	
	// Start Master Server connection
	public void ConnectToServers()
	{
        switch (CurrentPhotonType)
        {
            case PhotonType.PhotonCloud:
                PhotonNetwork.PhotonServerSettings.ServerAddress = "app-us.exitgamescloud.com";
                break;

            case PhotonType.PhotonNetwork:
                PhotonNetwork.PhotonServerSettings.ServerAddress = PhotonMasterServerAdress;
                PhotonNetwork.PhotonServerSettings.ServerPort = 5055;
                break;
        }

        // Offline mode never calls ConnectUsingSettings; Cloud and Network both connect with the
        // address set above.
        if (CurrentPhotonType != PhotonType.PhotonOffline)
        {
            PhotonNetwork.ConnectUsingSettings(GameVersion);
            PhotonNetwork.offlineMode = false;
        }
        else
        {
            PhotonNetwork.offlineMode = true;
        }

        PhotonNetwork.sendRate = PhotonNetwork.sendRateOnSerialize = 10;
		
		PhotonNetwork.networkingPeer.WarningSize = 100;

        // The room manager link is opened only when online and UseExternServerManager is set.
        if (CurrentPhotonType != PhotonType.PhotonOffline && UseExternServerManager)
		    ConnectToRoomManager();
	}
    
	// Start Room Manager connection
	public void ConnectToRoomManager()
	{
        // Cloud uses its own port and every other type uses PhotonNetworkRoomManagerPort, which
        // includes a direct call while offline.
        Network.Connect(RoomManagerAdress, CurrentPhotonType == PhotonType.PhotonCloud ? PhotonCloudRoomManagerPort : PhotonNetworkRoomManagerPort);
	}
	
	public bool IsPhotonOffline { get { return CurrentPhotonType == PhotonType.PhotonOffline; } }
	
	public bool IsServerManagerConnected
	{
		get
		{
            // Offline gives true; online without an extern manager gives true; otherwise it is
            // true only while Unity Network reports this peer as a client.
            return IsPhotonOffline ? true : !UseExternServerManager || Network.peerType == NetworkPeerType.Client;
		}
	}

    public bool ConnectToGame(RoomInfo _room)
    {
        return ConnectToGame(_room.name);
    }

	public bool ConnectToGame(string _roomName)
	{
        bool isAvailable = false;
		List<RoomInfo> availableGames = new List<RoomInfo>();
		availableGames.AddRange(PhotonNetwork.GetRoomList());


        if (!PhotonNetwork.player.customProperties.ContainsKey("IsDev"))
        {
            PhotonNetwork.player.customProperties.Add("IsDev", IsDev);
        }
        else
        {
            PhotonNetwork.player.customProperties["IsDev"] = IsDev;
        }

		// Joins only names found in the cached list; the return value says whether JoinRoom was
		// called, not whether the join succeeded.
		if(availableGames.FindIndex(obj => obj.name == _roomName) != -1)
		{
			isAvailable = true;
			PhotonNetwork.JoinRoom(_roomName);
		}
        
        return isAvailable;
	}
	
	public void LeaveGame()
	{
		PhotonNetwork.LeaveRoom();
	}
	
	void OnApplicationQuit()
	{
		PhotonNetwork.Disconnect();

        // The room manager link is closed only if one is open.
        if (Network.peerType != NetworkPeerType.Disconnected)
            Network.Disconnect(200);
	}

    void OnDisconnectedFromPhoton()
    {
        // Retries only after StatsManager reports the ships loaded; after five failed tries
        // further disconnects are ignored until a connection succeeds.
        if (StatsManager.PlayerShipsLoaded && m_reconnectionAttempts < RECONNECT_MAX)
        {
            ConnectToServers();
            m_reconnectionAttempts++;
        }
    }

    private void OnConnectedToPhoton()
    {
        m_reconnectionAttempts = 0;
    }

	public RoomInfo[] RefreshAvailableServers()
    {
		return PhotonNetwork.GetRoomList();
    }
}
