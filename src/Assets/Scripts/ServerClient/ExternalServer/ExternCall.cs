/*
 * Keeps a persistent object, registered as Global.ExternCallManager, that supplies the match list
 * to ServerBrowser. When UseExternServerManager is set, Update keeps retrying a Unity-networking
 * connection to an external room manager every m_waitingTime seconds while Photon is connected.
 * RequestServerList then sends an RPC to that server. Otherwise it builds Match objects from
 * Photon's room list, serialises them with ParseMatchList, and passes the string to
 * ServerBrowser.UpdateMatchList through SendServerListBack. In that mode, ServerBrowser must be
 * assigned before a request is made.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExternCall : MonoBehaviour {
	private ServerBrowser m_serverBrowser;
	private List<Match> m_matchList = new List<Match>();
	/// <summary>
	/// Seconds between reconnection attempts to the room manager.
	/// </summary>
	private float m_waitingTime = 5.0f;
	private float m_tryToConnectToRoomManagerTimer = 0.0f;
	private bool m_connectionEstablished = false;
	
	private RoomInfo[] m_hostData;
	
	void Awake() {
		// Survives scene loads so the connection state and the ServerBrowser reference persist.
		DontDestroyOnLoad(this);
		Global.ExternCallManager = this;
	}
	
	void Update(){
		if( Global.ConnectMaster.UseExternServerManager ){
			UpdateExternalServerManager();
		}else{
			UpdateInternalServerManager();
		}
	}
	
	//============================================================================================================
	//============================================================================================================
	// INTERNAL SERVER VIA UNITY PHOTON (BACKUP)
	
	void UpdateInternalServerManager(){}
	
	//============================================================================================================
	//============================================================================================================
	// EXTERNAL SERVER MANAGER VIA CSHARP
	
	void UpdateExternalServerManager(){
		if( PhotonNetwork.connected ){
			// Logs when a connected peer is seen while the flag is still false.
			if(!m_connectionEstablished && Network.peerType != NetworkPeerType.Disconnected){
				Debug.Log ("Connection Established with ServerListManager");
			}
			
			
			// In case we don't use photon with extern manager
			if( !Global.ConnectMaster.IsPhotonOffline ){
				// In case we're connected to Photon MasterServer but not the child Manager Server
				if(Network.peerType == NetworkPeerType.Disconnected && m_tryToConnectToRoomManagerTimer <= 0){
					Debug.Log ("Connection with ServerListManager was lost or not established yet, trying to connect.");
					Global.ConnectMaster.ConnectToRoomManager();
					m_tryToConnectToRoomManagerTimer = m_waitingTime;
				}else if(Network.peerType == NetworkPeerType.Disconnected && m_tryToConnectToRoomManagerTimer > 0){
					m_tryToConnectToRoomManagerTimer -= Time.deltaTime;	
				}
				
				// Recomputed every frame from the current peer state.
				m_connectionEstablished = (Network.peerType == NetworkPeerType.Disconnected) ? false : true;
			}
		}//:: if photon connected
	}
	
	void UpdateServerList(){
		// Rebuilds the list from scratch. Each room becomes a Match with the fixed map name
		// "Asteroids field" and default privacy, ranks, leavers and ping.
		m_matchList.Clear();
		m_hostData = RefreshAvailableServers();
		if(m_hostData != null){
			for(int i = 0; i < m_hostData.Length; ++i){
				m_matchList.Add( new Match(m_hostData[i].name, "Asteroids field", m_hostData[i].playerCount, m_hostData[i].maxPlayers));
			}
		}
	}
	
	//============================================================================================================
	//============================================================================================================
	// COMMUNICATION IMPLEMENTATION :: To be used everywhere
	
	public void RequestServerList(){
		if( Global.ConnectMaster.UseExternServerManager ){
			if(Network.peerType != NetworkPeerType.Disconnected){
				// The local player is sent so the server can address its reply. While
				// disconnected, the request is dropped without notice.
				networkView.RPC ("SendRequestServerList", RPCMode.Server, Network.player);
			}
		}else{ // In case we use backup server list resolver
			UpdateServerList();
			SendServerListBack( ParseMatchList() );
		}
	}
	public RoomInfo[] RefreshAvailableServers(){
		if(!PhotonNetwork.connected){
			// The room list is still requested when disconnected; the disconnection is only
			// logged.
			Debug.Log ("PhotonNetwork was disconnected");
		}
		return PhotonNetwork.GetRoomList();
	}
	
	/// <summary>
	/// Each match becomes nine ";"-separated fields, and matches are joined by "|" with no trailing
	/// separator. For example: "False;Room;Asteroids field;0;6000;True;2;8;0".
	/// </summary>
	private string ParseMatchList(){
		string returnvalue = string.Empty;
		
		for(int k=0; k < m_matchList.Count; k++){
			returnvalue += m_matchList[k].IsPrivate.ToString() + ";";
			returnvalue += m_matchList[k].ServerName.ToString() + ";";
			returnvalue += m_matchList[k].MapTerrain.ToString() + ";";
			returnvalue += m_matchList[k].MinRank.ToString() + ";";
			returnvalue += m_matchList[k].MaxRank.ToString() + ";";
			returnvalue += m_matchList[k].LeaversAllowed.ToString() + ";";
			returnvalue += m_matchList[k].PlayerCount.ToString() + ";";
			returnvalue += m_matchList[k].MaxPlayers.ToString() + ";";
			returnvalue += m_matchList[k].ServerPing.ToString();
			if( k < m_matchList.Count - 1 ){ returnvalue += "|"; }
		}
		
		return returnvalue;
	}
	
	[RPC]
	private void SendServerListBack( string _matchList ){
		// Marked as an RPC but also called directly in fallback mode; it needs m_serverBrowser to
		// be set.
		m_serverBrowser.UpdateMatchList( _matchList );
	}
	
    [RPC]
    private void SendRequestServerList(NetworkPlayer _player){
    }
	
	//============================================================================================================
	//============================================================================================================
	// Accessor
	
	public ServerBrowser ServerBrowser{
		get{
			return m_serverBrowser;
		}
		set{
			m_serverBrowser = value;
		}
	}
}
