// Stand-in for PhotonNetwork of Photon Unity Networking classic (Exit Games): offline, one machine, no socket; not the real PUN.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	const int MAX_VIEW_IDS = 1000;

	static readonly List<Room> s_rooms = new List<Room>();
	static readonly List<GameObject> s_instantiated = new List<GameObject>();
	static readonly Queue<Action> s_incoming = new Queue<Action>();
	static PhotonHandler s_handler;
	static Room s_room;
	static bool s_offlineMode;
	static int s_lastViewID;
	static int s_lastPlayerID;

	public static PhotonPlayer player { get; private set; }
	public static ConnectionState connectionState { get; private set; }
	public static ServerSettings PhotonServerSettings;
	public static NetworkingPeer networkingPeer;
	public static bool isMessageQueueRunning;
	public static int sendRate;
	public static int sendRateOnSerialize;

	static PhotonNetwork()
	{
		ResetOffline();
	}

	public static bool connected
	{
		get { return s_offlineMode || connectionState == ConnectionState.Connected; }
	}

	public static Room room
	{
		get { return s_room; }
	}

	// the first player in the room (its creator, or the one who stayed longest)
	public static PhotonPlayer masterClient
	{
		get { return s_room != null ? s_room.players[0] : s_offlineMode ? player : null; }
	}

	public static bool isMasterClient
	{
		get { return masterClient == player; }
	}

	public static bool isNonMasterClientInRoom
	{
		get { return !isMasterClient && s_room != null; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return s_room != null ? s_room.players.ToArray() : new PhotonPlayer[0]; }
	}

	public static double time
	{
		// This is local game time. PUN gives the Photon server's synchronized time in seconds, the
		// same on every client.
		get { return Time.time; }
	}

	// one machine: no round trip
	public static int GetPing()
	{
		return 0;
	}

	public static RoomInfo[] GetRoomList()
	{
		if (!connected) return new RoomInfo[0];
		return s_rooms.FindAll(r => r.visible).ConvertAll<RoomInfo>(r => r).ToArray();
	}

	// offline mode answers at once, as PUN does; a connection answers on a later frame
	public static bool offlineMode
	{
		get { return s_offlineMode; }
		set
		{
			if (value == s_offlineMode) return;
			if (value && connectionState != ConnectionState.Disconnected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			LeftRoomCleanup();
			s_offlineMode = value;
			if (value) SendToAll("OnConnectedToPhoton", null);
		}
	}

	public static void ConnectUsingSettings(string _gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionState);
			return;
		}
		connectionState = ConnectionState.Connecting;
		Receive(delegate
		{
			connectionState = ConnectionState.Connected;
			SendToAll("OnConnectedToPhoton", null);
			SendToAll("OnJoinedLobby", null);
		});
	}

	public static void Disconnect()
	{
		if (!s_offlineMode && connectionState == ConnectionState.Disconnected) return;
		if (!s_offlineMode) connectionState = ConnectionState.Disconnecting;
		Receive(delegate
		{
			LeftRoomCleanup();
			s_offlineMode = false;
			connectionState = ConnectionState.Disconnected;
			SendToAll("OnDisconnectedFromPhoton", null);
		});
	}

	public static void CreateRoom(string _roomName, bool _isVisible, bool _isOpen, int _maxPlayers)
	{
		Receive(delegate
		{
			if (s_rooms.Exists(r => r.name == _roomName))
			{
				SendToAll("OnPhotonCreateRoomFailed", null);
				return;
			}
			Room created = new Room(_roomName, _isVisible, _isOpen, _maxPlayers);
			if (!s_offlineMode) s_rooms.Add(created);
			Enter(created);
			SendToAll("OnCreatedRoom", null);
			SendToAll("OnJoinedRoom", null);
		});
	}

	public static void JoinRoom(string _roomName)
	{
		Receive(delegate
		{
			Room listed = s_rooms.Find(r => r.name == _roomName);
			if (listed == null || !listed.open || (listed.maxPlayers > 0 && listed.playerCount >= listed.maxPlayers))
			{
				SendToAll("OnPhotonJoinRoomFailed", null);
				return;
			}
			Enter(listed);
			SendToAll("OnJoinedRoom", null);
		});
	}

	public static void LeaveRoom()
	{
		Receive(delegate
		{
			LeftRoomCleanup();
			SendToAll("OnLeftRoom", null);
		});
	}

	public static GameObject Instantiate(string _prefabName, Vector3 _position, Quaternion _rotation, int _group, object[] _data)
	{
		// This stub instantiates even outside a room. PUN refuses unless the client is in a room
		// or in offline mode, and then returns null.
		return DoInstantiate(_prefabName, _position, _rotation, _group, _data, player);
	}

	public static GameObject InstantiateSceneObject(string _prefabName, Vector3 _position, Quaternion _rotation, int _group, object[] _data)
	{
		return DoInstantiate(_prefabName, _position, _rotation, _group, _data, null);
	}

	public static PhotonViewID AllocateViewID()
	{
		return NewViewID(player);
	}

	public static void Destroy(PhotonView _view)
	{
		// The object is only removed on this machine. PUN also tells the other clients in the room
		// to destroy it.
		s_instantiated.Remove(_view.gameObject);
		Object.Destroy(_view.gameObject);
	}

	public static void DestroyPlayerObjects(PhotonPlayer _player)
	{
		foreach (GameObject go in s_instantiated.ToArray())
		{
			PhotonView view = go != null ? go.GetComponent<PhotonView>() : null;
			if (go != null && (view == null || view.owner != _player)) continue;
			s_instantiated.Remove(go);
			if (go != null) Object.Destroy(go);
		}
	}

	// buffered RPCs are kept only for players who join later, and none joins this machine
	public static void RemoveRPCs(PhotonPlayer _player)
	{
	}

	/// <summary>
	/// The body is empty. PUN removes the group's buffered RPCs from the server.
	/// </summary>
	public static void RemoveRPCsInGroup(int _group)
	{
	}

	// no prefab cache: Resources.Load is asked at each Instantiate
	public static void ClearInstantiationCache()
	{
	}

	// host: a player of another machine joins the current room (OnPhotonPlayerConnected on delivery)
	public static PhotonPlayer AddRemotePlayer(string _name)
	{
		PhotonPlayer remote = new PhotonPlayer(++s_lastPlayerID, _name, false);
		Receive(delegate
		{
			s_room.players.Add(remote);
			SendToAll("OnPhotonPlayerConnected", remote);
		});
		return remote;
	}

	// host: that player leaves the room (OnPhotonPlayerDisconnected, OnMasterClientSwitched if it was the master)
	public static void RemoveRemotePlayer(PhotonPlayer _remote)
	{
		Receive(delegate
		{
			bool wasMaster = _remote.isMasterClient;
			s_room.players.Remove(_remote);
			SendToAll("OnPhotonPlayerDisconnected", _remote);
			if (wasMaster) SendToAll("OnMasterClientSwitched", null);
		});
	}

	// host: back to the state of a fresh start (no connection, rooms, players, queued events or settings)
	public static void ResetOffline()
	{
		s_rooms.Clear();
		s_instantiated.Clear();
		s_incoming.Clear();
		s_handler = null;
		s_room = null;
		s_offlineMode = false;
		s_lastViewID = 0;
		s_lastPlayerID = 1;
		player = new PhotonPlayer(1, string.Empty, true);
		connectionState = ConnectionState.Disconnected;
		PhotonServerSettings = new ServerSettings();
		networkingPeer = new NetworkingPeer();
		isMessageQueueRunning = true;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	// the events queued so far, while the message queue runs (PhotonHandler calls it each frame)
	internal static void DispatchIncoming()
	{
		for (int n = s_incoming.Count; n > 0 && isMessageQueueRunning; n--) s_incoming.Dequeue()();
	}

	static void Receive(Action _event)
	{
		if (s_offlineMode)
		{
			_event();
			return;
		}
		s_incoming.Enqueue(_event);
		if (s_handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(go);
			s_handler = go.AddComponent<PhotonHandler>();
		}
	}

	static void Enter(Room _room)
	{
		_room.players.Add(player);
		s_room = _room;
	}

	// leaving a room destroys what was network-instantiated in it, as PUN's auto clean-up does
	static void LeftRoomCleanup()
	{
		if (s_room == null) return;
		s_room.players.Remove(player);
		if (s_room.playerCount == 0) s_rooms.Remove(s_room);
		s_room = null;
		foreach (GameObject go in s_instantiated)
			if (go != null) Object.Destroy(go);
		s_instantiated.Clear();
	}

	static PhotonViewID NewViewID(PhotonPlayer _owner)
	{
		// One counter is shared by every owner and is never wrapped, unlike PUN, which counts per
		// player from 1 below MAX_VIEW_IDS. For example, owner 1 after two earlier IDs of any
		// owner gets 1003.
		return new PhotonViewID((_owner != null ? _owner.ID * MAX_VIEW_IDS : 0) + ++s_lastViewID, _owner);
	}

	static GameObject DoInstantiate(string _prefabName, Vector3 _position, Quaternion _rotation, int _group, object[] _data, PhotonPlayer _owner)
	{
		GameObject prefab = Resources.Load(_prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + _prefabName + "\" in Resources");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, _position, _rotation);
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>())
		{
			view.viewID = NewViewID(_owner);
			view.group = _group;
			view.instantiationData = _data;
		}
		s_instantiated.Add(go);
		return go;
	}

	// PUN callbacks go to every live GameObject
	static void SendToAll(string _message, object _arg)
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
		{
			if (go == null) continue;
			if (_arg == null) go.SendMessage(_message, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(_message, _arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
