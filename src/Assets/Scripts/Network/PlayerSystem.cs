/*
 * Holds one player's identity, ship hangar and lobby state, and keeps copies of it in step across
 * Photon clients. The owning client packs its hangar into a delimited string with
 * ShipsInfoToString and sends it by RPC, along with its name, chosen ship indices, lobby slot and
 * database ID. Receivers rebuild the list through SyncShips and StringToShipInfoArray, then
 * refresh the lobby slot display. A non-multiplayer instance registers as the local player system
 * and survives scene loads. When the networked instance starts, it copies its hangar from the
 * instance found on the NetworkEntity object. Control settings are forwarded to the attached
 * ShipControls.
 */
using UnityEngine;

public class PlayerSystem : Photon.MonoBehaviour
{
	private const string PATH_SHIP = "_Ships/Ship";

	public bool FirstLoading = true;
	public Color[] PlayerColors = new Color[8];
	private LobbySystem m_lobby;
	private Vector3 m_color;
	private string m_name = "Player";
	private int m_userDatabaseID = -1;
	private bool m_ready = false;
	private PhotonPlayer m_owner;
	private int m_teamID = 0;
	private int m_lobbySlotID = -1;
	private int m_playerNumber = -1;
	private Ship m_playerCurrentShip;
	/// <summary>
	/// Indices into m_shipsInfo of the two ships taken into a match, where -1 means none chosen;
	/// RemoveShipAt and ConvertShipIDToChosenShip keep them in step with the list.
	/// </summary>
	private int[] m_chosenShipsIndex = new int[]{-1,-1};
	public int MaxShipInHangar = 2;
	private System.Collections.Generic.List<ShipInfo> m_shipsInfo			= new System.Collections.Generic.List<ShipInfo>();
	private Ship[] m_playerShips = new Ship[3];
	private int m_nbDestroyedShips = 0;
	protected Vector3 m_startPosition;
	protected Quaternion m_startRotation;
	private ControlsInput.ControllerType m_controller 		= ControlsInput.ControllerType.MOUSE;
	private bool m_invertedAxis = false;
	private bool m_mouseStickMode = false;
	private ShipControls m_shipControls;
	private bool m_partsHaveChanged = false;
	public bool MultiplayerPlayerSystem;

	Rect pingRec = new Rect(10,10,100,20);


	private void Awake()
	{
		// Awake runs inside Instantiate, before any caller can reach SetPlayerSystem, so this
		// check sees the serialized MultiplayerPlayerSystem value rather than the true that
		// SetPlayerSystem sets later.
		DontDestroyOnLoad(this);
		if(!MultiplayerPlayerSystem)
			Global.LocalPlayerSystem = this;
	}

	// Use this for initialization
	void Start () {
		m_shipControls = this.GetComponent<ShipControls>();

		if(MultiplayerPlayerSystem){
			m_lobby = Global.Lobby;

			// TheOwner must be set, as SetPlayerSystem does, before Start runs; while it is null
			// the comparison fails and this instance is treated as a remote copy.
			if(PhotonNetwork.player == TheOwner){
				ConnectedShipList.LocalPlayer = this;
				PlayerSystem lobbyPlayerSystem = null;
				GameObject networkEntity = GameObject.Find("NetworkEntity");
				if(networkEntity)
				{
					lobbyPlayerSystem = networkEntity.GetComponent<PlayerSystem>();
					if(lobbyPlayerSystem)
					{
						m_userDatabaseID = lobbyPlayerSystem.UserDatabaseID;
						name = "player"+m_playerNumber;
						PlayerName = lobbyPlayerSystem.PlayerName;
						// These assignments share the lobby instance's List and array objects
						// instead of copying them, so later changes through either PlayerSystem,
						// such as SyncShips clearing the list, show in both.
						m_shipsInfo = lobbyPlayerSystem.m_shipsInfo;
						m_shipControls = lobbyPlayerSystem.PlayerShipControls;
						m_chosenShipsIndex = lobbyPlayerSystem.ChosenShipsIndex;
						// Sent after the copy, so the other clients receive the copied hangar and
						// choices.
						SyncPlayerSystemToNetwork();
					}
				}
				if(m_lobby)
					m_lobby.LocalPlayerSystem = this;
			}
			
			if(m_lobby){
				transform.parent = m_lobby.PlayerSystemStorage;
				m_lobby.AddPlayerToConnectedPlayer(this);
			}
		}

	}

