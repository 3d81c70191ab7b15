/*
 * Drives the hangar, part database and shop end to end on the test engine, with no real player or
 * scene behind them. Builders recreate the menu objects and part prefabs. LoadPlayer fills the
 * static StatsManager, DatabaseManager and Global state from the part database through the game's
 * own coroutines. Each test then sends the messages Unity or NGUI would send and advances frames
 * with Host, and checks labels, stats or what the database returns. Tests that write ships run
 * inside OnLocalDatabaseCopy so the shipped database file stays untouched. The shop test talks to
 * a local DbServer instead.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Part database and ship stats, hangar fitting, 3D-button hangar, shop
public class HangarTests : GameTest
{
	#region scene building

	// An NGUI button of the game: its UIButton, its "Label" and its click script
	static T NguiButton<T>(Transform _root, string _path) where T : UIButtonClickEvent
	{
		// Node reuses an existing object at _path, so calling this on a path already made only
		// adds components to it.
		GameObject go = Node(_root, _path);
		go.AddComponent<UIButton>();
		// The caption sits on a child named "Label", which is where Text(...) and the tests read
		// the button's caption back.
		Add<UILabel>(go.transform, "Label");
		return go.AddComponent<T>();
	}

	// A 3D menu button with its caption
	static Button Button3D(Transform _root, string _path, GameObject _receiver = null, string _function = "")
	{
		// The button's caption is a TextMesh child named "Text"; a null _receiver with an empty
		// _function leaves the click with nowhere to send its call.
		GameObject go = Node(_root, _path);
		Add<TextMesh>(go.transform, "Text");
		Button button = go.AddComponent<Button>();
		button.EventReceiver = _receiver;
		button.FunctionName = _function;
		return button;
	}

	static string Text(Transform _root, string _path)
	{
		// Find returns null for a missing path, so a wrong path fails the test here with a null
		// reference rather than a false assertion.
		return _root.Find(_path).GetComponent<UILabel>().text;
	}

	static void Click(Transform _button)
	{
		// NGUI delivers clicks to its widgets as an "OnClick" message, so sending it directly
		// skips the mouse and the UI camera.
		_button.gameObject.SendMessage("OnClick");
	}

	static void Click3D(Component _button)
	{
		// Unity sends OnMouseUpAsButton to a collider's object when a press and release both land
		// on it, which is the event the 3D Button scripts respond to.
		_button.gameObject.SendMessage("OnMouseUpAsButton");
	}

	// "_Parts/<folder>/<id>" prefabs as the editor holds them: the Part, its Stats, its mark objects and, for hull,
	// cockpit, wings and thrusters, its visual prefab with the placeholders the hangar preview assembles the ship on
	static void RegisterParts()
	{
		// Indexed by part type in the same order as visualFolders: hull, cockpit, wings,
		// thrusters. The cockpit entry is empty because nothing is mounted on it.
		string[][] placeholders = {
			new[] { "BCollider", "shieldBody", "Cockpit", "Wing1", "Wing2", "BodyThruster1", "BodyThruster2" },
			new string[0],
			new[] { "Wing1Model/shieldWing", "Wing1Model/WingThruster1", "Wing1Model/WingThruster2", "Wing2Model/shieldWing", "Wing2Model/WingThruster1", "Wing2Model/WingThruster2" },
			new[] { "Thruster1/ThrusterFX" } };
		// These folder names are appended to "_Parts/_Visuals/" when the visual prefabs are
		// registered below.
		string[] visualFolders = { "_Hulls/", "_Cockpits/", "_Wings/", "_Thrusters/" };

		// One prefab is made for every basic part type, and only the first four types also get a
		// visual.
		for (int type = 0; type < StatsManager.BasicPartTypeID.Length; ++type)
		{
			// Four ids follow each type's base; a base of 13000, for example, gives 13001 through
			// 13004.
			for (int id = StatsManager.BasicPartTypeID[type] + 1; id <= StatsManager.BasicPartTypeID[type] + 4; ++id)
			{
				// The prefab path is the type's database folder followed by the bare id, which is
				// the form the game's loaders look parts up by.
				GameObject prefab = Host.NewPrefab(StatsManager.PATH_TO_PARTS_DB_TYPES[type] + id);
				prefab.AddComponent<Stats>();
				Part part = prefab.AddComponent<Part>();
				part.ShopID = id;
				// Marks 1 and 2 both exist, so tests that switch to a part's second mark find a
				// PartMarkInfo for it. Their Traits arrays are set empty rather than left null.
				for (int mark = 1; mark <= 2; ++mark)
				{
					PartMarkInfo info = Add<PartMarkInfo>(prefab.transform, "Mark" + mark);
					info.YinMode = Add<PartModeInfo>(info.transform, "Yin");
					info.YanMode = Add<PartModeInfo>(info.transform, "Yan");
					info.YinMode.Traits = info.YanMode.Traits = new Trait[0];
				}
				if (type < visualFolders.Length)
				{
					// For example, type 0 and id 10001 give "_Parts/_Visuals/_Hulls/V10001", the
					// visual name the first test expects.
					GameObject visual = Host.NewPrefab("_Parts/_Visuals/" + visualFolders[type] + "V" + id);
					foreach (string placeholder in placeholders[type])
						Node(visual.transform, placeholder);
					// Only the thruster visual needs the flame script; its placeholder node is
					// made by the loop just above.
					if (type == 3)
						visual.transform.Find("Thruster1/ThrusterFX").gameObject.AddComponent<ThrusterFX>();
					// PartsVisuals is what the hangar preview instantiates, as the "(Clone)" names
					// checked in the fitting test show.
					part.PartsVisuals = visual.transform;
				}
			}
		}
	}

	// The logged player (what the login leaves: database id, hangar size, last used ships), then the part stats
	// and the player's ships loaded through the DatabaseManager as the login screen starts them
	static PlayerSystem LoadPlayer(int _userID, bool _online)
	{
		// Parts must be registered before the coroutines below run, since those coroutines read
		// the prefabs through StatsManager.
		RegisterParts();
		GameObject entity = new GameObject("NetworkEntity");
		PlayerSystem player = entity.AddComponent<PlayerSystem>();
		// Set before anything loads, because the game reaches the local player through
		// Global.LocalPlayerSystem.
		Global.LocalPlayerSystem = player;
		player.UserDatabaseID = _userID;
		player.MaxShipInHangar = 8;
		// The stat track array is sized by the COUNT member so every column index is valid. Slots
		// 1 and 2 stand in for the ships the player last flew.
		StatsManager.StatsTrack = new float[(int)StatsManager.StatTrackColumns.COUNT];
		StatsManager.StatsTrack[(int)StatsManager.StatTrackColumns.LAST_USED_SHIP_1] = 1;
		StatsManager.StatsTrack[(int)StatsManager.StatTrackColumns.LAST_USED_SHIP_2] = 2;
		// Both flags are cleared here so the assertion below proves this load set them, not an
		// earlier test.
		StatsManager.StatsLoadedOnLogin = false;
		StatsManager.PlayerShipsLoaded = false;
		entity.AddComponent<DatabaseManager>();
		entity.AddComponent<StatsManager>();
		// false reads the local SQLite database; true, used by the shop test, goes through the
		// online database server set in Global.
		DatabaseManager.IsOnline = _online;

		player.StartCoroutine(DatabaseManager.RequestAllPartStats(_userID));
		player.StartCoroutine(DatabaseManager.RequestPlayerShipsCoroutine(_userID));
		// Five frames give both coroutines time to finish. The assertion fails if either one did
		// not.
		Host.Frames(5);
		Assert.True(StatsManager.StatsLoadedOnLogin && StatsManager.PlayerShipsLoaded);
		return player;
	}

	// The local database the game writes to, on a copy (DatabaseSQLite opens "Resources/..." from the current directory)
	static void OnLocalDatabaseCopy(Action _test)
	{
		// The working directory is process-wide, which is one reason the assembly attribute turns
		// off parallel tests.
		string previous = Directory.GetCurrentDirectory();
		// A new GUID per call keeps two runs from sharing or deleting each other's folder.
		string dir = Path.Combine(Path.GetTempPath(), "corsair-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Resources"));
		// The pristine database from the test output is copied, so a test's writes vanish with the
		// folder.
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "Corsair_SQLite.goddb"), Path.Combine(dir, "Resources", "Corsair_SQLite.goddb"));
		// Microsoft.Data.Sqlite pools connections by connection string. A relative path could
		// otherwise reuse a connection opened in another directory.
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		Directory.SetCurrentDirectory(dir);
		try
		{
			_test();
		}
		finally
		{
			// The engine is emptied and the pools cleared before the directory is deleted, so no
			// open handle keeps the copied file in use. The previous directory is restored even if
			// the test failed.
			Host.Reset();
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(dir, true);
		}
	}

	// PartHolder's slide-out details panel ("4Details")
	static T AddDetails<T>(Transform _holder) where T : PartDetailedStats
	{
		// The NGUI layout PartDetailedStats works on: the details button, labels under EnableItems
		// for text, stats, the six resistances and targeting, and the panels it switches.
		Transform details = Node(_holder, "4Details").transform;
		Node(details, "ExtraPane/DetailsButton").AddComponent<UIButton>();
		details.Find("ExtraPane/DetailsButton").gameObject.AddComponent<PartDetailsButton>();
		foreach (string label in new[] { "Text", "StatsText", "Resistances/1Ignition/Stat", "Resistances/2Detonation/Stat", "Resistances/3Overload/Stat",
			"Resistances/4Perforation/Stat", "Resistances/5Distortion/Stat", "Resistances/6Decay/Stat", "Targeting/1Width/Stat", "Targeting/1Width/Text",
			"Targeting/2Range/Stat", "Targeting/2Range/Text" })
			Add<UILabel>(details, "EnableItems/" + label);
		foreach (string panel in new[] { "ExtraPane/EnableItems", "ExtraPane/Panel", "PanelDefault", "PanelWeapon" })
			Node(details, panel);
		// The script goes on last, once every child it looks up exists.
		return details.gameObject.AddComponent<T>();
	}

	// A part panel: the PartHolder, its details and its title
	static PartHolder AddPartHolder(Transform _root, string _path)
	{
		Transform holder = Node(_root, _path).transform;
		AddDetails<PartDetailedStats>(holder);
		Add<UILabel>(holder, "Title/Label");
		holder.Find("Title").gameObject.AddComponent<PartTitle>();
		// PartHolder is added after its details and title so they are already present when it
		// starts.
		return holder.gameObject.AddComponent<PartHolder>();
	}

	// The hangar screen of the menu scene, hidden by its Start until the menu opens it
	static Hangar BuildHangar()
	{
		// The preview holders, the general message box and the capacity tooltip live outside the
		// hangar root, as GameObject.Find("CapacityToolTip") in the fitting test relies on.
		new GameObject("PartsVisualHolder").AddComponent<VisualLoader>();
		Transform preview = new GameObject("HangarShipPreview").transform;
		Node(preview, "PreviewHolder");
		Node(preview, "TempHolder");
		GameObject messageBox = new GameObject("MessageBox");
		// Created inactive, so Unity does not run the scripts' Awake until IsGeneralMessageBox and
		// the child label are in place; the tooltip below is built the same way.
		messageBox.SetActive(false);
		Add<UILabel>(messageBox.transform, "Message");
		messageBox.AddComponent<MessageBoxWindow>().IsGeneralMessageBox = true;
		messageBox.SetActive(true);
		GameObject tooltip = new GameObject("CapacityToolTip");
		tooltip.SetActive(false);
		UICapacityToolTip tip = tooltip.AddComponent<UICapacityToolTip>();
		tip.text = Add<UILabel>(tooltip.transform, "Text");
		tip.ToolTipTitle = Add<UILabel>(tooltip.transform, "Title");
		Node(tooltip.transform, "BonusIcon");
		Node(tooltip.transform, "MalusIcon");
		tooltip.SetActive(true);

		GameObject root = new GameObject("Hangar");
		// The whole hangar is assembled inactive so that no script starts before the objects it
		// looks up exist.
		root.SetActive(false);
		Hangar hangar = root.AddComponent<Hangar>();
		Transform elements = hangar.HangarElements = Node(root.transform, "HangarElements").transform;

		foreach (string window in new[] { "03_RenameWindow", "04_CreateShipWindow" })
		{
			Node(elements, window + "/Input/Label").AddComponent<UILabel>();
			elements.Find(window + "/Input/Label").gameObject.AddComponent<GUIText3DContainer>();
		}
		elements.Find("03_RenameWindow").gameObject.AddComponent<TextBoxWindow>();
		// These items must follow the SpeciesID order, because the creation test selects a species
		// by its enum value as the popup index.
		Add<UIPopupList>(elements, "04_CreateShipWindow/Species").items.AddRange(new[] { "Human", "Guantri", "Ar Blossom", "Chorion" });
		elements.Find("04_CreateShipWindow").gameObject.AddComponent<CreateShipWindow>();
		Add<UILabel>(elements, "05_ConfirmDisassemble/Message");
		MessageBoxWindow confirm = elements.Find("05_ConfirmDisassemble").gameObject.AddComponent<MessageBoxWindow>();
		// Accepting the confirmation calls OnDisassembleShipConfirm on the hangar root.
		confirm.EventReceiver = root;
		confirm.FunctionName = "OnDisassembleShipConfirm";

		// ship management: ship popup, buttons, ship overview (small info, capacity bars, details, preview)
		Transform ship = hangar.ShipManagementHolder = Node(elements, "ShipManagement").transform;
		UIPopupList shipList = Add<UIPopupList>(ship, "ShipSelectionPanel/ShipSelection");
		// Picking a ship in the popup reaches the Hangar through OnSelectedShipChanged on the
		// root.
		shipList.eventReceiver = root;
		shipList.functionName = "OnSelectedShipChanged";
		Add<UIButton>(ship, "RenameShipButton");
		Add<UIButton>(ship, "DisassembleButton");
		Transform overview = Node(ship, "ShipOverview").transform;
		foreach (string text in new[] { "Shields", "Energy", "Resist", "Speed", "Handling" })
			Add<TextMesh>(overview, "2SmallInfo/Text/" + text);
		// Three damage-type icons, each with its own left and right sprite.
		for (int i = 1; i <= 3; ++i)
		{
			Add<UISprite>(overview, "2SmallInfo/DTypeIcon" + i + "/Left");
			Add<UISprite>(overview, "2SmallInfo/DTypeIcon" + i + "/Right");
			overview.Find("2SmallInfo/DTypeIcon" + i).gameObject.AddComponent<DTypeIcon>();
		}
		overview.Find("2SmallInfo").gameObject.AddComponent<ShipSmallInfo>();
		// Weight, power and heat each get a bar; the fitting test reads their "ConsumptionText"
		// labels.
		foreach (string resource in new[] { "Weight", "Power", "Heat" })
		{
			Transform bar = Node(overview, "3CapacityManagers/" + resource).transform;
			Add<UILabel>(bar, "ConsumptionText");
			foreach (string slider in new[] { "Capacity", "Consumption", "Over" })
				Add<UISlider>(bar, "Bars/" + slider);
			foreach (string part in new[] { "Bars/Limit", "BonusIcon", "MalusIcon" })
				Node(bar, part);
			bar.gameObject.AddComponent<CapacityManager>();
		}
		overview.Find("3CapacityManagers").gameObject.AddComponent<ShipCapacityManagers>();
		AddDetails<ShipDetailedStats>(overview);
		Node(overview, "5ShipPreview").AddComponent<ShipPreview>();
		overview.gameObject.AddComponent<ShipOverview>();

		// part management: part panel, part type buttons, part overview, part list, equip button
		Transform parts = hangar.PartManagementHolder = Node(elements, "PartManagement").transform;
		AddPartHolder(parts, "PartHolder");
		NguiButton<ShowAlternateStats>(parts, "AltStatsButton");
		NguiButton<UIButtonClickEvent>(parts, "ToggleOverview");
		Add<UIPanel>(parts, "PartOverview/Panel");
		Node(parts, "PartOverview/Panel/ClosePanelColliders");
		// For each part type the name is the index plus one in two digits followed by the enum
		// name; index 0 gives "01" and the first member's name. PartTypeButton below rebuilds it
		// the same way.
		for (int i = 0; i < (int)Part.PartTypeIDs.COUNT; ++i)
		{
			string name = (i + 1).ToString("00") + (Part.PartTypeIDs)i;
			NguiButton<SelectPartType>(parts, "PartTypeButtons/Panel/" + name);
			NguiButton<SelectPartTypeOverview>(parts, "PartOverview/Panel/Elements/" + name);
		}
		Transform list = hangar.PartListDisplay = Node(parts, "PartList").transform;
		Add<UIDraggablePanel>(list, "Display");
		Add<UIGrid>(list, "Display/Grid");
		Add<UILabel>(list, "Top/Label");
		HangarPartListView listView = list.gameObject.AddComponent<HangarPartListView>();
		// The list item is a registered prefab that the list view clones for each part. Each clone
		// has four mark buttons with their equipped sprite and experience slider.
		GameObject item = Host.NewPrefab("HangarPartListViewItem");
		Add<UILabel>(item.transform, "PartName");
		Add<UILabel>(item.transform, "ShortDesc");
		for (int mark = 1; mark <= 4; ++mark)
		{
			Add<UISprite>(item.transform, "Mark" + mark + "/Button/EquipedPressed");
			NguiButton<SelectMark>(item.transform, "Mark" + mark + "/Button");
			Add<UISlider>(item.transform, "Mark" + mark + "/ExpProgress");
		}
		item.AddComponent<HangarPartListViewItem>();
		listView.HangarPartListViewItemPrefab = item.transform;
		// The Equip button must know its hangar to fit the selected part to the ship.
		NguiButton<Equip>(parts, "Equip").OwnerHangar = hangar;

		// Activating runs the scripts' Awake, and the frame after it runs their Start.
		root.SetActive(true);
		Host.Frame();
		return hangar;
	}

	// The menu opens the hangar: it loads the ship list, then shows the first ship
	static Hangar OpenHangar()
	{
		Hangar hangar = BuildHangar();
		// Showing HangarElements opens the hangar; five frames let it load the ship list and
		// display the first ship.
		hangar.HangarElements.gameObject.SetActive(true);
		Host.Frames(5);
		return hangar;
	}

	static Transform PartTypeButton(Hangar _hangar, Part.PartTypeIDs _type)
	{
		return _hangar.PartManagementHolder.Find("PartTypeButtons/Panel/" + ((int)_type + 1).ToString("00") + _type);
	}

	static Transform MarkButton(Hangar _hangar, int _item, int _mark)
	{
		// _item is the child index in the grid, 0 for the first part listed; _mark is 1 to 4.
		return _hangar.PartListDisplay.Find("Display/Grid").GetChild(_item).Find("Mark" + _mark + "/Button");
	}

	#endregion

	#region part database and ship stats

	// Ship stats as Ship.InitShipParts makes them: each part of the ship initialised on the ship's StatsModifier, then merged
	static StatsModifier MergeShip(ShipInfo _ship, GameObject _owner)
	{
		StatsModifier stats = _owner.AddComponent<StatsModifier>();
		for (int i = 0; i < _ship.Parts.Length; ++i)
		{
			// An ID of 0 marks an empty slot, which adds nothing to the stats.
			if (_ship.Parts[i].ID == 0)
				continue;
			// The slot index i chooses the folder, so a ship's Parts array must follow the
			// PATH_TO_PARTS order.
			Transform prefab = (Transform)Resources.Load(StatsManager.PATH_TO_PARTS[i] + _ship.Parts[i].ID, typeof(Transform));
			Transform part = (Transform)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			part.GetComponent<Part>().InitPart(_owner.transform, stats, _ship.Parts[i].Mark, i, 0);
		}
		// Merging comes once, after every part has been initialised on the same StatsModifier.
		stats.DoneMerging(true);
		return stats;
	}

	[Fact]
	public void PartDatabaseGivesPartsCatalogueAndShipStats()
	{
		// Player 2, loaded from the local database.
		PlayerSystem player = LoadPlayer(2, false);

		PartInfo seer = StatsManager.GetPart(11002);
		Assert.Equal("Seer II", seer.PartMarkName[1]);
		// Yin and Yan stats differ on the same part and mark; index 0 is the first mark.
		Assert.Equal(34.5f, seer.PartStatsYin[0][(int)Stats.StatName.Handling]);
		Assert.Equal(41.4f, seer.PartStatsYan[0][(int)Stats.StatName.Handling]);
		Assert.Equal(new[] { 0, 1500, 4000, 9000 }, seer.PartReq.MarkPrice);
		Assert.Equal(new[] { true, true, true, true }, seer.BoughtMarks);
		Assert.Equal(80f, StatsManager.GetPart(13001).PartStatsYin[0][(int)Stats.StatName.Speed]);
		Assert.Equal(new[] { DamageTypeManager.DamageTypes.Detonation }, StatsManager.GetPart(15001).DamageTypes[0][0]);
		Assert.Equal("V10001", StatsManager.GetPart(10001).PartVisualName);

		// The catalogue is indexed first by species, then by part type, and lists the ids that
		// species can fit.
		int[][] guantri = StatsManager.PartCatalog[(int)Part.SpeciesID.GUANTRI];
		Assert.Equal(new[] { 10002 }, guantri[(int)Part.PartTypeIDs.HULL]);
		Assert.Equal(new[] { 13001, 13002 }, guantri[(int)Part.PartTypeIDs.THRUSTERS]);
		Assert.Equal(new[] { 15002 }, guantri[(int)Part.PartTypeIDs.WING_WEAPON2]);
		// a player without Chorion's only device: the catalogue, built again, has no device for Chorion and the rest as before
		StatsManager.GetPart(20004).Available = false;
		// The catalogue rebuild is a coroutine, so two frames pass before the result is read.
		player.StartCoroutine(StatsManager.InitPlayerHangarCatalog());
		Host.Frames(2);
		Assert.Empty(StatsManager.PartCatalog[(int)Part.SpeciesID.CHORION][(int)Part.PartTypeIDs.DEVICE]);
		Assert.Equal(new[] { 10002 }, StatsManager.PartCatalog[(int)Part.SpeciesID.GUANTRI][(int)Part.PartTypeIDs.HULL]);

		// Human Striker: weight 395 / structure 1400, power 116 / 120, heat 75 / 100
		StatsModifier ship = MergeShip(player.PlayerShipsHangar[0], new GameObject("Ship"));
		Assert.Equal(850f, ship.Speed);
		Assert.Equal(70f, ship.Handling);
		Assert.Equal(402f, ship.Shield);
		Assert.Equal(112.5f, ship.Energy);
		// 1400 structure against 395 weight gives 1 + 1005 / 395 × 0.5, about 2.2722, compared to
		// four decimal places.
		Assert.Equal(1f + (1400f - 395f) / 395f * 0.5f, ship.AmmoModifier, 4);
		// in Yan mode its cockpit and wings handle 1.2 times better and its hull, cockpit and wings hold 0.8 times the structure
		ship.SwitchMode();
		Assert.Equal((84f, 1120f), (ship.Handling, ship.StructuralCapacity));
	}

	[Fact]
	public void ShipStatsFollowTheYinYanModeAndTemporaryBonuses()
	{
		PlayerSystem player = LoadPlayer(2, false);
		// the ship prefab's Ship and TraitsManager, launched; nothing else of a match runs here, so they stay switched off
		GameObject owner = new GameObject("Ship");
		owner.SetActive(false);
		// A dummy ship that is not docked, added while its object is inactive so both scripts can
		// be turned off before they ever run.
		Ship dummy = owner.AddComponent<Ship>();
		dummy.IsDummyShip = true;
		dummy.Docked = false;
		dummy.enabled = false;
		owner.AddComponent<TraitsManager>().enabled = false;
		owner.SetActive(true);

		// Guantri Seeker: Yin power 116 / 120 gives shield, Yan power 116 / 96 slows the ship down
		StatsModifier ship = MergeShip(player.PlayerShipsHangar[1], owner);
		Assert.Equal(857.5f, ship.Speed, 3);
		Assert.Equal(402f, ship.Shield);
		ship.SwitchMode();
		Assert.Equal(Stats.PartMode.Yan, ship.CurrentMode);
		// With Yan power at 116 against 96 the penalty works out to 30 + (20.83)² × 0.07, about
		// 60.38. The expected speed is therefore 1029 × 0.3962, about 407.7.
		float penalty = 30f + (100f * 20f / 96f) * (100f * 20f / 96f) * 0.07f;
		Assert.Equal(1029f * (1f - penalty * 0.01f), ship.Speed, 2);
		Assert.Equal(480f, ship.Shield);
		Assert.Equal(132.5f, ship.Energy);

		// the player hosts the match: as master client it keeps timed bonuses up to date until they run out,
		// here one on the shield recharge and a damage amplifier on detonation shots
		PhotonNetwork.ConnectUsingSettings("1");
		PhotonNetwork.CreateRoom("Match", true, true, 8);
		Host.Frame();
		// A bonus of 5 on shield recharge active for 0.5 seconds; Activate is called before it is
		// handed to the ship.
		StatBonus bonus = new StatBonus { ActiveTime = 0.5f, BonusStrength = 5f };
		bonus.Activate();
		ship.AddTemporaryBonus((int)Stats.StatName.ShieldRechargeRate, bonus);
		// The array holds one slot per base damage type; only Detonation is set and the other
		// slots stay null.
		StatBonus[] amplifiers = new StatBonus[DamageTypeManager.BaseDTypesCount];
		amplifiers[(int)DamageTypeManager.DamageTypes.Detonation] = new StatBonus { ActiveTime = 0.5f, BonusStrength = 0.5f };
		amplifiers[(int)DamageTypeManager.DamageTypes.Detonation].Activate();
		ship.AddTemporaryAmplifiedDamage(amplifiers);
		DamageType shot = new GameObject("Shot").AddComponent<DamageType>();
		shot.DTypes = new[] { DamageTypeManager.DamageTypes.Detonation };
		Host.Frame();
		// The base recharge rate of 16 plus the bonus of 5 gives 21, and the amplifier of 0.5
		// turns a Detonation shot's modifier into 1.5.
		Assert.Equal(21f, ship.ShieldRechargeRate);
		Assert.Equal(1.5f, ship.GetAmplifyDamageModifier(shot));
		// Thirty frames outlast the 0.5 second lifetime, so both values are back to their base as
		// the asserts expect.
		Host.Frames(30);
		Assert.Equal(16f, ship.ShieldRechargeRate);
		Assert.Equal(1f, ship.GetAmplifyDamageModifier(shot));
	}

	#endregion

	#region hangar fitting

	[Fact]
	public void HangarFitsAShipAndSavesItOnClose()
	{
		OnLocalDatabaseCopy(() =>
		{
			PlayerSystem player = LoadPlayer(2, false);
			Hangar hangar = OpenHangar();
			Transform parts = hangar.PartManagementHolder;
			Transform capacities = hangar.ShipManagementHolder.Find("ShipOverview/3CapacityManagers");
			Transform equip = parts.Find("Equip");

			// the first ship, its hulls, its capacities and its preview built on the hull's placeholders
			Assert.Equal("Hulls", Text(hangar.PartListDisplay, "Top/Label"));
			// The list's first clone keeps the prefab's name "Item", so this path reads the first
			// part listed.
			Assert.Equal("Aegis", Text(hangar.PartListDisplay, "Display/Grid/Item/PartName"));
			Assert.Equal("Aegis I", Text(parts, "PartHolder/Title/Label"));
			Assert.Equal("Unequip", Text(equip, "Label"));
			// Each number is preceded by an NGUI colour tag; white marks a value within limits.
			Assert.Equal("[FFFFFF]395[FFFFFF]/[FFFFFF]1400", Text(capacities, "Weight/ConsumptionText"));
			Transform shipDetails = hangar.ShipManagementHolder.Find("ShipOverview/4Details");
			Assert.StartsWith("[FFFFFF]402\n", Text(shipDetails, "EnableItems/StatsText"));
			Transform hull = GameObject.Find("HangarShipPreview").transform.Find("PreviewHolder/V10001(Clone)");
			Assert.NotNull(hull.Find("Cockpit/V11001(Clone)"));
			Assert.NotNull(hull.Find("BodyThruster1/Thruster1"));
			Assert.NotNull(hull.Find("Wing2/Wing2Model/WingThruster2/Thruster1(Clone)"));

			// power cores: the Fusion Core Mk2 is compared with the fit (more power, so more shield), then equipped
			Click(PartTypeButton(hangar, Part.PartTypeIDs.POWER_CORE));
			// The frame lets the list rebuild for the newly chosen part type before an item is
			// clicked.
			Host.Frame();
			// The second listed core at mark 2 is only selected and compared, so the power figure
			// 172.5 is shown green against the current fit until Equip is pressed.
			Click(MarkButton(hangar, 1, 2));
			Assert.Equal("Fusion Core II", Text(parts, "PartHolder/Title/Label"));
			Assert.Equal("Equip", Text(equip, "Label"));
			Assert.Equal("[FFFFFF]116[FFFFFF]/[00FF00]172.5", Text(capacities, "Power/ConsumptionText"));
			Assert.StartsWith("[00FF00]428.25\n", Text(shipDetails, "EnableItems/StatsText"));
			Click(equip);
			Assert.Equal("Unequip", Text(equip, "Label"));
			Assert.Equal("[FFFFFF]116[FFFFFF]/[FFFFFF]172.5", Text(capacities, "Power/ConsumptionText"));
			// The capacity bar opens the shared tooltip on a "ShowToolTip" message.
			capacities.Find("Power").SendMessage("ShowToolTip");
			Transform tooltip = GameObject.Find("CapacityToolTip").transform;
			Assert.StartsWith("When Power Capacity is greater", Text(tooltip, "Text"));
			Assert.Equal("[04C3F2]Power   [9FC690]Bonus[FFFFFF]/[D66B69]Penalties", Text(tooltip, "Title"));

			// thrusters: half a second later, a double click on the Plasma Drive Mk2 equips it
			Click(PartTypeButton(hangar, Part.PartTypeIDs.THRUSTERS));
			Host.Frames(25);
			Click(MarkButton(hangar, 1, 2));
			Click(MarkButton(hangar, 1, 2));
			Assert.Equal("Unequip", Text(equip, "Label"));

			// rename: the window shows the name, the player types a 2 and accepts
			hangar.SendMessage("ShowRenameShipField");
			// The key is held for one frame so the rename field reads the typed character, then
			// released.
			Input.PressKey(KeyCode.Alpha2);
			Host.Frame();
			Input.ReleaseKey(KeyCode.Alpha2);
			hangar.HangarElements.Find("03_RenameWindow").SendMessage("AcceptButtonPressed");
			// The selection text starts with a colour tag, so only its end is compared.
			Assert.EndsWith("]Human Striker2", hangar.ShipManagementHolder.Find("ShipSelectionPanel/ShipSelection").GetComponent<UIPopupList>().selection);

			// closing the hangar saves the changed ship; the ships read back from the database have the new fit
			hangar.HangarElements.gameObject.SetActive(false);
			Host.Frame();
			// The ships are read again from the copied database to prove the fit was written, not
			// just kept in memory.
			player.StartCoroutine(DatabaseManager.RequestPlayerShipsCoroutine(2));
			Host.Frames(3);
			ShipInfo saved = player.PlayerShipsHangar[0];
			Assert.Equal("Human Striker2", saved.Name);
			Assert.Equal(new ShipInfo.PartID_Mark { ID = 16002, Mark = 2 }, saved.Parts[(int)Part.PartTypeIDs.POWER_CORE]);
			Assert.Equal(new ShipInfo.PartID_Mark { ID = 13002, Mark = 2 }, saved.Parts[(int)Part.PartTypeIDs.THRUSTERS]);
			Assert.Equal(new ShipInfo.PartID_Mark { ID = 12001, Mark = 1 }, saved.Parts[(int)Part.PartTypeIDs.WINGS]);

			// back in the hangar, without its hull and wings the ship weighs far more than its cockpit holds: the overview
			// shows no handling left (its line 10 is empty for 0), not a negative one
			hangar.HangarElements.gameObject.SetActive(true);
			Host.Frames(5);
			// Hull and wings are both equipped at this point, so pressing the button removes each
			// of them.
			foreach (Part.PartTypeIDs type in new[] { Part.PartTypeIDs.HULL, Part.PartTypeIDs.WINGS })
			{
				Click(PartTypeButton(hangar, type));
				Host.Frame();
				Click(equip);
			}
			// 215 weight now exceeds the 150 the remaining parts hold.
			Assert.Equal("[FFFFFF]215[FFFFFF]/[FFFFFF]150", Text(capacities, "Weight/ConsumptionText"));
			// Index 10 is the eleventh line of the stats text; only its colour tag remains when
			// the value is 0.
			Assert.Equal("[FFFFFF]", Text(shipDetails, "EnableItems/StatsText").Split('\n')[10]);
		});
	}

	[Fact]
	public void HangarCreatesAndDisassemblesAShip()
	{
		OnLocalDatabaseCopy(() =>
		{
			PlayerSystem player = LoadPlayer(2, false);
			Hangar hangar = OpenHangar();
			Transform messageBox = Global.MessageBox.transform;

			hangar.SendMessage("ShowCreateShipWindow");
			Transform create = hangar.HangarElements.Find("04_CreateShipWindow");
			// The species enum value doubles as the popup index, which is why the popup items
			// follow the species order.
			create.GetComponentInChildren<UIPopupList>().SetSelectedIndex((int)Part.SpeciesID.AR_BLOSSOM);
			create.SendMessage("AcceptButtonPressed");
			Host.Frame();
			Assert.Equal("Ship:New Ship has been added to database", Text(messageBox, "Message"));
			// Player 2 starts with five ships, so the new one makes six.
			Assert.Equal(6, player.PlayerShipsHangar.Count);
			Assert.Equal("Bloomguard", Text(hangar.PartListDisplay, "Display/Grid/Item/PartName"));
			Assert.Equal("Equip", Text(hangar.PartManagementHolder, "Equip/Label"));
			Assert.True(hangar.ShipManagementHolder.Find("DisassembleButton").GetComponent<UIButton>().isEnabled);

			hangar.SendMessage("ShowDisassembleShipWindow");
			hangar.HangarElements.Find("05_ConfirmDisassemble").SendMessage("AcceptButtonPressed");
			Assert.Equal("Ship successfuly removed from database.", Text(messageBox, "Message"));
			// Removal selects another ship, and reloading from the database confirms the deletion
			// was stored.
			Assert.Equal(5, player.PlayerShipsHangar.Count);
			Assert.EndsWith("]Vanguard", hangar.ShipManagementHolder.Find("ShipSelectionPanel/ShipSelection").GetComponent<UIPopupList>().selection);

			player.StartCoroutine(DatabaseManager.RequestPlayerShipsCoroutine(2));
			Host.Frames(3);
			Assert.Equal(5, player.PlayerShipsHangar.Count);
		});
	}

	[Fact]
	public void ShipPreviewCameraZoomsAndTurnsUnderTheMouse()
	{
		GameObject rig = new GameObject("ShipPreviewCamera");
		// The camera rig is built inactive so the Camera child exists before ShipPreviewCamera
		// first runs.
		rig.SetActive(false);
		Camera camera = Add<Camera>(rig.transform, "Camera");
		ShipPreviewCamera previewCamera = rig.AddComponent<ShipPreviewCamera>();
		rig.SetActive(true);
		ShipPreviewCameraCollider area = new GameObject("PreviewArea").AddComponent<ShipPreviewCameraCollider>();
		area.PreviewCamera = previewCamera;
		Host.Frame();
		Quaternion start = rig.transform.localRotation;

		// Zoom and turning only respond while the preview area is hovered.
		area.SendMessage("OnHover", true);
		Input.SetAxis("Mouse ScrollWheel", 4f);
		Host.Frame();
		Assert.Equal(16f, camera.fieldOfView);
		// A large negative scroll tries to widen the view beyond its limit; the field of view
		// stops at MaxFoV.
		Input.SetAxis("Mouse ScrollWheel", -40f);
		Host.Frame();
		Assert.Equal(previewCamera.MaxFoV, camera.fieldOfView);

		Input.SetAxis("MouseRight", 1f);
		area.SendMessage("OnMouseDrag");
		Assert.NotEqual(start, rig.transform.localRotation);
		// Once the hover ends, scrolling leaves the field of view unchanged.
		area.SendMessage("OnHover", false);
		Input.SetAxis("Mouse ScrollWheel", 4f);
		Host.Frame();
		Assert.Equal(previewCamera.MaxFoV, camera.fieldOfView);
	}

	#endregion

	#region 3D-button hangar

	[Fact]
	public void InventoryListsPartsAndShowsThePickedOne()
	{
		new GameObject("PartsCatalog").AddComponent<PartsCatalog>();
		GameObject root = new GameObject("Inventory");
		root.SetActive(false);
		// The specs screen writes into its child TextMesh, which the asserts read.
		DataDisplay screen = Add<DataDisplay>(root.transform, "Specs");
		Add<TextMesh>(screen.transform, "Text");
		InventoryMenu inventory = root.AddComponent<InventoryMenu>();
		inventory.TargetScreen = screen;
		inventory.Header = Add<TextMesh>(root.transform, "Header");
		string[] lists = { "Main Weapons", "Wing Weapons" };
		// Part ids for each list, in the same order as the list names.
		int[][] ids = { new[] { 14000, 14010 }, new[] { 15000, 15020 } };
		inventory.PartTypeButtons = new RadioButtonList[lists.Length];
		for (int i = 0; i < lists.Length; ++i)
		{
			PartList list = Add<PartList>(root.transform, "Lists/" + lists[i]);
			list.SpecsScreen = screen;
			list.Buttons = new Button[ids[i].Length];
			for (int j = 0; j < ids[i].Length; ++j)
			{
				list.Buttons[j] = Button3D(list.transform, ids[i][j].ToString());
				list.Buttons[j].gameObject.AddComponent<SpecsUpdater>().Id = ids[i][j];
			}
			RadioButtonList tab = inventory.PartTypeButtons[i] = Add<RadioButtonList>(root.transform, "Tabs/" + lists[i]);
			// Each tab is tied to the list it shows and the name that goes into the header.
			tab.m_partList = list.transform;
			tab.m_listName = lists[i];
		}
		root.SetActive(true);
		Host.Frame();
		Assert.Equal("Main Weapons", inventory.Header.text);
		Assert.StartsWith("Tibodo Mk.1\nParticle Lance\nDamage : 10", screen.GetComponentInChildren<TextMesh>().text);

		// second tab, then one of its parts
		inventory.PartTypeButtons[1].SendMessage("OnMouseDown");
		Host.Frame();
		Assert.Equal("Wing Weapons", inventory.Header.text);
		// Choosing the second tab hides the first list.
		Assert.False(root.transform.Find("Lists/Main Weapons").gameObject.activeSelf);
		Button scatterGun = root.transform.Find("Lists/Wing Weapons/15020").GetComponent<Button>();
		Click3D(scatterGun);
		Host.Frame();
		Assert.StartsWith("PepperBox-13\nScatter Gun", screen.GetComponentInChildren<TextMesh>().text);
		Assert.True(scatterGun.Selected);
		// Picking one button in a list deselects the others.
		Assert.False(root.transform.Find("Lists/Wing Weapons/15000").GetComponent<Button>().Selected);

		// back from the main menu: its Hangar button shows the first list again
		root.SetActive(false);
		Button hangarButton = Button3D(new GameObject("MainMenu").transform, "Hangar");
		// Inventory is set while the object is inactive, so HangarFromMain has it before its
		// scripts first run.
		hangarButton.gameObject.SetActive(false);
		hangarButton.gameObject.AddComponent<HangarFromMain>().Inventory = inventory;
		hangarButton.gameObject.SetActive(true);
		Click3D(hangarButton);
		Assert.Equal("Main Weapons", inventory.Header.text);
		Assert.True(inventory.PartTypeButtons[0].Selected);
	}

	[Fact]
	public void MarkButtonsShowTheMarkOfThePart()
	{
		LoadPlayer(2, false);
		GameObject root = new GameObject("PartPanel");
		root.SetActive(false);
		PartHolder holder = AddPartHolder(root.transform, "PartHolder");
		for (int mark = 1; mark <= 4; ++mark)
			Button3D(holder.transform, "Marks/MarkButtons/mk" + mark).gameObject.AddComponent<MarkButtonHangar>();
		holder.transform.Find("Marks").gameObject.AddComponent<PartMarks>();
		root.SetActive(true);
		Host.Frame();
		// Init takes the part id and a second number; the title then shows mark I.
		holder.Init(13002, 0);
		Assert.Equal("Plasma Drive I", Text(holder.transform, "Title/Label"));

		MarkButtonHangar mk2 = holder.transform.Find("Marks/MarkButtons/mk2").GetComponent<MarkButtonHangar>();
		// Pressing a mark button shows that mark in the title and leaves the button selected.
		mk2.Press();
		Assert.Equal("Plasma Drive II", Text(holder.transform, "Title/Label"));
		Assert.True(mk2.Button.Selected);
		holder.transform.Find("Marks/MarkButtons/mk4").GetComponent<MarkButtonHangar>().Press();
		Assert.Equal("Plasma Drive IV", Text(holder.transform, "Title/Label"));
		Assert.Contains("145\n253.75\n45.31", Text(holder.transform, "4Details/EnableItems/StatsText"));	// speed, boost speed, boost efficiency

		// details open and settled: a part missing from the database shows no stats, the next part shows its own again
		Transform details = holder.transform.Find("4Details");
		// The panels get colliders before ShowPanels, and the thirty frames let the panels finish
		// opening.
		foreach (string panel in new[] { "PanelDefault", "PanelWeapon", "ExtraPane/Panel" })
			Add<BoxCollider>(details, panel);
		details.GetComponent<PartDetailedStats>().ShowPanels(true);
		Host.Frames(30);
		// 99999 is an id no part was registered under, so the stats area is hidden.
		holder.Init(99999);
		Assert.False(details.Find("EnableItems").gameObject.activeSelf);
		holder.Init(13002, 0);
		Assert.True(details.Find("EnableItems").gameObject.activeSelf);
	}

	#endregion

	#region shop

	// A shop entry: name button, details opened by its button, mark buttons and the buy button
	static PartDetails AddPartDetails(Transform _page, int _partID)
	{
		Transform entry = Node(_page, "Details" + _partID).transform;
		// The details button calls Open and the buy button calls BuyButtonPressed on the entry's
		// own object.
		Button3D(entry, "DetailsButton", entry.gameObject, "Open");
		Button3D(entry, "Info/Details/EnableItems/Buy", entry.gameObject, "BuyButtonPressed");
		Add<TextMesh>(entry, "Info/Details/EnableItems/Text");
		for (int mark = 1; mark <= 4; ++mark)
			Button3D(entry, "MarkButtons/mk" + mark).gameObject.AddComponent<MarkButton>();
		PartDetails details = entry.gameObject.AddComponent<PartDetails>();
		// PartID is set after the entry's children exist but while its page is still inactive.
		details.PartID = _partID;
		return details;
	}

	static Button BuyButton(PartDetails _details)
	{
		// The buy button's Text and Enabled show whether a mark is owned, locked or for sale.
		return _details.transform.Find("Info/Details/EnableItems/Buy").GetComponent<Button>();
	}

	static void SelectMark(PartDetails _details, int _mark)
	{
		Click3D(_details.transform.Find("MarkButtons/mk" + _mark));
	}

	static int ServerCredits()
	{
		// LogUser fills info by reference. The index used below shows the user fields come first
		// and the stat track columns after them.
		string message = string.Empty;
		string[] info = null;
		Assert.True(new DatabasePHP().LogUser("Pilot", "pilot", ref message, ref info));
		return int.Parse(info[(int)DatabaseManager.UserInfo.COUNT + (int)StatsManager.StatTrackColumns.CREDITS]);
	}

	[Fact]
	public void ShopSellsTheMarksThePlayerCanBuy()
	{
		using DbServer.Server server = DbServer.Server.Start();
		Global.OnlineDBAccessAddress = "127.0.0.1";
		Global.OnlineBDAccessPort = server.Port.ToString();
		Global.CurrentDBMode = Global.DataBaseMode.Prod;
		// Player 4 is loaded online, so part stats and owned marks come from the server.
		LoadPlayer(4, true);

		GameObject page = new GameObject("ShopPage");
		page.SetActive(false);
		page.AddComponent<ShopPage>();
		PartSlot slot = Node(page.transform, "Slot13001").AddComponent<PartSlot>();
		Button3D(slot.transform, "Button", slot.gameObject, "ButtonPressed");
		slot.PartID = 13001;
		slot.Holder = AddPartHolder(page.transform, "PartHolder");
		int[] forSale = { 13001, 14001, 14002, 14003 };
		// ConvertAll keeps the order of forSale, so details[0] is the Ion Drive.
		PartDetails[] details = Array.ConvertAll(forSale, id => AddPartDetails(page.transform, id));
		page.SetActive(true);
		Host.Frame();

		Assert.Equal("Ion Drive", slot.transform.Find("Button").GetComponent<Button>().Text);
		Click3D(slot.transform.Find("Button"));
		Assert.Equal("Ion Drive I", Text(page.transform, "PartHolder/Title/Label"));

		// the Ion Drive: Mk1 owned, Mk3 beyond the player's mastery, Mk2 for sale
		PartDetails ionDrive = details[0];
		Assert.Equal("Owned", BuyButton(ionDrive).Text);
		SelectMark(ionDrive, 3);
		Assert.Equal("Locked", BuyButton(ionDrive).Text);
		Assert.False(BuyButton(ionDrive).Enabled);
		SelectMark(ionDrive, 2);
		Assert.Equal("Buy", BuyButton(ionDrive).Text);
		Click3D(ionDrive.transform.Find("DetailsButton"));
		// Thirty frames let the opened details settle before the buy button is pressed.
		Host.Frames(30);
		Click3D(BuyButton(ionDrive));
		Assert.Equal("Owned", BuyButton(ionDrive).Text);
		Assert.True(StatsManager.GetPart(13001).BoughtMarks[1]);
		// The mark 2 price of 1500 is charged on the server: 5000 − 1500 = 3500.
		Assert.Equal(5000 - 1500, ServerCredits());

		// two more Mk2 at 1500 each leave 500 credits: the third one is refused
		for (int i = 1; i < forSale.Length; ++i)
		{
			SelectMark(details[i], 2);
			Click3D(details[i].transform.Find("DetailsButton"));
		}
		Host.Frames(30);
		Click3D(BuyButton(details[1]));
		Click3D(BuyButton(details[2]));
		// 3500 − 1500 − 1500 leaves 500, below the price of the third mark 2.
		Assert.Equal(500, ServerCredits());
		// The refused purchase comes out of the click as an exception, whose message the test
		// checks. The part stays unbought and the credits are unchanged.
		Exception refused = Assert.ThrowsAny<Exception>(() => Click3D(BuyButton(details[3])));
		Assert.Contains("not enough credits", refused.Message);
		Assert.False(StatsManager.GetPart(14003).BoughtMarks[1]);
		Assert.Equal("Buy", BuyButton(details[3]).Text);
		Assert.Equal(500, ServerCredits());
	}

	#endregion
}
