/*
 * Exercises connection, the server browser, the lobby, player ship data and chat through
 * PhotonNetwork as the test host provides it. The Scene region builds what each test needs. Pilot
 * makes the logged-in local PlayerSystem from the DB_SHIPS hangar, Master adds ConnectPhotonMaster
 * with its level loader, and Lobby adds the LobbySystem. Connect joins these and registers
 * LoadMenus as the Menus_NGUI scene, so loading that level builds the browser, lobby menu, top bar
 * and general windows and fills most m_ fields. Tests press buttons by SendMessage and keys, and
 * play remote machines by calling RPCs directly. The Helpers region reads private fields by
 * reflection and types text key by key.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Connection and server list, lobby, player ships, chat.
public class NetworkTests : GameTest
{
	// Pilot's hangar as the database sends it (shipID:name:specie from 1:id,mark;... 13 parts, the Vanguard has no cockpit)
	const string DB_SHIPS = "1:Human Striker:1:10001,1;11001,1;12001,1;13001,1;16001,1;17001,1;18001,1;19001,1;20001,1;0,1;14001,1;15001,1;15001,1|"
		+ "2:Guantri Seeker:2:10002,1;11002,1;12002,1;13001,1;16001,1;17001,1;18001,1;19001,1;20002,1;0,1;14002,1;15002,1;15002,1|"
		+ "5:Vanguard:1:10001,1;0,1;12001,1;13002,2;16002,2;17002,1;18001,1;19001,1;20001,1;21002,1;14001,1;15001,1;15001,1";

	/// <summary>
	/// Master fills m_master, Pilot fills m_pilot, Lobby fills m_lobby and Connect fills m_status.
	/// LoadMenus fills the rest when Menus_NGUI loads, so those stay null until such a load has
	/// run.
	/// </summary>
	ConnectPhotonMaster m_master;
	PlayerSystem m_pilot;
	GameStatusManager m_status;
	LobbySystem m_lobby;
	LobbyMenu m_lobbyMenu;
	ServerBrowser m_browser;
	GameObject m_browserElements, m_mainButtons, m_lobbyButtons;
	CreateGame m_createButton;
	TextBoxWindow m_textBox;
	MessageBoxWindow m_messageBox;
	LoadingScreen m_loading;

	/// <summary>
	/// xUnit creates a new instance for each test, so this resets static state that would otherwise
	/// carry over: the level load receivers, the online database flag and the started-game flag.
	/// </summary>
	public NetworkTests()
	{
		ConnectedShipList.LoadLevelEventReceivers.Clear();
		DatabaseManager.IsOnline = false;
		Global.GameStarted = false;
	}

	[Fact]
	public void ConnectToServersForEachPhotonType()
	{
		Master();
		Pilot();
		// With UseExternServerManager set, the test expects Photon on port 5055 and the Network
		// connection on port 25003 at RoomManagerAdress, while IsServerManagerConnected stays
		// false.
		m_master.UseExternServerManager = true;
		m_master.RoomManagerAdress = "127.0.0.1";
		m_master.ConnectToServers();
		Host.Frame();
		Assert.True(PhotonNetwork.connected);
		Assert.Equal(("127.0.0.1", 5055), (PhotonNetwork.PhotonServerSettings.ServerAddress, PhotonNetwork.PhotonServerSettings.ServerPort));
		Assert.Equal(("127.0.0.1", 25003), (Network.lastConnectAddress, Network.lastConnectPort));
		Assert.False(m_master.IsServerManagerConnected);

		// once the ships are loaded a lost connection is made again
		StatsManager.PlayerShipsLoaded = true;
		// With PlayerShipsLoaded set, a disconnect must be followed by a new connection within two
		// frames. The flag is cleared again before the next photon type is tried.
		PhotonNetwork.Disconnect();
		Host.Frames(2);
		Assert.True(PhotonNetwork.connected);
		StatsManager.PlayerShipsLoaded = false;

		// ResetOffline drops the previous connection before each photon type. For the cloud only
		// the chosen server address is checked.
		PhotonNetwork.ResetOffline();
		m_master.CurrentPhotonType = ConnectPhotonMaster.PhotonType.PhotonCloud;
		m_master.ConnectToServers();
		Assert.Equal("app-us.exitgamescloud.com", PhotonNetwork.PhotonServerSettings.ServerAddress);

		PhotonNetwork.ResetOffline();
		PhotonNetwork.player.name = "Pilot";
		m_master.CurrentPhotonType = ConnectPhotonMaster.PhotonType.PhotonOffline;
		m_master.ConnectToServers();
		// Offline mode counts the server manager as connected, and CreateGame names the room after
		// the player.
		Assert.True(PhotonNetwork.offlineMode && m_master.IsServerManagerConnected);
		Assert.True(m_master.CreateGame());
		Assert.Equal("Pilot's game", PhotonNetwork.room.name);
		// Launching is expected to load GamePlay and hide the room from the list.
		m_master.LaunchGame();
		Host.Frame();
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.False(PhotonNetwork.room.visible);
	}

	[Fact]
	public void ServerBrowserCreatesListsAndJoinsGames()
	{
		Connect();
		m_master.ConnectToServers();
		// After LeaveGameToBob the remote player hosts the only game, so the browser must list
		// exactly one row, with 1 player of 8.
		LeaveGameToBob();
		Assert.Null(PhotonNetwork.room);
		m_browserElements.SetActive(true);
		Host.Frame();
		// Assert.Single checks that there is one row and returns it; m_rowList is private and is
		// read by reflection.
		ServerListView.ServerListViewRow row = Assert.Single(Get<List<ServerListView.ServerListViewRow>>(ServerList(), "m_rowList"));
		Assert.Equal(("Pilot's game", "Asteroids field", 1, 8), (row.ServerName, row.TerrainName, row.PlayerCount, row.MaxPlayer));

		// the name is taken, the selected game is gone, then the listed game is joined
		m_createButton.SendMessage("OnClick");
		// Create offers the default "<player>'s game" name, which the listed game already has, so
		// accepting it is refused.
		m_textBox.SendMessage("AcceptButtonPressed");
		Assert.Equal("A game with the specified name already exists.", MessageBoxText());
		// Selecting a name that is not listed and joining must show the not-available message and
		// keep the browser open.
		m_browser.SelectServerRow("Ann's game");
		Host.Frame();
		m_browser.JoinButton.SendMessage("OnClick");
		Assert.Equal("The game is not available anymore", MessageBoxText());
		Assert.True(m_browserElements.activeSelf);
		Host.Frames(501);	// the 10 s a join may take: none was started, so none times out
		Assert.Equal("The game is not available anymore", MessageBoxText());
		Assert.True(m_browserElements.activeSelf);
		m_browser.SelectServerRow(row.ServerName);
		Host.Frame();
		m_browser.JoinButton.SendMessage("OnClick");
		Host.Frame();
		// Joining the listed game makes two players in the room, with the other player as master,
		// and the lobby replaces the browser.
		Assert.Equal(("Pilot's game", 2), (PhotonNetwork.room.name, PhotonNetwork.room.playerCount));
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.True(m_lobbyMenu.LobbyElements.activeInHierarchy && !m_browserElements.activeSelf);
		LobbySlot[] slots = m_lobbyMenu.GetComponentsInChildren<LobbySlot>();

		// leaving the joined game resets the lobby's slots and loads the menus again
		m_master.LeaveGame();
		// Leaving is expected to reset every slot read above to LOBBY_SLOT_DEFAULT_NAME and to
		// load Menus_NGUI again.
		Host.Frame();
		Assert.Null(PhotonNetwork.room);
		Assert.All(slots, _slot => Assert.Equal(LobbySlot.LOBBY_SLOT_DEFAULT_NAME, _slot.Name));
		Assert.Equal("Menus_NGUI", Application.loadedLevelName);
	}

	[Fact]
	public void NetworkDebuggingPanelAppliesItsSettings()
	{
		Master();
		GameObject panel = Root("NetworkDebuggingPanel");
		Node(panel.transform, "Background").transform.localScale = new Vector3(1f, 300f, 1f);
		// Every Popup and TextField sends its change to the named method on the panel object,
		// where NetworkDebuggingPanel sits.
		UIPopupList photonType = Popup(panel, "Options/Photon/ddPhotonType", "OnPhotonTypeChange", "Cloud", "Network", "Offline");
		TextField(panel, "Options/Photon/txtPhotonAddress/Textfield", "OnPhotonNetworkAddressChange");
		Node(panel.transform, "Options/Photon/SetCurrentIPButton");
		TextField(panel, "Options/ServerManager/txtServerManagerAddress/Textfield", "OnRoomMamangerAddressChange");
		UIPopupList dbType = Popup(panel, "Options/Database/ddDatabaseType", "OnDatabaseTypeChange", "Online", "Local");
		UIPopupList db = Popup(panel, "Options/Database/ddDatabase", "OnDatabaseChange", "Release", "PROD", "DEV", "DB_DEV", "GEN");
		TextField(panel, "Options/Database/txtDatabaseAddress/Textfield", "OnDatabaseAddressChange");
		GUIText3DContainer port = TextField(panel, "Options/Database/txtDatabasePort/Textfield", "OnDatabasePortChange");
		// Activating the panel is expected to apply its defaults and then hide it: Cloud, the Prod
		// database, port 65535 and an offline database.
		NetworkDebuggingPanel debugging = panel.AddComponent<NetworkDebuggingPanel>();
		panel.SetActive(true);
		Host.Frame();
		Assert.False(panel.activeSelf);
		Assert.Equal(ConnectPhotonMaster.PhotonType.PhotonCloud, m_master.CurrentPhotonType);
		Assert.Equal((Global.DataBaseMode.Prod, "127.0.0.1", "65535", false), (Global.CurrentDBMode, Global.OnlineDBAccessAddress, Global.OnlineBDAccessPort, DatabaseManager.IsOnline));

		debugging.ToggleDisplay();
		photonType.selection = "Network";
		dbType.selection = "Online";
		db.selection = "DEV";
		// The click focuses the port field. Five backspaces clear the five digits of 65535 before
		// 8081 is typed, and saving applies the popups and the port together.
		port.SendMessage("OnClick");
		Type("\b\b\b\b\b8081");
		debugging.SendMessage("OnSaveConfigPressed");
		Assert.Equal((Global.DataBaseMode.Dev, "8081", true), (Global.CurrentDBMode, Global.OnlineBDAccessPort, DatabaseManager.IsOnline));

		// closed and opened again, the panel keeps the saved settings
		debugging.ToggleDisplay();
		// Closing and reopening must not restore the defaults over the saved settings; the next
		// connect uses the Network type's address.
		debugging.ToggleDisplay();
		Assert.Equal(("Network", Global.DataBaseMode.Dev, "8081"), (photonType.selection, Global.CurrentDBMode, Global.OnlineBDAccessPort));
		m_master.ConnectToServers();
		Assert.Equal("127.0.0.1", PhotonNetwork.PhotonServerSettings.ServerAddress);
	}

	[Fact]
	public void LobbyGivesSlotsAndTeamsThenLaunchesWhenReady()
	{
		Connect();
		m_master.ConnectToServers();
		CreateGameInBrowser();
		Host.Frame();
		Assert.True(m_lobbyMenu.LobbyElements.activeInHierarchy && !m_browserElements.activeSelf);
		Assert.True(m_lobbyButtons.activeSelf && !m_mainButtons.activeSelf);
		Assert.True(m_lobbyMenu.LaunchButton.gameObject.activeSelf && !m_lobbyMenu.ReadyButton.gameObject.activeSelf);
		// Taking slot 0 is expected to give team 1 to both the lobby's local PlayerSystem and the
		// logged-in one.
		PlayerSystem host = m_lobby.LocalPlayerSystem;
		Assert.Equal("Pilot", host.PlayerName);

		LobbySlot[] slots = m_lobbyMenu.GetComponentsInChildren<LobbySlot>();
		slots[0].SendMessage("OnClick");
		Assert.Equal(("Pilot", 1, 1), (slots[0].Name, host.TeamID, m_pilot.TeamID));

		// Bob's machine sends his name and ships, takes a slot of the second half and gets ready
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer("Bob");
		// Two frames let the lobby create the new player's PlayerSystem before it is looked up by
		// id.
		Host.Frames(2);
		PlayerSystem bobSystem = m_lobby.GetPlayerSystemFromNetworkPlayer(bob.ID);
		Assert.Equal(2, m_lobby.ConnectedPlayerCount);
		bobSystem.photonView.RPC("SyncInfo", PhotonTargets.All, "Bob", DB_SHIPS, 0, 1, -1, 12);
		// The request is answered by the master, this machine. Slot 4 is expected to give team 2,
		// where slot 0 gave team 1.
		m_lobby.photonView.RPC("RequestPlayerSlot", PhotonTargets.MasterClient, bob, 4);
		Assert.Equal(("Bob", 2), (slots[4].Name, bobSystem.TeamID));
		m_lobby.photonView.RPC("SetPlayerReady", PhotonTargets.MasterClient, bob, true);
		Assert.True(slots[4].PlayerIsReady && bobSystem.IsReady);

		// With the other slot ready, launching hides the room, starts a countdown on the loading
		// screen and saves the host's chosen ships. 200 frames later GamePlay is loaded, the state
		// is IN and the ready flags are cleared.
		m_lobbyMenu.LaunchButton.SendMessage("OnClick");
		Host.Frame();
		Assert.False(PhotonNetwork.room.visible);
		Assert.StartsWith("Game is about to start in", m_loading.Text);
		Assert.Equal((1, 2), (PlayerPrefs.GetInt("LastUsedShip1"), PlayerPrefs.GetInt("LastUsedShip2")));
		Host.Frames(200);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(GameStatusManager.GameStates.IN, m_status.GameState);
		Assert.False(bobSystem.IsReady);
	}

	[Fact]
	public void LobbyClientChoosesShipsAndGetsReady()
	{
		Connect();
		m_master.ConnectToServers();
		// After LeaveGameToBob the other player is master of the listed game, so joining it makes
		// this machine a client.
		LeaveGameToBob();
		m_browserElements.SetActive(true);
		Host.Frame();
		m_browser.SelectServerRow("Pilot's game");
		Host.Frame();
		m_browser.JoinButton.SendMessage("OnClick");
		Host.Frame();

		// Bob's machine, the master, makes the players' PlayerSystems here, sends his info and the slots
		PhotonPlayer bob = PhotonNetwork.masterClient;
		// Each CreateNewPlayerSystem is sent only to this player, as the master would send it. One
		// frame lets both systems appear before they are looked up.
		m_lobby.photonView.RPC("CreateNewPlayerSystem", PhotonNetwork.player, bob, new PhotonViewID(2001, bob));
		m_lobby.photonView.RPC("CreateNewPlayerSystem", PhotonNetwork.player, PhotonNetwork.player, new PhotonViewID(1001, PhotonNetwork.player));
		Host.Frame();
		m_lobby.GetPlayerSystemFromNetworkPlayer(bob.ID).photonView.RPC("SyncInfo", PhotonTargets.All, "Bob", DB_SHIPS, 0, 1, 0, 12);
		// The slot string holds eight ';'-separated fields with a player id for each taken slot.
		// First only the master fills slot 0; the later string also puts this player in slot 1.
		m_lobby.photonView.RPC("SyncSlotToEveryoneRPC", PhotonTargets.All, bob.ID + ";;;;;;;");
		LobbySlot[] slots = m_lobbyMenu.GetComponentsInChildren<LobbySlot>();
		slots[1].SendMessage("OnClick");
		// Clicking slot 1 only asks for it; ConfirmSlotAttribution is the master's answer.
		m_lobby.LocalPlayerSystem.photonView.RPC("ConfirmSlotAttribution", PhotonTargets.All, 1, true);
		m_lobby.photonView.RPC("SyncSlotToEveryoneRPC", PhotonTargets.All, bob.ID + ";" + PhotonNetwork.player.ID + ";;;;;;");
		Host.Frame();
		Assert.Equal(("Bob", "Pilot", 1), (slots[0].Name, slots[1].Name, m_pilot.TeamID));
		Assert.True(m_lobbyMenu.ReadyButton.gameObject.activeSelf && !m_lobbyMenu.LaunchButton.gameObject.activeSelf);

		// the Vanguard picked as ship 1 in the slot's list keeps the player from being ready, the Striker does not
		UIPopupList ship1 = slots[1].transform.Find("Ship1").GetComponent<UIPopupList>();
		// items[3] is expected to be the incomplete ship and items[1] a complete one. The refusal
		// shows in MessageOutput, and the slot stays not ready until a complete ship is picked.
		ship1.selection = ship1.items[3];
		Host.Frame();
		m_lobbyMenu.ReadyButton.SendMessage("OnClick");
		Assert.Equal("One of your ships is not completed", m_lobbyMenu.MessageOutput.text);
		Assert.False(slots[1].PlayerIsReady);
		ship1.selection = ship1.items[1];
		Host.Frame();
		m_lobbyMenu.ReadyButton.SendMessage("OnClick");
		Assert.True(slots[1].PlayerIsReady);
		// ChosenShipsIndex holds hangar indexes, here 0 and 1 after the complete ship is chosen.
		Assert.Equal(new[] { 0, 1 }, m_pilot.ChosenShipsIndex);
	}

	[Fact]
	public void PlayerShipsSyncAndChosenShips()
	{
		PlayerSystem pilot = new GameObject("NetworkEntity").AddComponent<PlayerSystem>();
		pilot.SyncShips(DB_SHIPS, true);
		// The two ship ids map to hangar indexes. The hangar holds ids 1, 2 and 5 at indexes 0, 1
		// and 2, so (5, 2) gives {2, 1}. Index 2 is the ship without a cockpit, so ValidShip is
		// false.
		pilot.ConvertShipIDToChosenShip(5, 2);
		Assert.Equal(new[] { 2, 1 }, pilot.ChosenShipsIndex);
		Assert.False(pilot.ValidShip());

		// what is sent over the network is the same hangar on the other machine
		PlayerSystem copy = new GameObject("player0").AddComponent<PlayerSystem>();
		// The hangar is turned into its string form and parsed back with chosen indexes 1 and 0.
		// SaveLastUsedShips then stores their ship ids, 2 and 1, and the copy's string must equal
		// the one sent.
		string sent = pilot.ShipsInfoToString(pilot.PlayerShipsHangar.ToArray());
		copy.SyncShips(sent, 1, 0);
		ShipInfo seeker = copy.PlayerShipsHangar[1];
		Assert.Equal((2, "Guantri Seeker", 1, 10002, 15002), (seeker.ShipID, seeker.Name, seeker.SpecieID, seeker.Parts[0].ID, seeker.Parts[12].ID));
		Assert.Equal(sent, copy.ShipsInfoToString(copy.PlayerShipsHangar.ToArray()));
		Assert.True(copy.ValidShip());
		copy.SaveLastUsedShips();
		Assert.Equal((2, 1), (PlayerPrefs.GetInt("LastUsedShip1"), PlayerPrefs.GetInt("LastUsedShip2")));

		// a last used ship that was scrapped: two other ships are picked
		PlayerSystem fresh = new GameObject("player1").AddComponent<PlayerSystem>();
		fresh.SyncShips(DB_SHIPS, true);
		fresh.ConvertShipIDToChosenShip(9, 2);
		Assert.Equal(new[] { 0, 1 }, fresh.ChosenShipsIndex);

		// scrapping the first ship keeps the second chosen one; a pilot with an empty hangar syncs
		fresh.RemoveShipAt(0);
		// Removing index 0 keeps the second choice on the same ship, which moves down to index 0,
		// and marks the first choice -1.
		Assert.Equal(new[] { -1, 0 }, fresh.ChosenShipsIndex);
		PlayerSystem empty = new GameObject("player2").AddComponent<PlayerSystem>();
		// An empty hangar goes through the string form and back, with -1 for both choices.
		empty.SyncShips(empty.ShipsInfoToString(new ShipInfo[0]), -1, -1);
		Assert.Empty(empty.PlayerShipsHangar);
	}

	[Fact]
	public void LobbyChatShowsTypedAndSystemMessages()
	{
		Connect();
		m_master.ConnectToServers();
		CreateGameInBrowser();
		LobbyChat chat = m_lobbyMenu.GetComponentInChildren<LobbyChat>();
		// Chat focus is off, so the first Return focuses the chat and the second sends the text.
		NetworkLoadLevel.SetFocusOnChat(false);
		Set(chat, "m_chatInput", "gl hf");	// typed in the chat's text field (the GUI stand-in draws none)
		Press(KeyCode.Return);	// focuses the chat
		Press(KeyCode.Return);	// sends
		PhotonNetwork.AddRemotePlayer("Bob");
		Host.Frame();
		List<ChatMessage> messages = Get<List<ChatMessage>>(chat, "m_messages");
		Assert.Equal(("gl hf", "Pilot", ChatMessage.MessageType.ALL), (messages[0].Message, messages[0].Sender, messages[0].Type));
		// A player joining adds a GENERAL_NEUTRAL system message after the typed one.
		Assert.Equal(("#02 'Bob' has connected.", ChatMessage.MessageType.GENERAL_NEUTRAL), (messages[1].Message, messages[1].Type));
	}

	[Fact]
	public void GameChatFormatsSystemAdminAndTeamMessages()
	{
		InMatch();
		GameChat chat = NewGameChat();
		// the HUD's alerts, an admin's message, team messages of both teams
		chat.SendOfflineMessage("Enemy radar destroyed", true);
		// The bool picks the alert's side: true gives GENERAL_ALLY with colour 1, false
		// GENERAL_ENEMY with colour 2. Both play AlertSound.
		chat.SendOfflineMessage("Our core is under attack", false);
		Assert.True(chat.AlertSound.isPlaying);
		chat.photonView.RPC("SendChatMessage", PhotonTargets.All, "Server restarts soon", "Admin", (int)ChatMessage.MessageType.ADMIN, 0);
		Assert.True(chat.ReceiveSound.isPlaying);
		// The team 2 message is absent from the expected list, while the team 1 message (this
		// player's team) is kept. The admin message is expected with colour 2.
		chat.photonView.RPC("SendChatMessage", PhotonTargets.All, "flank left", "Bob", (int)ChatMessage.MessageType.TEAM, 2);
		chat.photonView.RPC("SendChatMessage", PhotonTargets.All, "cover me", "Ann", (int)ChatMessage.MessageType.TEAM, 1);
		List<ChatMessage> messages = Get<List<ChatMessage>>(chat, "m_messages");
		// Each message becomes Sender:Message/Type/ColorID, with the sender part left out when it
		// is empty, so one comparison covers every field.
		Assert.Equal(new[] { "Enemy radar destroyed/GENERAL_ALLY/1", "Our core is under attack/GENERAL_ENEMY/2", "Admin:Server restarts soon/ADMIN/2", "Ann:cover me/TEAM/1" },
			messages.ConvertAll(m => (m.Sender != string.Empty ? m.Sender + ":" : string.Empty) + m.Message + "/" + m.Type + "/" + m.ColorID));
	}

	[Fact]
	public void VoiceCommandReachesTheTeam()
	{
		InMatch();
		GameChat chat = NewGameChat();
		GameObject rpc = new GameObject("RPCManager");
		rpc.AddComponent<PhotonView>();
		rpc.AddComponent<RPCManager>();
		GameObject camera = Root("HUDCamera");
		HUDCamera hudCamera = camera.AddComponent<HUDCamera>();
		hudCamera.RadarHolder = Node(camera.transform, "Radar").transform;
		hudCamera.Hud = Hud(camera.transform);
		GameObject voice = Root("VoiceCommands");
		foreach (string pane in new[] { "1-Action", "2-Part", "3-Misc" })
			Node(voice.transform, "Commands/" + pane);
		// The alert label sits at MessageDisplay/Alert/Label under an AlertManager and an Alert,
		// the path read back below.
		Add<UILabel>(Add<Alert>(Add<AlertManager>(voice.transform, "MessageDisplay").transform, "Alert").transform, "Label");
		voice.AddComponent<VoiceCommandManager>();
		voice.SetActive(true);
		camera.SetActive(true);
		// Game focus is set so the key presses below go to the voice commands.
		NetworkLoadLevel.SetFocusOnGame(true);
		Host.Frame();

		Press(KeyCode.V);
		// V is expected to open the first pane, 1-Action.
		Assert.True(voice.transform.Find("Commands/1-Action").gameObject.activeInHierarchy);
		// 3 picks a command from it. The command is shown as an alert with the sender prefixed,
		// written to the chat as a TEAM message, and then the menu closes.
		Press(KeyCode.Alpha3);
		UILabel alert = voice.transform.Find("MessageDisplay/Alert/Label").GetComponent<UILabel>();
		Assert.Equal("Pilot : I Need Backup [v3]", alert.text);
		ChatMessage said = Get<List<ChatMessage>>(chat, "m_messages")[0];
		Assert.Equal(("I Need Backup [v3]", "Pilot", ChatMessage.MessageType.TEAM), (said.Message, said.Sender, said.Type));
		Assert.False(voice.transform.Find("Commands").gameObject.activeSelf);

		// a command of the other team is not shown
		rpc.GetComponent<PhotonView>().RPC("VoiceCommand", PhotonTargets.All, "Bob", "Attack the Core [vt8]", 2);
		// The RPC names team 2, not this player's team 1, so the alert keeps its earlier text.
		Assert.Equal("Pilot : I Need Backup [v3]", alert.text);
	}

	#region Scene

	// The Connection scene's persistent objects and the logged in player; the level loader then loads the menus
	void Connect()
	{
		// Registers a PlayerSystem prefab with a PhotonView and LoadMenus as the Menus_NGUI scene,
		// both before Master is built.
		Pilot();
		m_pilot.gameObject.AddComponent<PhotonView>();
		m_status = m_pilot.gameObject.AddComponent<GameStatusManager>();
		Lobby();
		GameObject prefab = Host.NewPrefab("_Network/PlayerSystem");
		prefab.AddComponent<PhotonView>();
		prefab.AddComponent<PlayerSystem>().MultiplayerPlayerSystem = true;
		Host.Scenes["Menus_NGUI"] = LoadMenus;
		Master();
	}

	// ConnectPhotonMaster with its level loader (which loads the menus scene) and the server list provider
	void Master()
	{
		new GameObject("ExternCall").AddComponent<ExternCall>();
		GameObject master = new GameObject("ConnectMaster");
		master.AddComponent<PhotonView>();
		master.AddComponent<NetworkLoadLevel>();
		m_master = master.AddComponent<ConnectPhotonMaster>();
		// PhotonNetwork is the default type here, and ConnectToServers then uses
		// PhotonMasterServerAdress.
		m_master.CurrentPhotonType = ConnectPhotonMaster.PhotonType.PhotonNetwork;
		m_master.PhotonMasterServerAdress = "127.0.0.1";
	}

	// What the login leaves: "Pilot" with his hangar and last used ships
	void Pilot()
	{
		m_pilot = new GameObject("NetworkEntity").AddComponent<PlayerSystem>();
		m_pilot.SyncShips(DB_SHIPS, true);
		// Ship ids 1 and 2 sit at hangar indexes 0 and 1, so the chosen ships start as {0, 1}.
		m_pilot.ConvertShipIDToChosenShip(1, 2);
		// The name goes on both the PlayerSystem and the Photon player; the room name and chat
		// senders shown in the tests use it.
		m_pilot.PlayerName = PhotonNetwork.player.name = "Pilot";
		m_pilot.FirstLoading = false;
		Global.LocalPlayerSystem = m_pilot;
	}

	void Lobby()
	{
		GameObject lobby = new GameObject("Lobby");
		lobby.AddComponent<PhotonView>();
		Node(lobby.transform, "Players");
		m_lobby = lobby.AddComponent<LobbySystem>();
	}

	// In a match: Pilot (team 1) in a room, the lobby kept from the menus
	void InMatch()
	{
		Pilot();
		m_pilot.TeamID = 1;
		// In offline mode CreateRoom makes the room at once, with no server.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("Pilot's game", true, true, 8);
		Lobby();
		m_lobby.LocalPlayerSystem = m_pilot;
	}

	GameChat NewGameChat()
	{
		GameObject go = Root("GameChat");
		go.AddComponent<PhotonView>();
		GameChat chat = go.AddComponent<GameChat>();
		chat.ReceiveSound = Add<AudioSource>(go.transform, "ReceiveSound");
		chat.AlertSound = Add<AudioSource>(go.transform, "AlertSound");
		go.SetActive(true);
		return chat;
	}

	// HUD3D finds its parts by path (their displays are HUD jobs), the alerts and the game chat by name
	HUD3D Hud(Transform _camera)
	{
		HUD3D hud = Add<HUD3D>(_camera, "HUD");
		foreach (string path in new[] { "MiddlePanel/ShieldBar", "MiddlePanel/EnergyBar", "RightPanel/WingWeapon1", "RightPanel/WingWeapon2",
			"TopPanel/LeftSide", "TopPanel/RightSide", "LeftPanel", "LockingArea/DamageCursor", "Alerts" })
			Node(hud.transform, path);
		// One loop adds Icon1 to Icon10 under StatusEffects and Icon1 to Icon4 under DamageTypes.
		for (int i = 1; i <= 10; i++)
		{
			Node(hud.transform, "RightPanel/StatusEffects/Icon" + i);
			if (i <= 4)
				Node(hud.transform, "MiddlePanel/DamageTypes/Icon" + i);
		}
		Add<UISprite>(hud.transform, "MiddlePanel/PurgeZone/Icon");
		return hud;
	}

	// The Menus_NGUI scene's objects, built when the level loads
	void LoadMenus()
	{
		new GameObject("MenuManager");
		new GameObject("DatabaseManager").AddComponent<DatabaseManager>();
		GameObject loading = new GameObject("Loading");
		Add<UILabel>(loading.transform, "LoadingMessage");
		m_loading = loading.AddComponent<LoadingScreen>();

		GameObject box = Root("MessageBox");
		Add<UILabel>(box.transform, "Message");
		m_messageBox = box.AddComponent<MessageBoxWindow>();
		m_messageBox.IsGeneralMessageBox = true;
		box.SetActive(true);
		GameObject textBox = Root("TextBox");
		Add<GUIText3DContainer>(textBox.transform, "Input/Label");
		m_textBox = textBox.AddComponent<TextBoxWindow>();
		m_textBox.IsGeneralMessageBox = true;
		// Accepting the text box calls OnMessageTextBoxReturn; CreateGameInBrowser accepts it to
		// create the room.
		m_textBox.FunctionName = "OnMessageTextBoxReturn";
		textBox.SetActive(true);

		// the hangar screen registers itself when it wakes; here it stays closed and only lends its colours
		Hangar hangar = Root("Hangar").AddComponent<Hangar>();
		hangar.SpecieColor = new[] { Color.red, Color.green, Color.blue, Color.yellow };
		Global.HangarMenu = hangar;

		GameObject menu = Root("LobbyMenu");
		GameObject elements = Node(menu.transform, "LobbyElements");
		m_lobbyMenu = menu.AddComponent<LobbyMenu>();
		m_lobbyMenu.LobbyElements = elements;
		m_lobbyMenu.MessageOutput = Add<UILabel>(elements.transform, "Message");
		m_lobbyMenu.LaunchButton = TextFreeButton<LaunchGame>(elements.transform, "LaunchButton");
		m_lobbyMenu.ReadyButton = TextFreeButton<Ready>(elements.transform, "ReadyButton");
		m_lobbyMenu.ReadyButton.EventReceiver = menu;
		m_lobbyMenu.ReadyButton.FunctionName = "OnToggleReady";
		// Builds eight slots, Slot0 to Slot7, matching the eight fields of the slot strings and
		// the room's 8 players.
		for (int i = 0; i < 8; i++)
			Slot(elements.transform, i);
		GameObject chat = Node(elements.transform, "LobbyChat");
		chat.AddComponent<PhotonView>();
		chat.AddComponent<LobbyChat>();
		menu.SetActive(true);

		GameObject listPrefab = Host.NewPrefab("ServerListView");
		ServerListView list = listPrefab.AddComponent<ServerListView>();
		list.ColumnsName = new[] { "Private", "Name", "Rank", "Map", "Leavers", "Players", "Ping" };
		list.ColumnsWidth = new[] { 50, 200, 80, 150, 60, 60, 50 };
		listPrefab.AddComponent<ScreenChange>().ToggledScreens = new Transform[0];
		GameObject browser = Root("ServerBrowser");
		m_browserElements = Node(browser.transform, "ServerBrowserElement");
		m_browser = browser.AddComponent<ServerBrowser>();
		m_browser.ServerListViewPrefab = listPrefab.transform;
		m_browser.ServerBrowserElements = m_browserElements.transform;
		m_browser.JoinButton = TextFreeButton<JoinGame>(m_browserElements.transform, "JoinButton");
		m_browserElements.SetActive(false);	// until the main menu's Play shows it
		browser.SetActive(true);

		// the top bar shows the create button out of a game and the lobby buttons in one
		GameObject topBar = Root("TopBar");
		ChangingButtons playButtons = Add<ChangingButtons>(topBar.transform, "PlayButtons");
		m_mainButtons = Node(playButtons.transform, "MainMenu");
		m_lobbyButtons = Node(playButtons.transform, "Lobby");
		playButtons.Buttons = new[] { m_mainButtons.transform, m_lobbyButtons.transform };
		m_createButton = Add<CreateGame>(m_mainButtons.transform, "CreateGame");
		m_createButton.DisplayedScreens = new Transform[1];
		m_createButton.HidenScreens = new[] { m_browserElements.transform };
		m_createButton.ToggledScreens = new Transform[0];
		m_createButton.gameObject.AddComponent<SChangeLobby>();
		m_mainButtons.SetActive(false);
		m_lobbyButtons.SetActive(false);
		// The lobby button set is expected to be shown once a game is created, and the main set
		// hidden.
		topBar.AddComponent<ShowLobbyButton>().ButtonsList = new[] { playButtons.transform };
		topBar.SetActive(true);
	}

	// Play shows the server browser; Create offers "<player>'s game", accepting it creates the room and shows the lobby
	void CreateGameInBrowser()
	{
		// Shows the browser and lets one frame pass before the click. It checks the suggested name
		// before accepting, and a second frame lets the room and lobby appear.
		m_browserElements.SetActive(true);
		Host.Frame();
		m_createButton.SendMessage("OnClick");
		Assert.Equal("Pilot's game", m_textBox.transform.Find("Input/Label").GetComponent<GUIText3DContainer>().GetValue());
		m_textBox.SendMessage("AcceptButtonPressed");
		Host.Frame();
	}

	// Pilot creates his game, Bob joins, Pilot leaves: Bob hosts "Pilot's game" and the menus scene is loaded again
	void LeaveGameToBob()
	{
		CreateGameInBrowser();
		// The remote player is added before leaving, so the room stays with him as master and is
		// listed again.
		PhotonNetwork.AddRemotePlayer("Bob");
		Host.Frame();
		m_master.LeaveGame();
		Host.Frame();
	}

	ServerListView ServerList()
	{
		// m_serverList is private to ServerBrowser, so it is read by reflection.
		return Get<ServerListView>(m_browser, "m_serverList");
	}

	void Slot(Transform _parent, int _id)
	{
		// Each slot gets a label, two ship popups with colliders and a ready checkbox with its
		// check sprite. The two icon textures are set on private fields by reflection.
		LobbySlot slot = TextFreeButton<LobbySlot>(_parent, "Slot" + _id);
		slot.SlotID = _id;
		Add<UILabel>(slot.transform, "SlotName");
		Add<BoxCollider>(slot.transform, "Ship1").gameObject.AddComponent<UIPopupList>();
		Add<BoxCollider>(slot.transform, "Ship2").gameObject.AddComponent<UIPopupList>();
		UICheckbox ready = Add<UICheckbox>(slot.transform, "Ready");
		ready.gameObject.AddComponent<BoxCollider>();
		ready.checkSprite = Add<UISprite>(ready.transform, "Checkmark");
		Texture hostIcon = new Texture2D(1, 1);
		hostIcon.name = "HostIcon";
		Texture normalIcon = new Texture2D(1, 1);
		normalIcon.name = "PlayerIcon";
		Set(slot, "m_hostIcon", hostIcon);
		Set(slot, "m_normalIcon", normalIcon);
	}

	/// <summary>
	/// Every button built here is marked IsTextFreeButton; none gets a label child.
	/// </summary>
	static T TextFreeButton<T>(Transform _parent, string _name) where T : UIButtonClickEvent
	{
		GameObject go = Node(_parent, _name);
		go.AddComponent<UIButton>();
		T button = go.AddComponent<T>();
		button.IsTextFreeButton = true;
		return button;
	}

	/// <summary>
	/// The items keep the given order, and the tests select them by their text.
	/// </summary>
	static UIPopupList Popup(GameObject _receiver, string _path, string _function, params string[] _items)
	{
		UIPopupList popup = Add<UIPopupList>(_receiver.transform, _path);
		popup.items = new List<string>(_items);
		popup.eventReceiver = _receiver;
		popup.functionName = _function;
		return popup;
	}

	static GUIText3DContainer TextField(GameObject _receiver, string _path, string _function)
	{
		GUIText3DContainer field = Add<GUIText3DContainer>(_receiver.transform, _path);
		field.EventReceiver = _receiver;
		field.FunctionName = _function;
		return field;
	}

	string MessageBoxText()
	{
		// The box must be shown before it is read, so a missing message fails here rather than
		// comparing old text.
		Assert.True(m_messageBox.gameObject.activeSelf);
		return m_messageBox.transform.Find("Message").GetComponent<UILabel>().text;
	}

	#endregion

	#region Helpers

	// An inactive root: its components wake once the fields an editor would set are set
	static GameObject Root(string _name)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		return go;
	}

	static void Press(KeyCode _key)
	{
		// The key is held for exactly one frame, so each call counts as a single press.
		Input.PressKey(_key);
		Host.Frame();
		Input.ReleaseKey(_key);
	}

	static void Type(string _text)
	{
		// '\b' becomes Backspace and every other character is cast straight to KeyCode. That works
		// for digits and lower-case letters, whose KeyCode values equal their character codes.
		foreach (char c in _text)
			Press(c == '\b' ? KeyCode.Backspace : (KeyCode)c);
	}

	static FieldInfo Field(object _obj, string _name)
	{
		// Walks up the base types because GetField with NonPublic does not return private fields
		// declared in a base class. It returns null when no type declares the name, and Get and
		// Set then throw a NullReferenceException.
		for (System.Type type = _obj.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return field;
		}
		return null;
	}

	static T Get<T>(object _obj, string _name)
	{
		// The cast throws InvalidCastException when the field's value is not a T.
		return (T)Field(_obj, _name).GetValue(_obj);
	}

	static void Set(object _obj, string _name, object _value)
	{
		Field(_obj, _name).SetValue(_obj, _value);
	}

	#endregion
}