	public void SetPlayerSystem(PhotonPlayer _player, int _playerID){
		TheOwner = _player;
		name = "Connecting...";
		m_playerNumber = _playerID;
		MultiplayerPlayerSystem = true;
	}

	/// <summary>
	/// Clears the ready flag on this client only, because SendReady is called directly and not
	/// through photonView.RPC.
	/// </summary>
	public void ResetReady(){
		SendReady(false);
	}

	/// <summary>
	/// Both chosen indices must point into the hangar, and every part of those two ships must have
	/// a non-zero ID, except the parts at indices 9, 11 and 12, which may be 0. Example: chosen
	/// {0,-1} returns false at once, and a chosen ship whose part 3 has ID 0 makes the result false
	/// after the loop.
	/// </summary>
	public bool ValidShip(){
		bool valid = true;
		for(int i = 0; i < 2; ++ i)
		{
			if(m_chosenShipsIndex[i] < 0 || m_chosenShipsIndex[i] >= m_shipsInfo.Count)
				return false;
			for(int j = 0; j < m_shipsInfo[m_chosenShipsIndex[i]].Parts.Length; ++ j)
				if(m_shipsInfo[m_chosenShipsIndex[i]].Parts[j].ID == 0 && j != 9 && j != 12 && j!=11)
					valid = false;
		}

		return valid;
	}

	private void LoadPartStats() {
	}

	/// <summary>
	/// Broadcasts the hangar and chosen indices to the other clients, then applies the indices
	/// locally so this client's own lobby slot refreshes as well.
	/// </summary>
	public void SyncPlayerSystemParts(){
		LoadPartStats();
		string _shipInfo = ShipsInfoToString(m_shipsInfo.ToArray());
		photonView.RPC("SyncShips", PhotonTargets.Others, _shipInfo, m_chosenShipsIndex[0], m_chosenShipsIndex[1]);
		SyncChosenShips(m_chosenShipsIndex[0], m_chosenShipsIndex[1]);
	}

	/// <summary>
	/// Same payload as SyncPlayerSystemToNetwork, but sent to the one given player only.
	/// </summary>
	public void SyncPlayerSystemToNewPlayer(PhotonPlayer _player){
		LoadPartStats();
		string _shipInfo = ShipsInfoToString(m_shipsInfo.ToArray());
		photonView.RPC("SyncInfo", _player, PlayerName, _shipInfo, m_chosenShipsIndex[0], m_chosenShipsIndex[1], m_lobbySlotID, m_userDatabaseID);
	}

	private void SyncPlayerSystemToNetwork() {
		LoadPartStats();
		string _shipInfo = ShipsInfoToString(m_shipsInfo.ToArray());
		photonView.RPC("SyncInfo", PhotonTargets.Others, PlayerName, _shipInfo, m_chosenShipsIndex[0], m_chosenShipsIndex[1], m_lobbySlotID, m_userDatabaseID);
	}

