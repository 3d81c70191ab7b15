/*
 * Drives the menu scene's components through the test host. Each test builds the GameObjects a
 * scene would hold, sets the fields an editor would set, advances frames with Host.Frame or
 * Host.Frames, and then asserts on active states, label texts, static Global and StatsManager
 * values, and the prefs file. The helper region builds three things: a hub with the global
 * managers and the general windows, a login panel, and a local database server. MessageShown reads
 * the general message box. The login and register tests call BuildHub first, so
 * Global.LocalPlayerSystem, the message box and the loading screen exist before the panel under
 * test wakes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Login, register, quarters, menu framework
public class MenuTests : GameTest
{
	#region scene building

	// An active object of the scene that a menu element sends its messages to (SendMessage reaches active objects only)
	public class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Records each message name in the order it arrives, so a test can compare the whole
		/// sequence at once with Assert.Equal.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		void HoverIn() { Calls.Add("in"); }
		void HoverStay() { Calls.Add("stay"); }
		void HoverOut() { Calls.Add("out"); }
		void Accepted() { Calls.Add("accepted"); }
		/// <summary>
		/// Adds its string argument itself rather than a fixed tag, so the list holds what the
		/// player typed, as "New Ship2" in the message window test.
		/// </summary>
		void Named(string _name) { Calls.Add(_name); }
	}

	// The menu scene's hub: Global with one custom_inputs per controller profile, the local PlayerSystem and its
	// ShipControls, ConnectPhotonMaster, DatabaseManager and StatsManager; the general message box and loading screen
	static void BuildHub(ConnectPhotonMaster.PhotonType _photon)
	{
		GameObject hub = new GameObject("NetworkEntity");
		// Adds one custom_inputs child for each ControllerType value below LAST, named Inputs0,
		// Inputs1 and so on.
		for (int i = 0; i < (int)ControlsInput.ControllerType.LAST; ++i)
			Add<custom_inputs>(hub.transform, "Inputs" + i);
		hub.AddComponent<Global>();
		hub.AddComponent<ShipControls>();
		// The login tests later read UserDatabaseID and PlayerShipsHangar from this same instance
		// through Global.
		Global.LocalPlayerSystem = hub.AddComponent<PlayerSystem>();
		hub.AddComponent<ConnectPhotonMaster>().CurrentPhotonType = _photon;
		hub.AddComponent<DatabaseManager>();
		hub.AddComponent<StatsManager>();
		// These are static, so a value set by an earlier test would otherwise carry into this one;
		// they are cleared on every hub build.
		StatsManager.StatsLoadedOnLogin = StatsManager.PlayerShipsLoaded = false;
		Global.TutorialMode = Global.InitTutorialMode = false;

		GameObject ui = MessageBoxAndLoading();
	}

	static string MessageShown()
	{
		// Returns null while the general message box is hidden, so a test can check both that a
		// message appeared and that it was closed.
		return Global.MessageBox.gameObject.activeSelf ? Global.MessageBox.transform.Find("Message").GetComponent<UILabel>().text : null;
	}

	// The login panel: LoginMenu over its LoginElements (OwnerScreen), the server browser as TargetScreen
	static LoginMenu BuildLogin()
	{
		GameObject panel = new GameObject("Panel - Login");
		Add<GUIText3DContainer>(panel.transform, "LoginElements/3UserName/Textfield");
		Add<GUIText3DContainer>(panel.transform, "LoginElements/4Password/Textfield");
		Add<UICheckbox>(panel.transform, "LoginElements/5RememberMe");
		LoginMenu login = panel.AddComponent<LoginMenu>();
		// OwnerScreen and TargetScreen are the two screens the login swaps. A successful login is
		// expected to hide LoginElements and show the server browser, and a refused one to leave
		// both as they were.
		login.OwnerScreen = panel.transform.Find("LoginElements");
		login.TargetScreen = new GameObject("ServerBrowserElement").AddComponent<MenuScreen>().transform;
		// The browser starts hidden, so the checks after StartLogin can tell a switch from no
		// switch.
		login.TargetScreen.gameObject.SetActive(false);
		return login;
	}

	/// <summary>
	/// Looks the path up relative to the given component's transform. A wrong path makes Find
	/// return null, and GetComponent then throws, failing the test at this call.
	/// </summary>
	static GUIText3DContainer Field(Component _menu, string _path)
	{
		return _menu.transform.Find(_path).GetComponent<GUIText3DContainer>();
	}

	static DbServer.Server StartDbServer()
	{
		// Points the game's online database settings at the started server: the loopback address,
		// the port the server reports, Dev mode and IsOnline. The online login and register tests
		// then reach this server.
		DbServer.Server server = DbServer.Server.Start();
		Global.OnlineDBAccessAddress = "127.0.0.1";
		Global.OnlineBDAccessPort = server.Port.ToString();
		Global.CurrentDBMode = Global.DataBaseMode.Dev;
		DatabaseManager.IsOnline = true;
		return server;
	}

	#endregion

	[Fact]
	public void LoginOfflineRemembersThePilotLoadsStatsAndShipsAndSwitchesScreen()
	{
		// Deleting the prefs file first means the panel starts with empty fields and an unticked
		// box. It also means the file read at the end holds only what this login wrote.
		File.Delete(Global.GamePrefsPath);
		DatabaseManager.IsOnline = false;
		BuildHub(ConnectPhotonMaster.PhotonType.PhotonOffline);
		LoginMenu login = BuildLogin();
		Host.Frame();
		// With the database offline the password row is expected to be hidden, while the online
		// test expects it shown.
		Assert.False(login.transform.Find("LoginElements/4Password").gameObject.activeSelf);

		// A name containing '!' must be refused with the validation message before any connection
		// is made.
		Field(login, "LoginElements/3UserName/Textfield").SetValue("Ace!", false);
		login.StartLogin();
		Assert.Equal("UserName Length must be between 3 and 16 characters.\nOnly lettets, numbers and '_' are allowed", MessageShown());

		Field(login, "LoginElements/3UserName/Textfield").SetValue("Ace_1", false);
		// Ticks the box as a click would, so the prefs file is written with RememberMe set to
		// True.
		login.transform.Find("LoginElements/5RememberMe").gameObject.SendMessage("OnClick");
		login.StartLogin();
		// The login runs across frames, so ten are advanced before any result is checked.
		Host.Frames(10);

		Assert.True(login.TargetScreen.gameObject.activeSelf);
		Assert.False(login.OwnerScreen.gameObject.activeSelf);
		Assert.False(Global.Loading.gameObject.activeSelf);
		Assert.True(PhotonNetwork.connected);
		Assert.Equal("Ace_1", PhotonNetwork.player.name);
		// The offline login is expected to give user id 2, to load part 10001 and to fill the
		// hangar.
		Assert.Equal(2, Global.LocalPlayerSystem.UserDatabaseID);
		Assert.NotNull(StatsManager.GetPart(10001));
		Assert.NotEmpty(Global.LocalPlayerSystem.PlayerShipsHangar);
		// The file holds one key and one quoted value per line. The password line is empty because
		// no password was typed in offline mode, even though RememberMe is ticked.
		Assert.Equal(new[] { "RememberMe \"True\"", "UserName \"Ace_1\"", "Password \"\"" }, File.ReadAllLines(Global.GamePrefsPath));

		// the next start fills the fields and ticks the box from the prefs file
		LoginMenu next = BuildLogin();
		Host.Frame();
		Assert.Equal("Ace_1", Field(next, "LoginElements/3UserName/Textfield").GetValue());
		Assert.True(next.transform.Find("LoginElements/5RememberMe").GetComponent<UICheckbox>().isChecked);
		// Removes the file again so later tests start without a remembered name.
		File.Delete(Global.GamePrefsPath);
	}

	[Fact]
	public void LoginOnlineWithAWrongPasswordIsRefused()
	{
		using DbServer.Server server = StartDbServer();
		// The using declaration disposes the server when the test method returns.
		BuildHub(ConnectPhotonMaster.PhotonType.PhotonCloud);
		LoginMenu login = BuildLogin();
		Host.Frame();
		Assert.True(login.transform.Find("LoginElements/4Password").gameObject.activeSelf);

		Field(login, "LoginElements/3UserName/Textfield").SetValue("Pilot", false);
		// The second SetValue argument is true only for the password fields, here and in the
		// register test.
		Field(login, "LoginElements/4Password/Textfield").SetValue("wrong", true);
		login.StartLogin();
		Host.Frames(10);

		// After a refusal none of the login's later steps may remain: the database's message is
		// shown, the login screen stays, the loading screen is hidden again and Photon stays
		// disconnected.
		Assert.Equal("Your password is invalid", MessageShown());
		Assert.True(login.OwnerScreen.gameObject.activeSelf);
		Assert.False(login.TargetScreen.gameObject.activeSelf);
		Assert.False(Global.Loading.gameObject.activeSelf);
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void RegisterRefusesBadFormsThenTheNewPilotLogsIn()
	{
		using DbServer.Server server = StartDbServer();
		BuildHub(ConnectPhotonMaster.PhotonType.PhotonCloud);
		GameObject panel = new GameObject("Panel - Register");
		// This array's order is the order Submit fills the fields, so each Submit call lists the
		// name, password, confirmation, last name, first name and email.
		string[] fields = { "1UserName", "2Password", "3ConfirmPass", "4LastName", "5FirstName", "6Email" };
		foreach (string field in fields)
			Add<GUIText3DContainer>(panel.transform, "RegisterElements/Fields/" + field + "/Textfield");
		RegisterMenu register = panel.AddComponent<RegisterMenu>();
		register.RegisterElements = panel.transform.Find("RegisterElements");
		UIButtonPressed button = Add<UIButtonPressed>(register.RegisterElements, "RegisterButton");
		// On click the button sends FunctionName to EventReceiver, here OnRegisterUser on the
		// panel that holds RegisterMenu.
		button.EventReceiver = panel;
		button.FunctionName = "OnRegisterUser";
		Host.Frame();

		// Fills every field from the arguments in order and marks indexes 1 and 2 (password and
		// confirmation) as the login marks its password. It then clicks and returns the general
		// message, or null when the box stays hidden.
		string Submit(params string[] _values)
		{
			for (int i = 0; i < fields.Length; ++i)
				Field(register.RegisterElements, "Fields/" + fields[i] + "/Textfield").SetValue(_values[i], i == 1 || i == 2);
			button.gameObject.SendMessage("OnClick");
			return MessageShown();
		}

		// Each bad form gets its own message: an empty first name, a confirmation that differs
		// from the password, and an email without '@'. Only the last, complete form registers.
		Assert.Equal("One or more fields are left empty.", Submit("Rookie", "secret", "secret", "Doe", "", "rookie@corsair.net"));
		Assert.Equal("Your confirmed password is not the same as your password.", Submit("Rookie", "secret", "secrte", "Doe", "Jane", "rookie@corsair.net"));
		Assert.Equal("Your email is not valid", Submit("Rookie", "secret", "secret", "Doe", "Jane", "rookie.corsair.net"));
		Assert.Equal("You successfully signed in", Submit("Rookie", "secret", "secret", "Doe", "Jane", "rookie@corsair.net"));

		string message = string.Empty;
		// Logging in right after registering shows the account was stored. The new account is
		// expected to get id 5 on this server.
		Assert.True(DatabaseManager.LogUser("Rookie", "secret", ref message));
		Assert.Equal("You successfully logged in", message);
		Assert.Equal(5, Global.LocalPlayerSystem.UserDatabaseID);
	}

	[Fact]
	public void QuartersShowsThePilotsTrackedStats()
	{
		// Quarters is expected to print entries 1 to 8 of StatsTrack with their labels and skip
		// entry 0. So 4 never appears: 5000 shows as the credits, 30 as the rank, and so on down
		// to 1 draw.
		StatsManager.StatsTrack = new float[] { 4, 5000, 30, 8, 1, 2, 3, 2, 1 };
		new GameObject("Quarters").AddComponent<Quarters>();
		Host.Frame();
		Assert.Equal("Credits : 5000\nPilot Rank : 30\nMaximum Ship Capacity : 8\nLast used ship 1 : 1\nLast used ship 2 : 2\nWins : 3\nLosses : 2\nDraws : 1\n", GUI.LastLabel);
	}

	[Fact]
	public void ScreenButtonsSwitchMenuScreens()
	{
		MenuAudioManager audio = new GameObject("MenuManager").AddComponent<MenuAudioManager>();
		// The check that a screen change plays the accept sound needs this AudioSource.
		audio.AcceptSound = audio.gameObject.AddComponent<AudioSource>();
		MenuScreen main = new GameObject("Panel - MainMenu").AddComponent<MenuScreen>();
		MenuScreen options = new GameObject("Panel - Options").AddComponent<MenuScreen>();
		// A StayDisabledScreenChanged child must stay hidden when its parent screen is shown.
		GameObject popup = Add<StayDisabledScreenChanged>(options.transform, "Popup").gameObject;
		// Options starts hidden, so the first click makes a visible change.
		options.gameObject.SetActive(false);

		// a 3D button of the main menu opens the options
		Add<Button>(main.transform, "OptionsButton");
		ScreenChange toOptions = main.transform.Find("OptionsButton").gameObject.AddComponent<ScreenChange>();
		toOptions.DisplayedScreens = new[] { options.transform };
		toOptions.HidenScreens = new[] { main.transform };
		toOptions.ToggledScreens = new Transform[0];
		// the options' back button (an NGUI button) goes back unless the player is ready in the lobby
		ScreenChangeOnReady back = Add<ScreenChangeOnReady>(options.transform, "BackButton");
		back.DisplayedScreens = new[] { main.transform };
		back.HidenScreens = new[] { options.transform };
		back.ToggledScreens = new Transform[0];
		// a remote button of the main menu presses the options button for the player
		Add<UILabel>(main.transform, "Shortcut/Label");
		main.transform.Find("Shortcut").gameObject.AddComponent<UIButton>();
		// RemoteReaction forwards its click to the listed reactions, so clicking the shortcut is
		// expected to act exactly like the options button.
		RemoteReaction shortcut = main.transform.Find("Shortcut").gameObject.AddComponent<RemoteReaction>();
		shortcut.Reactions = new ButtonReaction[] { toOptions };
		Host.Frame();

		// The 3D Button reacts to OnMouseUpAsButton, while the NGUI buttons below take OnClick.
		toOptions.gameObject.SendMessage("OnMouseUpAsButton");
		Assert.False(main.gameObject.activeSelf);
		Assert.True(options.gameObject.activeSelf);
		Assert.False(popup.activeSelf);
		Assert.True(audio.AcceptSound.isPlaying);

		// The back button is a ScreenChangeOnReady; no lobby is built here, so it switches back
		// like a plain screen change.
		back.gameObject.SendMessage("OnClick");
		Assert.True(main.gameObject.activeSelf);
		Assert.False(options.gameObject.activeSelf);

		shortcut.gameObject.SendMessage("OnClick");
		Assert.True(options.gameObject.activeSelf);
		Assert.False(main.gameObject.activeSelf);

		// the top bar's options button keeps the options shown when they already are
		ScreenChange topOptions = Add<Button>(new GameObject("TopBar").transform, "OptionsButton").gameObject.AddComponent<ScreenChange>();
		// This second ScreenChange only displays the options; clicking it while they are already
		// shown must not hide them.
		topOptions.DisplayedScreens = new[] { options.transform };
		topOptions.HidenScreens = topOptions.ToggledScreens = new Transform[0];
		Host.Frame();
		topOptions.gameObject.SendMessage("OnMouseUpAsButton");
		Assert.True(options.gameObject.activeSelf);
	}

	[Fact]
	public void TabAndEnterSlideAPanelOut()
	{
		new GameObject("MenuManager").AddComponent<MenuAudioManager>();
		new GameObject("Chat").AddComponent<ChannelChat>();
		GameObject menu = new GameObject("Panel - Hangar");
		Add<Button>(menu.transform, "Panel");
		SlidingPanel panel = menu.transform.Find("Panel").gameObject.AddComponent<SlidingPanel>();
		panel.SlidingTarget = new Vector3(0, 50, 0);
		panel.SpeedModifier = 10;
		// A flat curve at 100 with SpeedModifier 10 must carry the panel all the way to
		// SlidingTarget within the five frames given after Return.
		panel.SpeedCurve = new AnimationCurve(new Keyframe(0, 100), new Keyframe(1, 100));
		Add<Button>(menu.transform, "Close");
		ScreenChange close = menu.transform.Find("Close").gameObject.AddComponent<ScreenChange>();
		close.HidenScreens = new[] { menu.transform };
		close.DisplayedScreens = close.ToggledScreens = new Transform[0];
		TabManager tabs = menu.AddComponent<TabManager>();
		// The first Tab is expected to hover the first entry, the panel. With
		// ChangeEnterButtonOnTab set, Return then acts on the hovered entry, and Escape runs the
		// close button.
		tabs.MenuElements = new ButtonReaction[] { panel, close };
		tabs.ChangeEnterButtonOnTab = true;
		tabs.EscButtonAction = close;
		Host.Frame();

		// The key is held over one frame so that frame's update sees it, then released.
		Input.PressKey(KeyCode.Tab);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Tab);
		Assert.True(panel.Button.IsMouseHover);

		Input.PressKey(KeyCode.Return);
		Host.Frames(5);
		Input.ReleaseKey(KeyCode.Return);
		Assert.Equal(new Vector3(0, 50, 0), panel.transform.localPosition);

		// Escape is expected to run the close button's ScreenChange and hide the whole menu.
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.False(menu.activeSelf);
	}

	[Fact]
	public void ButtonsReactToThePointer()
	{
		Receiver receiver = new GameObject("Tooltips").AddComponent<Receiver>();
		WebLink link = new GameObject("Forum").AddComponent<WebLink>();
		link.URL = "http://forum.corsair.example";

		GameObject go = new GameObject("ForumButton");
		go.AddComponent<UIButton>();
		UISprite hover = Add<UISprite>(go.transform, "Hover");
		GameObject glow = Add<UISprite>(go.transform, "Glow").gameObject;
		GameObject unpressed = Add<UISprite>(go.transform, "Unpressed").gameObject;
		Add<UILabel>(go.transform, "Label").text = "Forum";
		UIButtonClickEvent button = go.AddComponent<UIButtonClickEvent>();
		button.EventReceiver = link.gameObject;
		button.FunctionName = "OnClick";
		UIHoverEvent hoverEvent = go.AddComponent<UIHoverEvent>();
		// One receiver gets all three hover messages, so its Calls list shows their order.
		hoverEvent.HoverEnterEventReceiver = hoverEvent.HoverStayEventReceiver = hoverEvent.HoverLeaveEventReceiver = receiver.gameObject;
		hoverEvent.HoverEnterFunctionName = "HoverIn";
		hoverEvent.HoverStayFunctionName = "HoverStay";
		hoverEvent.HoverLeaveFunctionName = "HoverOut";
		ButtonSound sound = go.AddComponent<ButtonSound>();
		sound.OnHoverSound = true;
		sound.Source = go.AddComponent<AudioSource>();
		// The cursor follows the mouse position set below; its localPosition is checked against
		// RefCamera after 30 frames.
		NGUICursor cursor = new GameObject("Cursor").AddComponent<NGUICursor>();
		cursor.RefCamera = new GameObject("HudCamera").AddComponent<Camera>();
		Host.Frame();

		Input.SetMousePosition(new Vector3(960, 540, 0));
		go.SendMessage("OnHover", true);
		// Thirty frames of hover are expected to give one "stay" after "in", fade the hover sprite
		// fully in and start the hover sound.
		Host.Frames(30);
		Assert.Equal(new Vector3(360, 202.5f, -2), cursor.transform.localPosition);
		Assert.Equal(new[] { "in", "stay" }, receiver.Calls);
		Assert.Equal(1.0f, hover.alpha);
		Assert.True(sound.Source.isPlaying);

		// Holding button 0 swaps the Unpressed sprite for the Glow one. The click then swaps them
		// back and sends OnClick to the WebLink, which opens its URL.
		Input.SetMouseButton(0, true);
		Host.Frames(2);
		Assert.True(glow.activeSelf);
		Assert.False(unpressed.activeSelf);
		Input.SetMouseButton(0, false);
		go.SendMessage("OnClick");
		Host.Frames(2);
		Assert.False(glow.activeSelf);
		Assert.True(unpressed.activeSelf);
		Assert.Equal("http://forum.corsair.example", Host.LastOpenedUrl);

		// "out" is added at once, with no frame advanced.
		go.SendMessage("OnHover", false);
		Assert.Equal(new[] { "in", "stay", "out" }, receiver.Calls);
	}

	[Fact]
	public void FieldsHideAndFollowTheScreenRatio()
	{
		GameObject form = new GameObject("NewShipForm");
		GameObject name = Add<GUIText3DContainer>(form.transform, "Name").gameObject;
		GameObject cancel = Add<HideGui3DTextField>(form.transform, "Cancel").gameObject;
		Transform title = Node(form.transform, "Title").transform;
		title.localPosition = new Vector3(300, 100, 0);
		// With no other-resolution positions, the test expects only x to be scaled at 1024 by 768:
		// 300 × 0.667 = 200.1, while y stays at 100.
		title.gameObject.AddComponent<ResolutionPositioning>().m_otherResPosition = new Vector3[0];
		Screen.width = 1024;
		Screen.height = 768;
		Host.Frame();
		Assert.Equal(new Vector3(300 * 0.667f, 100, 0), title.localPosition);

		// The cancel field hides its sibling text field on click. Deactivating and reactivating
		// the form is expected to show it again.
		cancel.SendMessage("OnClick");
		Assert.False(name.activeSelf);
		form.SetActive(false);
		form.SetActive(true);
		Assert.True(name.activeSelf);
	}

	[Fact]
	public void MessageTextAndLoadingWindowsShowAndHandBack()
	{
		GameObject ui = new GameObject("UI");
		// The UI root is built inactive and activated only once every child and field is set, so
		// the windows wake with their labels and receivers in place.
		ui.SetActive(false);
		Add<UILabel>(ui.transform, "MessageBox/Message");
		MessageBoxWindow messageBox = Node(ui.transform, "MessageBox").AddComponent<MessageBoxWindow>();
		messageBox.IsGeneralMessageBox = true;
		Add<UILabel>(ui.transform, "TextBox/Input/Label");
		Add<GUIText3DContainer>(ui.transform, "TextBox/Input/Label");
		TextBoxWindow textBox = Node(ui.transform, "TextBox").AddComponent<TextBoxWindow>();
		textBox.IsGeneralMessageBox = true;
		Receiver receiver = new GameObject("Hangar").AddComponent<Receiver>();
		textBox.EventReceiver = messageBox.EventReceiver = receiver.gameObject;
		textBox.FunctionName = "Named";
		messageBox.FunctionName = "Accepted";
		Add<UILabel>(ui.transform, "Loading/LoadingMessage");
		Add<LoadingScreen>(ui.transform, "Loading");
		ui.SetActive(true);
		Host.Frame();
		// The three windows are reached through Global from here on, and all of them must start
		// hidden.
		Assert.False(Global.MessageBox.gameObject.activeSelf || Global.MessageTextBox.gameObject.activeSelf || Global.Loading.gameObject.activeSelf);

		// the player names a ship in the text box, then accepts a message
		Global.MessageTextBox.Show();
		// Pressing 2 is expected to append to the box's default text, giving "New Ship2".
		Input.PressKey(KeyCode.Alpha2);
		Host.Frame();
		Assert.Equal("New Ship2", ui.transform.Find("TextBox/Input/Label").GetComponent<UILabel>().text);
		// Accepting sends the text to Named and hides the box. The message box's accept then sends
		// Accepted, so Calls holds both in that order.
		textBox.gameObject.SendMessage("AcceptButtonPressed");
		Assert.False(textBox.gameObject.activeSelf);
		Global.MessageBox.Show("Ship saved");
		Assert.Equal("Ship saved", MessageShown());
		Global.MessageBox.gameObject.SendMessage("AcceptButtonPressed");
		Assert.Null(MessageShown());
		Assert.Equal(new[] { "New Ship2", "accepted" }, receiver.Calls);

		Global.Loading.Show("Connecting to servers...");
		// Setting Text on a loading screen that is already shown replaces its label.
		Global.Loading.Text = "Loading Stats...";
		Assert.True(Global.Loading.gameObject.activeSelf);
		Assert.Equal("Loading Stats...", ui.transform.Find("Loading/LoadingMessage").GetComponent<UILabel>().text);
		Global.Loading.Hide();
		Assert.False(Global.Loading.gameObject.activeSelf);
	}

	[Fact]
	public void MenusLevelShowsLoginFirstThenTheServerBrowser()
	{
		BuildHub(ConnectPhotonMaster.PhotonType.PhotonOffline);
		// The status manager goes on Global's object, where its KickedFromHostLeaved flag is set
		// later in this test.
		GameStatusManager status = Global.use.gameObject.AddComponent<GameStatusManager>();
		// the Menus scene's objects: no scene is written, so they are kept across the load instead
		GameObject menus = new GameObject("Menus");
		GameObject.DontDestroyOnLoad(menus);
		GameObject.DontDestroyOnLoad(Global.MessageBox.transform.parent.gameObject);
		GameObject login = Node(menus.transform, "Panel - MainMenu/LoginElements");
		GameObject browser = Node(menus.transform, "Panel - MainMenu/ServerBrowserElement");
		GameObject top = Node(menus.transform, "Panel - Top");
		GameObject manager = new GameObject("MenuManager");
		manager.AddComponent<MenuOnLoadLevel>();
		manager.AddComponent<MenuAudioManager>();

		// On a first load only the login elements are expected to be active, with the browser and
		// the top bar hidden.
		Application.LoadLevel("Menus");
		Assert.True(login.activeSelf);
		Assert.False(browser.activeSelf || top.activeSelf);

		// back from a match the host left (the scene holds its panels active)
		browser.SetActive(true);
		top.SetActive(true);
		// FirstLoading false and KickedFromHostLeaved true make the load act as a return from a
		// match the host left. Login is skipped, the browser and top bar stay shown, the host-left
		// message appears, and the flag is cleared.
		Global.LocalPlayerSystem.FirstLoading = false;
		status.KickedFromHostLeaved = true;
		Application.LoadLevel("Menus");
		Assert.False(login.activeSelf);
		Assert.True(browser.activeSelf && top.activeSelf);
		Assert.Equal("Host has left the match.", MessageShown());
		Assert.False(status.KickedFromHostLeaved);
	}
}
