using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Options, key binding, input
public class ControlsTests : GameTest
{
	#region scene building

	// A slider or checkbox that sends its changes to the receiver's handler, as the editor wires them
	static T Widget<T>(Transform _parent, string _path, GameObject _receiver, string _function) where T : Component
	{
		// Each widget type has its own receiver fields. A component that is none of these three
		// types comes back with no receiver set.
		T widget = Add<T>(_parent, _path);
		if (widget is UISlider slider) { slider.eventReceiver = _receiver; slider.functionName = _function; }
		if (widget is UICheckbox box) { box.eventReceiver = _receiver; box.functionName = _function; }
		if (widget is UIPopupList list) { list.eventReceiver = _receiver; list.functionName = _function; }
		return widget;
	}

	/// <summary>
	/// One prefs file is shared by every test in the class. The constructor deletes it, so each
	/// test starts with no saved bindings or volumes.
	/// </summary>
	static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "ControlsTests.prefs");

	// The game's hub (NetworkLoadLevel, Global with one custom_inputs per controller type, the local PlayerSystem and its
	// ShipControls, DatabaseManager), the message box and loading screen; prefs in a temp file. A new session: ControlsInput forgets
	// the input managers of the previous hub (the game keeps them for its whole run)
	static void BuildHub()
	{
		// The prefs are written to disk, so Host.Reset keeps them and NextSession reads what the
		// previous session saved.
		Host.PlayerPrefsPath = PrefsPath;
		Host.ThrowExceptions = true;
		// The field is static, so it outlives Host.Reset. GetField returns null if the private
		// field is renamed, and SetValue then throws.
		typeof(ControlsInput).GetField("m_customInputManagers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

		GameObject hub = new GameObject("NetworkEntity");
		hub.AddComponent<NetworkLoadLevel>();
		// LAST is the count of controller types and gets no custom_inputs of its own.
		for (int i = 0; i < (int)ControlsInput.ControllerType.LAST; ++i)
			Add<custom_inputs>(hub.transform, "Inputs" + i);
		hub.AddComponent<Global>();
		hub.AddComponent<ShipControls>();
		Global.LocalPlayerSystem = hub.AddComponent<PlayerSystem>();
		hub.AddComponent<DatabaseManager>();
		// Offline, so LogUser and ApplyPreferences go to the local database.
		DatabaseManager.IsOnline = false;

		GameObject ui = MessageBoxAndLoading();
		// A frame so the new components start before Login uses them.
		Host.Frame();
	}

	// Login of the local pilot: preferences from the local DB, key bindings and audio options from the prefs
	static void Login()
	{
		string message = string.Empty;
		// Fails the test if the local database refuses the login.
		Assert.True(DatabaseManager.LogUser("Tutorial", string.Empty, ref message));
	}

	// The pilot logs in again in a new session: the bindings come from the prefs saved by the last one
	static void NextSession()
	{
		// Clears the scene. The prefs file on disk is all that carries the bindings into the new
		// session.
		Host.Reset();
		BuildHub();
		Login();
	}

	// One row of the key binding list: action name, main and alternate key buttons (click selects, double-click
	// captures) and mouse movement lists
	static Transform RowPrefab()
	{
		GameObject row = Host.NewPrefab("KeybindListViewElement");
		row.AddComponent<KeybindListViewElement>();
		Add<UILabel>(row.transform, "ActionName");
		foreach (string bind in new[] { "MainBind", "AltBind" })
		{
			UIKeybindPressed button = Add<UIKeybindPressed>(row.transform, bind + "/Button");
			Add<UILabel>(button.transform, "Label");
			Add<UISprite>(button.transform, "Hover");
			// The alternate button's popup calls OnSetSpecialInput2 and the main one
			// OnSetSpecialInput1 (see the loop's last line).
			button.IsAltKeybind = bind == "AltBind";
			// The row receives both the single click (SelectKeybind) and the double click
			// (StartKeyCapture).
			button.EventReceiver = button.DoubleClickEventListener = row;
			button.FunctionName = "SelectKeybind";
			button.DoubleClickFunctionName = "StartKeyCapture";
			Widget<UIPopupList>(row.transform, bind + "/ddSpecialInput", row, bind == "AltBind" ? "OnSetSpecialInput2" : "OnSetSpecialInput1");
		}
		return row.transform;
	}

	// The options panel: controls and audio settings, and the key binding window
	static OptionsMenu BuildOptions()
	{
		GameObject panel = new GameObject("Options");
		// Inactive while it is built, so the components wake up only once every reference below is
		// wired.
		panel.SetActive(false);
		Transform elements = Node(panel.transform, "OptionElements").transform;
		Widget<UICheckbox>(elements, "Controls/chkInvertY", panel, "OnInvertMouseYChange");
		Widget<UISlider>(elements, "Controls/MouseAdvance/sldMouseSensX", panel, "OnMouseSensXChange");
		Widget<UISlider>(elements, "Controls/MouseAdvance/sldMouseSensY", panel, "OnMouseSensYChange");
		Widget<UICheckbox>(elements, "Controls/MouseAdvance/chkMouseStick", panel, "OnMouseStickChange");
		Add<UILabel>(elements, "Controls/MouseAdvance/lblMouseSensXValue");
		Add<UILabel>(elements, "Controls/MouseAdvance/lblMouseSensYValue");
		foreach (string volume in new[] { "Master", "Music", "Sounds" })
		{
			Add<UILabel>(elements, "Controls/Audio/lbl" + volume + "VolumeValue");
			Widget<UISlider>(elements, "Controls/Audio/sld" + volume + "Volume", panel, "On" + volume + "VolumeChange");
		}

		GameObject window = Node(elements, "KeyBindings");
		window.AddComponent<custom_inputs>();
		Add<UIGrid>(window.transform, "KeyList/Display/Grid");
		// Four profiles in the dropdown. The saves are read back under keys such as
		// ProfileControl2.
		Widget<UIPopupList>(window.transform, "KeyList/Top/ddProfiles", window, "OnProfileIndexChanged").items.AddRange(new[] { "Profile 1", "Profile 2", "Profile 3", "Profile 4" });
		Add<UIPopupList>(window.transform, "KeyList/Top/ddControllers");
		UIButtonPressed reset = Add<UIButtonPressed>(window.transform, "KeyList/Top/btnDefault");
		reset.EventReceiver = window;
		reset.FunctionName = "ResetToDefaultBindings";
		// The row prefab must be set before the panel is activated, when the window builds its
		// rows.
		window.AddComponent<KeyBindingWindow>().KeybindListViewElementPrefab = RowPrefab();

		OptionsMenu options = panel.AddComponent<OptionsMenu>();
		options.OptionElements = elements;
		// Only now do the options menu and the key binding window wake up.
		panel.SetActive(true);
		return options;
	}

	static T Find<T>(Component _root, string _path) where T : Component
	{
		// Throws NullReferenceException if the path is missing, because Transform.Find returns
		// null.
		return _root.transform.Find(_path).GetComponent<T>();
	}

	static Transform Row(OptionsMenu _options, ControlsInput.Action _action)
	{
		// Rows are found by the name the window gives them: the action's number followed by
		// "Item", so action 3 gives "3Item".
		return _options.transform.Find("OptionElements/KeyBindings/KeyList/Display/Grid/" + (int)_action + "Item");
	}

	static string KeyShown(OptionsMenu _options, ControlsInput.Action _action, bool _alt)
	{
		return Find<UILabel>(Row(_options, _action), (_alt ? "AltBind" : "MainBind") + "/Button/Label").text;
	}

	// Double-click on the key button, then the key
	static void Rebind(OptionsMenu _options, ControlsInput.Action _action, bool _alt, KeyCode _key)
	{
		GameObject button = Row(_options, _action).Find((_alt ? "AltBind" : "MainBind") + "/Button").gameObject;
		// Two clicks make a double click. The first selects the key, the second starts the
		// capture.
		button.SendMessage("OnClick");
		button.SendMessage("OnClick");
		// The capture prompt is shown through the loading screen.
		Assert.Equal("Press any key...\n (ESC to Cancel capture, Backspace to unbind)", Global.Loading.Text);
		Input.PressKey(_key);
		// The key is read on the frame it is held. The frame after its release ends the capture
		// and hides the prompt.
		Host.Frame();
		Input.ReleaseKey(_key);
		Host.Frame();
	}

	public ControlsTests()
	{
		// xUnit makes a new instance for each test. File.Delete does not throw when the file does
		// not exist.
		File.Delete(PrefsPath);
	}

	#endregion

	[Fact]
	public void OptionsChangeControlsAndVolumesAndAreSavedForTheNextLogin()
	{
		BuildHub();
		Login();
		ShipControls controls = Global.LocalPlayerSystem.PlayerShipControls;
		AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
		music.gameObject.AddComponent<AudioSourceController>().IsMusic = true;
		music.gameObject.GetComponent<AudioSourceController>().Play();
		OptionsMenu options = BuildOptions();
		Host.Frame();
		// The default X sensitivity is shown before any change.
		Assert.Equal("10.0", Find<UILabel>(options, "OptionElements/Controls/MouseAdvance/lblMouseSensXValue").text);

		Find<UICheckbox>(options, "OptionElements/Controls/chkInvertY").isChecked = true;
		// Slider 0.5 shows 20.0.
		Find<UISlider>(options, "OptionElements/Controls/MouseAdvance/sldMouseSensX").sliderValue = 0.5f;
		Find<UISlider>(options, "OptionElements/Controls/Audio/sldMasterVolume").sliderValue = 0.5f;
		Find<UISlider>(options, "OptionElements/Controls/Audio/sldMusicVolume").sliderValue = 0.25f;
		Host.Frame();
		Assert.Equal("20.0", Find<UILabel>(options, "OptionElements/Controls/MouseAdvance/lblMouseSensXValue").text);
		Assert.Equal("25", Find<UILabel>(options, "OptionElements/Controls/Audio/lblMusicVolumeValue").text);
		// The source plays at master × music: 0.5 × 0.25 = 0.125. The label shows the music slider
		// × 100, i.e. "25".
		Assert.Equal(0.125f, music.volume, 4);
		// The controls reach ShipControls only on Apply. Moving the widgets changes only the
		// labels and the volumes.
		Assert.False(controls.ReverseMouseY);

		options.SendMessage("ApplyPressed");
		Host.Frames(2);
		Assert.Equal(20f, controls.RotSens.x);
		Assert.True(controls.ReverseMouseY);
		Assert.Equal("Preferences were registered", Find<UILabel>(Global.MessageBox, "Message").text);

		// The next login reads the controls from the DB and the volumes from the prefs
		AudioSourceController.MasterVolume = AudioSourceController.MusicVolume = 1f;
		NextSession();
		controls = Global.LocalPlayerSystem.PlayerShipControls;
		Assert.Equal(20f, controls.RotSens.x);
		Assert.True(controls.ReverseMouseY);
		Assert.Equal(0.5f, AudioSourceController.MasterVolume);
		Assert.Equal(0.25f, AudioSourceController.MusicVolume);

		// Restores sensitivity 10 and no inversion in the local database. Only the prefs file is
		// deleted between tests, and the other tests expect "10.0" after login.
		controls.RotSens.x = 10f;
		Global.LocalPlayerSystem.InvertedAxis = false;
		DatabaseManager.ApplyPreferences();
	}

	[Fact]
	public void PauseMenuOpensTheOptionsInGameAndTheCameraFollowsTheQualityLevel()
	{
		BuildHub();
		Login();
		new GameObject("Radar");
		GameObject dockPanel = new GameObject("DockMenu");
		dockPanel.SetActive(false);
		new GameObject("HUDCamera").AddComponent<HUDCamera>().DockMenuObj = dockPanel.AddComponent<DockMenu>();
		new GameObject("Dock").AddComponent<Dock>();
		GameObject camera = new GameObject("MainCamera", typeof(Camera), typeof(Bloom), typeof(AntialiasingAsPostEffect));
		camera.AddComponent<CameraQualitySettings>();
		// These are the camera's effects at the starting quality level, before
		// CameraQualitySettings reacts to a change.
		Assert.True(camera.GetComponent<Bloom>().enabled);
		Assert.Equal(3, camera.GetComponent<AntialiasingAsPostEffect>().edgeSharpness);

		GameObject pausePanel = new GameObject("PauseMenu");
		pausePanel.SetActive(false);
		OptionsMenu options = BuildOptions();
		options.InGameOptions = true;
		// Hidden until the pause menu shows it.
		options.gameObject.SetActive(false);
		PauseMenuManager pause = new GameObject("PauseMenuManager").AddComponent<PauseMenuManager>();
		pause.PauseMenu = pausePanel.transform;
		pause.OptionsMenu = options.transform;
		Host.Frames(30); // the keyboard lock of an earlier key capture runs out

		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Escape);
		Assert.True(pausePanel.activeSelf);
		pause.SendMessage("ShowOptionMenu");
		Host.Frame();
		Assert.True(options.gameObject.activeSelf);
		// The in-game options read the current controls when they are shown.
		Assert.Equal("10.0", Find<UILabel>(options, "OptionElements/Controls/MouseAdvance/lblMouseSensXValue").text);

		// Escape again closes both the pause menu and the options.
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.False(pausePanel.activeSelf);
		Assert.False(options.gameObject.activeSelf);

		QualitySettings.SetQualityLevel(1);
		// Gives CameraQualitySettings frames to notice the new quality level.
		Host.Frames(50);
		Assert.False(camera.GetComponent<Bloom>().enabled);
		Assert.False(camera.GetComponent<AntialiasingAsPostEffect>().enabled);
		// At level 1 the cull distance of layer 23 is 600.
		Assert.Equal(600f, camera.GetComponent<Camera>().layerCullDistances[23]);
	}

	[Fact]
	public void KeyBindingCapturesKeysReportsDuplicatesLoadsPresetsAndSaves()
	{
		BuildHub();
		Login();
		OptionsMenu options = BuildOptions();
		Host.Frame();
		options.SendMessage("ShowKeyBindingsWindow");
		Host.Frame();
		// Defaults of the keyboard profile after login.
		Assert.Equal("W", KeyShown(options, ControlsInput.Action.UP_SPEED, false));
		Assert.Equal("Mouse Up", KeyShown(options, ControlsInput.Action.PIT_UP, false));
		Assert.Equal("Fire Main Weapon", Find<UILabel>(Row(options, ControlsInput.Action.FIRE_MAIN), "ActionName").text);

		Rebind(options, ControlsInput.Action.FIRE_MAIN, true, KeyCode.F);
		Assert.Equal("F", KeyShown(options, ControlsInput.Action.FIRE_MAIN, true));
		// The loading screen that showed the capture prompt is hidden again.
		Assert.False(Global.Loading.gameObject.activeSelf);

		// Tab is Focus On Target's key: it goes to Decrease Speed and Focus On Target has none
		Rebind(options, ControlsInput.Action.DOWN_SPEED, false, KeyCode.Tab);
		Assert.Equal("Tab", KeyShown(options, ControlsInput.Action.DOWN_SPEED, false));
		Assert.Equal("None", KeyShown(options, ControlsInput.Action.SPECIAL_LOCK, false));

		Transform window = options.transform.Find("OptionElements/KeyBindings");
		// Until Apply, the rebinds live only in the window. Apply pushes them to
		// ControlsInput.CustomInputsManager.
		window.SendMessage("Apply");
		Assert.Equal("F", ControlsInput.CustomInputsManager.GetAltInputString((int)ControlsInput.Action.FIRE_MAIN));

		// The gamepad's default bindings
		Find<UIPopupList>(window, "KeyList/Top/ddControllers").SetSelectedIndex((int)ControlsInput.ControllerType.GAMEPAD);
		// Reset applies to the controller chosen in ddControllers. The gamepad's defaults have no
		// alternate key for firing.
		window.Find("KeyList/Top/btnDefault").SendMessage("OnClick");
		Assert.Equal("Right Trigger", KeyShown(options, ControlsInput.Action.FIRE_MAIN, false));
		Assert.Equal("None", KeyShown(options, ControlsInput.Action.FIRE_MAIN, true));

		// A save of the second profile from a version with fewer actions and no alternate keys
		string[] saved = PlayerPrefs.GetString("ProfileControl2").Split('~')[0].Split('*');
		// Drops the last three '*' fields. The next session must load this shorter save without
		// failing.
		PlayerPrefs.SetString("ProfileControl2", string.Join("*", saved, 0, saved.Length - 3));
		PlayerPrefs.Save();

		// The next session loads the saved bindings
		NextSession();
		// The current profile's F, Tab and None come back from the prefs.
		Assert.Equal("F", ControlsInput.CustomInputsManager.GetAltInputString((int)ControlsInput.Action.FIRE_MAIN));
		Assert.Equal("Tab", ControlsInput.CustomInputsManager.GetMainInputString((int)ControlsInput.Action.DOWN_SPEED));
		Assert.Equal("None", ControlsInput.CustomInputsManager.GetMainInputString((int)ControlsInput.Action.SPECIAL_LOCK));
	}

	[Fact]
	public void ShipControlsTurnTheLoadedBindingsIntoTheShipsActions()
	{
		BuildHub();
		Login();
		// The first session writes the prefs, and the second loads its bindings from them.
		NextSession();
		ShipControls controls = Global.LocalPlayerSystem.PlayerShipControls;
		// Tangents of 1 make a straight line, so the handling curve passes the input through
		// unchanged.
		controls.NormalHandlingCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

		// A launched ship with its thrusters; its own scripts sleep (Ship.Init mounts the parts from their prefabs: CombatTests)
		GameObject shipObject = new GameObject("Ship");
		// Inactive, so the ship's own scripts do not run. Only ShipControls acts on it.
		shipObject.SetActive(false);
		Ship ship = shipObject.AddComponent<Ship>();
		ship.TargetObj = shipObject.AddComponent<ShipTargetableObject>();
		// The private parts array is indexed by Part.PartTypeIDs.
		Part[] parts = (Part[])typeof(Ship).GetField("m_shipParts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ship);
		parts[(int)Part.PartTypeIDs.THRUSTERS] = Add<Thrusters>(shipObject.transform, "Thrusters");
		Global.LocalPlayerSystem.PlayerCurrentShip = ship;
		NetworkLoadLevel.SetFocusOnGame(true);

		Input.PressKey(KeyCode.W);
		Host.Frame();
		// UpSpeed is the press, HoldUpSpeed the key held down, and BoostPress the boost taken with
		// it.
		Assert.True(ship.UpSpeed && ship.HoldUpSpeed && ship.BoostPress);
		Assert.False(ship.DownSpeed);
		Host.Frames(5);
		// The press is gone a few frames later while the hold stays.
		Assert.False(ship.UpSpeed);
		Assert.True(ship.HoldUpSpeed);
		Assert.True(ControlsInput.ActiveManoeuverForward()); // sticky for custom_inputs.StickTime
		Host.Frames(6);
		Assert.False(ControlsInput.ActiveManoeuverForward());

		// Yaw left is the inverted input of A; mouse up pitches down unless the Y axis is inverted
		Input.ReleaseKey(KeyCode.W);
		Input.PressKey(KeyCode.A);
		// Mouse up at 0.4 gives pitch -0.2. The inverted axis flips it to +0.2.
		Input.SetAxis("MouseUp", 0.4f);
		Host.Frame();
		// True on the frame after W is released. The hold and the boost end with it.
		Assert.True(ControlsInput.UpSpeedRelease());
		Assert.False(ship.HoldUpSpeed || ship.BoostPress);
		Assert.Equal(-0.2f, ship.RotationInput.x, 4);
		Assert.Equal(-1f, ship.RotationInput.y);
		Global.LocalPlayerSystem.InvertedAxis = true;
		Host.Frame();
		Assert.Equal(0.2f, ship.RotationInput.x, 4);
	}

	[Fact]
	public void LoadedAxesKeepTheirThresholdAndKeyCombinationsTakePrecedence()
	{
		BuildHub();
		Login();
		NextSession();

		// Gamepad: the right trigger fires past custom_inputs.AxisPress only
		ControlsInput.CurrentProfileIndex = (int)ControlsInput.ControllerType.GAMEPAD;
		// Below custom_inputs.AxisPress the trigger does not fire. 0.3 is under it and 0.8 over
		// it.
		Input.SetAxis("RightTrigger", 0.3f);
		Host.Frame();
		Assert.False(ControlsInput.FireMainWeapon());
		Input.SetAxis("RightTrigger", 0.8f);
		Host.Frame();
		Assert.True(ControlsInput.FireMainWeapon());

		// Joystick: button 7 boosts, buttons 7 and 2 together purge and neither boost nor focus
		ControlsInput.CurrentProfileIndex = (int)ControlsInput.ControllerType.JOYSTICK;
		Input.PressKey(KeyCode.JoystickButton7);
		Host.Frame();
		Assert.True(ControlsInput.Boost());
		// With button 7 still held, the 7 + 2 combination replaces the single-button actions.
		Input.PressKey(KeyCode.JoystickButton2);
		Host.Frame();
		Assert.True(ControlsInput.Purge());
		Assert.False(ControlsInput.Boost());
		Assert.False(ControlsInput.SpecialLock());
	}
}