	/// <summary>
	/// Stores ship IDs rather than list indices, and ConvertShipIDToChosenShip maps them back
	/// later. Both chosen indices must be valid, since -1 makes the list indexer throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void SaveLastUsedShips(){
		PlayerPrefs.SetInt ("LastUsedShip1", 								m_shipsInfo[(int)m_chosenShipsIndex[0]].ShipID);
		PlayerPrefs.SetInt ("LastUsedShip2", 								m_shipsInfo[(int)m_chosenShipsIndex[1]].ShipID);
	}

	/// <summary>
	/// Take 'ShipInfo' and convert it to a string
	/// </summary>
	/// <returns>The information to string.</returns>
	/// <param name="_shipInfo">Ship info.</param>
	public string ShipsInfoToString(ShipInfo[] _shipInfo)
	{
		//Syntax of the string: shipID:name:specieID:id,mark;id,mark;...;id,mark
		string shipInfoString = string.Empty;

		// Example: a ship with ID 3, name A, species 2 and parts {5,1},{7,0} becomes
		// 3:A:2:5,1;7,0, and several ships are joined with '|'. An empty array gives an empty
		// string.
		for (int i = 0; i < _shipInfo.Length; i++)
		{
			shipInfoString += _shipInfo[i].ShipID+":";
			shipInfoString += _shipInfo[i].Name+":";
			shipInfoString += _shipInfo[i].SpecieID+":";

			int j;
			for (j = 0; j < _shipInfo[i].Parts.Length; ++j)
			{
				shipInfoString += _shipInfo[i].Parts[j].ID+","+_shipInfo[i].Parts[j].Mark;
				if(j < _shipInfo[i].Parts.Length - 1)
					shipInfoString += ";";
			}
			if(i < _shipInfo.Length - 1)
				shipInfoString += "|";
		}

		return shipInfoString;
	}

	/// <summary>
	/// Take string (with ships' info seperated by '|') and convert it to an array of 'ShipInfo'
	/// </summary>
	/// <returns>The information array.</returns>
	/// <param name="_shipInfoString">Ship info string.</param>
	public ShipInfo[] StringToShipInfoArray(string _shipInfoString, bool _fromDB = false)
	{
		//Syntax of the string: shipID:name:specieID:id,mark;id,mark;...;id,mark
		if(string.IsNullOrEmpty(_shipInfoString))
			return new ShipInfo[0];
		// Reverses ShipsInfoToString, so 3:A:2:5,1;7,0 gives ShipID 3, Name A, SpecieID 2 (1 when
		// _fromDB), Parts[0] = {5,1} and Parts[1] = {7,0}. Parts are written by position into the
		// new ShipInfo's Parts array, so a string must not list more parts than that array holds.
		string[] shipsInfo 	= _shipInfoString.Split ('|');
		ShipInfo[] shipInfos= new ShipInfo[shipsInfo.Length];
		string[] info = null;
		string[] content = null;
		string[] infoPart = null;

		for (int i = 0; i < shipsInfo.Length; ++i)
		{
			//SHIP ID, NAME, SWARM & PARTS COMPOSITION
			shipInfos[i] = new ShipInfo();
			info = shipsInfo[i].Split (':');
			shipInfos[i].SynchedWithDB = _fromDB;
			shipInfos[i].SetShipID(int.Parse(info[0]));
			shipInfos[i].Name = info[1];
			if(!_fromDB)
				shipInfos[i].SpecieID = int.Parse(info[2]);
			else 
				// specie that comes from PHP DB list from 1 to 4. Need to be converted as 0 to 3
				shipInfos[i].SpecieID = int.Parse(info[2]) - 1;

			//CUT PARTS OF SHIP
			content= info[3].Split (';');
			
			for (int j = 0; j < content.Length; ++j)
			{
				infoPart = content[j].Split(',');
				shipInfos[i].Parts[j].ID = int.Parse(infoPart[0]);
				shipInfos[i].Parts[j].Mark = int.Parse(infoPart[1]);
			}
		}

		return shipInfos;
	}

	/// <summary>
	/// Example: {{1,2},{3}} becomes 1;2|3, with rows joined by '|' and values within a row by ';'.
	/// </summary>
	public string PartsIDArrayToString(int[][] _partsID)
	{
		string returnString = string.Empty;
		for (int i = 0; i < _partsID.Length; ++i)
		{
			for(int j = 0; j < _partsID[i].Length; ++j)
			{
				returnString += _partsID[i][j];
				
				if(j < _partsID[i].Length - 1)
					returnString += ";";
			}
			
			if(i < _partsID.Length - 1)
				returnString += "|";
		}
		
		return returnString;
	}

	/// <summary>
	/// Inverse of PartsIDArrayToString; an empty string or row yields an empty field, which
	/// int.Parse rejects with a FormatException.
	/// </summary>
	public int[][] String2PartsIDArray(string _partsString)
	{
		//Split line
		string[] content = _partsString.Split ('|');
		int[][] partsID= new int[content.Length][];
		string[] infoPart = null;
		
		for (int i = 0; i < content.Length; ++i)
		{	//Split column
			infoPart = content[i].Split (';');
			partsID[i] = new int[infoPart.Length];
			
			for(int j = 0; j < infoPart.Length; ++j)
			{
				//Convert string into int
				partsID[i][j] = int.Parse(infoPart[j]);
			}
		}
		
		return partsID;
	}

	private void RefreshChosenShip()
	{
		// Each link is checked in turn, so nothing happens until a slot is assigned and the lobby,
		// its slot array and that slot all exist.
		if(m_lobbySlotID != -1 && m_lobby && m_lobby.PlayerLobbySlot != null && m_lobby.PlayerLobbySlot[m_lobbySlotID]){
			m_lobby.PlayerLobbySlot[m_lobbySlotID].SyncChosenShip();
		}
	}

	/// <summary>
	/// Removal shifts later entries down by one, so chosen indices above _index drop by one and a
	/// chosen index equal to _index becomes -1. Example: chosen {2,4} with index 2 removed gives
	/// {-1,3}. An out-of-range index changes nothing.
	/// </summary>
	public void RemoveShipAt(int _index)
	{
		if(_index < m_shipsInfo.Count && _index >= 0)
		{
			for(int i = 0; i < 2; ++i)
			{
				if(_index == m_chosenShipsIndex[i])
					m_chosenShipsIndex[i] = -1;
				else if(_index < m_chosenShipsIndex[i])
					m_chosenShipsIndex[i]--;
			}
			
			m_shipsInfo.RemoveAt(_index);

			SyncChosenShips(m_chosenShipsIndex[0], m_chosenShipsIndex[1]);
		}
	}

	/// <summary>
	/// The else-if means a ship that matches _ship1ID is never also taken for the second slot. An
	/// unmatched slot keeps its previous value, so the fallbacks below apply only to slots that
	/// were already -1.
	/// </summary>
	public void ConvertShipIDToChosenShip(int _ship1ID, int _ship2ID)
	{
		for(int i = 0; i < m_shipsInfo.Count; ++i)
		{
			if(m_shipsInfo[i].ShipID == _ship1ID)
				m_chosenShipsIndex[0] = i;
			else if(m_shipsInfo[i].ShipID == _ship2ID)
				m_chosenShipsIndex[1] = i;
		}
		
		// The fallback keeps the two slots apart: both -1 gives {0,1}, and {-1,0} gives {1,0}.
		if(m_chosenShipsIndex[0] == -1)
		{
			if(m_chosenShipsIndex[1] == 0)
				m_chosenShipsIndex[0] = 1;
			else
				m_chosenShipsIndex[0] = 0;
		}
		
		if(m_chosenShipsIndex[1] == -1)
		{
			if(m_chosenShipsIndex[0] == 0)
				m_chosenShipsIndex[1] = 1;
			else
				m_chosenShipsIndex[1] = 0;
		}
	}
	#region Network RPCs

	/// <summary>
	/// Received from the owner of this player system. On the master client the lobby then calls
	/// SyncSlotToNewPlayer for that owner.
	/// </summary>
	[RPC]
	private void SyncInfo(string _name, string _ships, int _chosenShip1, int _chosenShip2, int _lobbySlot, int _userDataBaseID)
	{
		PlayerName = _name;
		name = "player"+m_playerNumber;
		SyncShips (_ships, _chosenShip1, _chosenShip2);
		m_lobbySlotID = _lobbySlot;
		m_userDatabaseID = _userDataBaseID;
		
		if(PhotonNetwork.isMasterClient && m_lobby)
		{
			m_lobby.SyncSlotToNewPlayer(TheOwner);
		}
	}
	
	[RPC]
	public void SyncShips(string _ships, int _chosenShip1, int _chosenShip2)
	{
		m_chosenShipsIndex[0] = _chosenShip1;
		m_chosenShipsIndex[1] = _chosenShip2;
		
		SyncShips (_ships);
	}
	
	/// <summary>
	/// Replaces the whole hangar, and because the list is cleared first, a null or empty string
	/// leaves it empty.
	/// </summary>
	[RPC]
	public void SyncShips(string _ships, bool _fromDB = false)
	{	
		m_shipsInfo.Clear();
		Debug.Log (_ships);
		ShipInfo[] shipInfoList = StringToShipInfoArray(_ships, _fromDB);

		for(int i = 0; i < shipInfoList.Length; i++)
		{
			m_shipsInfo.Add(shipInfoList[i]);
		}

		RefreshChosenShip();
		LoadPartStats();
	}

	[RPC]
	private void SyncChosenShips(int _ship1Index, int _ship2Index)
	{
		Debug.Log ("Sync Chosen Ships");
		m_chosenShipsIndex[0] = _ship1Index;
		m_chosenShipsIndex[1] = _ship2Index;
		RefreshChosenShip ();
	}

	[RPC]
	private void SendReady(bool _ready)
	{
		m_ready = _ready;
	}
	
	[RPC]
	private void ConfirmSlotAttribution(int _slotID, bool _confirmation)
	{
		// ON CLIENT, membre you send a request for slot
		if(_confirmation)
		{	// Da server said Ok, so... cool!
			m_lobbySlotID = _slotID;
		}
	}

	/// <summary>
	/// Copies view IDs from the sender onto the PhotonViews of all three ships and their parts, so
	/// both ends address the same network objects. PlayerShips must hold three ships, each with a
	/// primary weapon and a species ability. Wing weapons and the add-on are set only when both the
	/// ID and the component exist.
	/// </summary>
	[RPC]
	private void SendShipsViewIDs(PhotonViewID _ship1ViewID, PhotonViewID _ship1MainWepViewID, PhotonViewID _ship1WingWep1ViewID, PhotonViewID _ship1WingWep2ViewID, PhotonViewID _ship1DeviceViewID, PhotonViewID _ship1AddOnViewID,
	                              PhotonViewID _ship2ViewID, PhotonViewID _ship2MainWepViewID, PhotonViewID _ship2WingWep1ViewID, PhotonViewID _ship2WingWep2ViewID, PhotonViewID _ship2DeviceViewID, PhotonViewID _ship2AddOnViewID,
	                              PhotonViewID _ship3ViewID, PhotonViewID _ship3MainWepViewID, PhotonViewID _ship3WingWep1ViewID, PhotonViewID _ship3WingWep2ViewID, PhotonViewID _ship3DeviceViewID, PhotonViewID _ship3AddOnViewID){
		
		PlayerShips[0].photonView.viewID = _ship1ViewID;
		PlayerShips[0].PrimaryWeapon.photonView.viewID = _ship1MainWepViewID;
		if(_ship1WingWep1ViewID != null && PlayerShips[0].WingWeapons[0] != null)
			PlayerShips[0].WingWeapons[0].photonView.viewID = _ship1WingWep1ViewID;
		if(_ship1WingWep2ViewID != null && PlayerShips[0].WingWeapons[1] != null)
			PlayerShips[0].WingWeapons[1].photonView.viewID = _ship1WingWep2ViewID;
		PlayerShips[0].SpeciesAbility.photonView.viewID = _ship1DeviceViewID;
		if(_ship1AddOnViewID != null && PlayerShips[0].AddOnAbility)
			PlayerShips[0].AddOnAbility.photonView.viewID = _ship1AddOnViewID;
		
		PlayerShips[1].photonView.viewID = _ship2ViewID;
		PlayerShips[1].PrimaryWeapon.photonView.viewID = _ship2MainWepViewID;
		if(_ship2WingWep1ViewID != null && PlayerShips[1].WingWeapons[0] != null)
			PlayerShips[1].WingWeapons[0].photonView.viewID = _ship2WingWep1ViewID;
		if(_ship2WingWep2ViewID != null && PlayerShips[1].WingWeapons[1] != null)
			PlayerShips[1].WingWeapons[1].photonView.viewID = _ship2WingWep2ViewID;
		PlayerShips[1].SpeciesAbility.photonView.viewID = _ship2DeviceViewID;
		if(_ship2AddOnViewID != null && PlayerShips[1].AddOnAbility)
			PlayerShips[1].AddOnAbility.photonView.viewID = _ship2AddOnViewID;

		PlayerShips[2].photonView.viewID = _ship3ViewID;
		PlayerShips[2].PrimaryWeapon.photonView.viewID = _ship3MainWepViewID;
		if(_ship3WingWep1ViewID != null && PlayerShips[2].WingWeapons[0] != null)
			PlayerShips[2].WingWeapons[0].photonView.viewID = _ship3WingWep1ViewID;
		if(_ship3WingWep2ViewID != null && PlayerShips[2].WingWeapons[1] != null)
			PlayerShips[2].WingWeapons[1].photonView.viewID = _ship3WingWep2ViewID;
		PlayerShips[2].SpeciesAbility.photonView.viewID = _ship3DeviceViewID;
		if(_ship3AddOnViewID != null && PlayerShips[2].AddOnAbility)
			PlayerShips[2].AddOnAbility.photonView.viewID = _ship3AddOnViewID;
	}

	/// <summary>
	/// Draws the Photon ping at the top left while any player is listed and the HUD is enabled.
	/// </summary>
	private void OnGUI()
	{
		if(PhotonNetwork.playerList.Length > 0 && Global.HudEnabled)
		{
			float ping = PhotonNetwork.GetPing();
			GUI.Label(pingRec, ping.ToString());
		}
	}

	#endregion //RPCs

	#region Properties

	public ControlsInput.ControllerType Controller
	{
		get{return m_controller;}
		set{m_controller = value;}
	}

	public bool InvertedAxis
	{
		get{return m_invertedAxis;}
		set{m_invertedAxis = value; if(m_shipControls) m_shipControls.RefreshReverseMouseY();}
	}

	public bool IsMouseStickMode
	{
		get{return m_mouseStickMode;}
		set{m_mouseStickMode = value; if(m_shipControls) m_shipControls.SetMouseStickMode(value);}
	}

	public string PlayerName
	{
		get { return m_name; }
		set{ m_name = value; }
	}

	public int PlayerNumber
	{
		get { return m_playerNumber; }
	}

	public System.Collections.Generic.List<ShipInfo> PlayerShipsHangar
	{
		get { return m_shipsInfo; }
		set { m_shipsInfo = value; }
	}

	public int NbShipsInHangar
	{
		get { return m_shipsInfo.Count; }
	}

	/// <summary>
	/// _shipID is a hangar index here: 0 and 1 read that hangar entry, and any other value reads
	/// the first entry of StatsManager.DronesInfo. Example: GetShipPartID(2, 4) returns the ID of
	/// part 4 of drone 0.
	/// </summary>
	public int GetShipPartID(int _shipID, int _partType){
		int partID = 0;
		switch(_shipID)
		{
		case 0:
		case 1:
			partID = m_shipsInfo[_shipID].Parts[_partType].ID;
			break;
		default:
			partID = StatsManager.DronesInfo[0].Parts[_partType].ID;
			break;
		}
		
		return partID;
	}

	public int GetShipSpecieID(int _shipID){
		return m_shipsInfo[_shipID].SpecieID;
	}

	public int TeamID
	{
		get { return m_teamID; }
		set { m_teamID = value; }
	}

	public PhotonPlayer TheOwner
	{
		get { return m_owner; }
		set { m_owner = value; }
	}

	public bool IsReady
	{
		get { return m_ready; }
	}

	public int LobbySlot
	{
		get { return m_lobbySlotID; }
		set { m_lobbySlotID = value; }
	}

	public bool IsPartsHaveChanged
	{
		get { return m_partsHaveChanged; }
		set { m_partsHaveChanged = value; }
	}

	/// <summary>
	/// Returns the live array rather than a copy, so writing to it changes the chosen ships.
	/// </summary>
	public int[] ChosenShipsIndex
	{
		get { return m_chosenShipsIndex; }
		set {m_chosenShipsIndex = value;}
	}

	public Ship[] PlayerShips
	{
		get { return m_playerShips; }
		set{m_playerShips = value;}
	}

	public Ship PlayerCurrentShip
	{
		get { return m_playerCurrentShip; }
		set{
			m_playerCurrentShip = value;
			if(m_shipControls)
				m_shipControls.PlayerShip = m_playerCurrentShip;
		}
	}

	public ShipControls PlayerShipControls{
		get{return m_shipControls;}
	}

	public int UserDatabaseID
	{
		get{ return m_userDatabaseID;}
		set{ m_userDatabaseID = value;}
	}

	public int NbDestroyedShips
	{
		get{return m_nbDestroyedShips;}
		set{m_nbDestroyedShips = value;}
	}
	#endregion //Properties
}
