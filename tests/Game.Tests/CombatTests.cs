using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Match start, dock, flight, weapons, projectiles and target locking (J16-J21).
// The GamePlay scene and the ship, part, projectile and carrier prefabs are editor assets that are not in the
// project: the tests build the objects they hold, with the names, hierarchy and fields the scripts look for.
public class CombatTests : GameTest
{
	// One ship in the hangar: part 1 mark 1 in every slot but the add-on and the wing weapons
	const string SHIP = "1:Falcon:0:1,1;1,1;1,1;1,1;1,1;1,1;1,1;1,1;1,1;0,0;1,1;0,0;0,0";
	const float WEAPON_DAMAGE = 40f, WEAPON_RANGE = 300f, LOCK_TIME = 0.1f, SHIELD = 500f, ENERGY = 400f;

	PhotonPlayer m_remote;
	PlayerSystem m_local, m_enemy;
	LoadingScreen m_loading;

	#region Hierarchy helpers
	// The object at _path under _root, made (with its parents) if missing
	static GameObject Node(GameObject _root, string _path)
	{
		Transform current = _root.transform;
		if (_path.Length > 0)
			foreach (string name in _path.Split('/'))
			{
				Transform child = current.Find(name);
				if (child == null)
				{
					child = new GameObject(name).transform;
					child.parent = current;
				}
				current = child;
			}
		return current.gameObject;
	}

	static T Add<T>(GameObject _root, string _path = "") where T : Component
	{
		return Node(_root, _path).AddComponent<T>();
	}

	// A scene root: its objects are made inactive and wake up together once their fields are set, as a scene loads
	static GameObject Root(string _name, List<GameObject> _scene)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		_scene.Add(go);
		return go;
	}
	#endregion

	#region Prefabs
	static Stats StatsOf(GameObject _prefab, params float[] _values)
	{
		Stats stats = _prefab.AddComponent<Stats>();
		for (int i = 0; i + 1 < _values.Length; i += 2)
			stats.YinStats[(int)_values[i]] = stats.YanStats[(int)_values[i]] = _values[i + 1];
		return stats;
	}

	// A part as its prefab holds it: the part script on its PhotonView and Stats, and its mark 1 with both modes
	static T PartPrefab<T>(string _path, params float[] _stats) where T : Part
	{
		GameObject prefab = Host.NewPrefab(_path + "1");
		prefab.AddComponent<PhotonView>();
		StatsOf(prefab, _stats);
		T part = prefab.AddComponent<T>();
		part.ShopID = 1;
		PartMarkInfo mark = Add<PartMarkInfo>(prefab, "Mark1");
		mark.YinMode = Add<PartModeInfo>(prefab, "Mark1/Yin");
		mark.YanMode = Add<PartModeInfo>(prefab, "Mark1/Yan");
		mark.YinMode.Traits = mark.YanMode.Traits = new Trait[0];
		return part;
	}

	// A weapon mount with its locking and firing systems; the Yin mode holds the effect and the resource
	static ShipMount MountPrefab<TWls, TFs, TEffect, TResource>(string _path, ShipMount.DeviceKind _kind, params float[] _stats)
		where TWls : WeaponLockingSystem where TFs : FiringSystem where TEffect : WeaponEffect where TResource : RessourceManager
	{
		ShipMount mount = PartPrefab<ShipMount>(_path, _stats);
		mount.DeviceType = _kind;
		mount.WLS = mount.gameObject.AddComponent<TWls>();
		mount.WLS.WeaponMount = mount;
		mount.WLS.Enemies = mount.WLS.Ships = true;
		mount.WLS.Passthrough = true;
		mount.WLS.enabled = false;
		mount.MountedFS = mount.gameObject.AddComponent<TFs>();
		mount.MountedFS.WeaponMount = mount;
		Node(mount.gameObject, "Graphics1");
		Node(mount.gameObject, "Graphics2");
		Add<TEffect>(mount.gameObject, "Mark1/Yin/WeaponEffect");
		Add<TResource>(mount.gameObject, "Mark1/Yin/ResourceManager");
		return mount;
	}

	static Transform Indicator<T>(string _path) where T : RadarIndicator
	{
		GameObject prefab = Host.NewPrefab(_path);
		prefab.AddComponent<UIPanel>();
		Node(prefab, "Indicators/NormalIndicator/MainIndicator").AddComponent<UISprite>();
		prefab.AddComponent<T>();
		return prefab.transform;
	}

	static void RegisterShip()
	{
		// Every targetable object makes its status effects and supply FX from these
		GameObject statusEffects = Host.NewPrefab("_Others/StatusEffects");
		for (int i = 0; i <= (int)DamageTypeManager.StatusEffects.EXPOSED; i++)
		{
			DamageTypeManager.StatusEffects effect = (DamageTypeManager.StatusEffects)i;
			StatusEffect status = effect == DamageTypeManager.StatusEffects.SHIELD_BURST
				? Add<ShieldBurst>(statusEffects, effect.ToString()) : Add<StatusEffect>(statusEffects, effect.ToString());
			status.StatusType = effect;
		}
		Host.NewPrefab("_FX/SupplyFX");

		GameObject ship = Host.NewPrefab("_Ships/Ship");
		ship.AddComponent<Rigidbody>().useGravity = false;
		ship.AddComponent<PhotonView>();
		ship.AddComponent<StatsModifier>();
		ship.AddComponent<TraitsManager>();
		ship.AddComponent<TargetingDisplay>();
		ShipTargetableObject target = ship.AddComponent<ShipTargetableObject>();
		target.ScreenAllyIndicatorPrefab = target.ScreenEnemyIndicatorPrefab = Indicator<TargetIndicator>("_HUD/ScreenIndicator");
		target.OffScreenAllyIndicatorPrefab = target.OffScreenEnemyIndicatorPrefab = Indicator<RadarIndicator>("_HUD/OffScreenIndicator");
		target.BlipIndicatorPrefab = Indicator<RadarIndicator>("_HUD/BlipIndicator");
		Ship shipScript = ship.AddComponent<Ship>();
		shipScript.TargetObj = target;
		shipScript.MultiplayerDisable = Node(ship, "MultiplayerDisable");
		Add<Camera>(ship, "MultiplayerDisable/TeleportCamera");
		foreach (string snow in new[] { "SpaceSnowFast", "SpaceSnowSlow", "SpaceSnowBoost" })
			Add<ParticleSystem>(ship, "MultiplayerDisable/" + snow);
		Add<GraphicFX>(ship, "PurgeFX");
		Node(ship, "Colliders");
		foreach (string nature in Part.PART_NATURE_NAME)
			Node(ship, "Parts/" + nature);

		// Hull: the ship's own stats, and the visuals every other part attaches to
		PartPrefab<GunShipHull>(StatsManager.PATH_HULLS, (int)Stats.StatName.Shield, SHIELD, (int)Stats.StatName.ShieldRechargeRate, 10,
			(int)Stats.StatName.Energy, ENERGY, (int)Stats.StatName.EnergyRechargeRate, 100, (int)Stats.StatName.Handling, 700,
			(int)Stats.StatName.Speed, 10, (int)Stats.StatName.BoostSpeed, 10, (int)Stats.StatName.LockingSpeed, 100,
			(int)Stats.StatName.TargetingWidth, 100, (int)Stats.StatName.TargetingDistance, 100);
		GameObject hull = Host.NewPrefab("_Parts/_Visuals/_Hulls/1_v");
		foreach (string holder in new[] { "BodyThruster1", "BodyThruster2", "BodyWeapon1", "BodyWeapon2", "Wing1", "Wing2", "Cockpit" })
			Node(hull, "Body/" + holder);
		Add<MeshRenderer>(hull, "Body/shieldBody");
		Add<SphereCollider>(hull, "BCollider").radius = 2f;
		PartPrefab<Cockpit>(StatsManager.PATH_COCKPITS);
		Host.NewPrefab("_Parts/_Visuals/_Cockpits/1_v");
		PartPrefab<Wings>(StatsManager.PATH_WINGS);
		GameObject wings = Host.NewPrefab("_Parts/_Visuals/_Wings/1_v");
		foreach (string wing in new[] { "Wing1Model", "Wing2Model" })
		{
			Add<MeshRenderer>(wings, wing + "/shieldWing");
			foreach (string holder in new[] { "WingWeapon1", "WingWeapon2", "WingThruster1", "WingThruster2" })
				Node(wings, wing + "/" + holder);
		}
		Add<BoxCollider>(wings, "WCollider1");
		Add<BoxCollider>(wings, "WCollider2");
		PartPrefab<Thrusters>(StatsManager.PATH_THRUSTERS);
		GameObject thrusters = Host.NewPrefab("_Parts/_Visuals/_Thrusters/1_v");
		Add<ThrusterFX>(thrusters, "Thruster1/FX");
		Add<Light>(thrusters, "ThrusterLight");
		PartPrefab<PowerCore>(StatsManager.PATH_POWER_CORES);
		PartPrefab<Shield>(StatsManager.PATH_SHIELDS);
		PartPrefab<MainComputer>(StatsManager.PATH_MAIN_COMPUTERS);
		PartPrefab<WeaponControlUnit>(StatsManager.PATH_WEAPON_CONTROL_UNITS);

		// Species ability: heals its own ship at once, then cools down
		ShipMount device = MountPrefab<SelfWLS, InstantWeapon, PunctualHealing, CoolDownManager>(StatsManager.PATH_SPECIES_ABILITIES,
			ShipMount.DeviceKind.SPECIES_ABILITY, (int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.MaximumRange, 10);
		Node(device.gameObject, "Mark1/Yin/ResourceManager").GetComponent<CoolDownManager>().COOLDOWN_TIME = 5f;
		device.MountedFS.EffectDoneByLocalPlayer = true;

		// Main weapon: rockets that hit the target they were locked on
		ShipMount weapon = MountPrefab<FrontWLS, ProjectileLauncher, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS,
			ShipMount.DeviceKind.MAIN_WEAPON, (int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME,
			(int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.FireRate, 0.25f, (int)Stats.StatName.Ammo, 3,
			(int)Stats.StatName.Damage, WEAPON_DAMAGE, (int)Stats.StatName.NumberOfProjectiles, 1);
		((ProjectileLauncher)weapon.MountedFS).NB_YinProjectilesInstantiate = 3;
		weapon.MountedFS.YinTargetRequired = true;
		GameObject rocket = Host.NewPrefab("_Projectiles/Rocket");
		rocket.AddComponent<PhotonView>();
		rocket.AddComponent<Rigidbody>().useGravity = false;
		Rocket rocketScript = rocket.AddComponent<Rocket>();
		rocketScript.Name = "Rocket";
		rocketScript.MAX_LIFESPAN = 5f;
		Add<SphereCollider>(rocket, "NormalGraphics/Projectile/Collider").isTrigger = true;
		Add<ProjectileCollision>(rocket, "NormalGraphics/Projectile/Collider");
		Node(weapon.gameObject, "Mark1").GetComponent<PartMarkInfo>().YinMode.MainFX = rocket.transform;
	}

	// Both carriers: the hull with its dock, its nine parts (the cannon battery among them), no turret
	static void RegisterCarrier()
	{
		GameObject carrier = Host.NewPrefab("_Carriers/Carrier");
		carrier.AddComponent<PhotonView>();
		Carrier carrierScript = carrier.AddComponent<Carrier>();
		carrierScript.m_cannonBatteryTargetPoints = new Vector3[5];
		Node(carrier, "TurretPositions");
		Node(carrier, "HangarCameraHolder");
		Node(carrier, "Parts");
		Add<IndicatorDisplay>(carrier, "DockIndicator");
		carrierScript.HangarAccessShield = Node(carrier, "HangarAccessShield");
		carrierScript.CoreAccessShieldsHolder = Node(carrier, "CoreAccessShields");
		carrierScript.CoreAccessDoorsHolder = Node(carrier, "CoreAccessDoors");
		foreach (string door in new[] { "Left/OpenDoorDetector", "Left/CloseDoorDetector", "Right/OpenDoorDetector", "Right/CloseDoorDetector" })
			Node(carrierScript.CoreAccessDoorsHolder, door);
		for (int i = 0; i < carrierScript.CarrierPartsPrefab.Length; i++)
		{
			GameObject part = Host.NewPrefab("_Carriers/CarrierPart" + i);
			part.AddComponent<PhotonView>();
			CarrierPartTargetableObject target = part.AddComponent<CarrierPartTargetableObject>();
			target.HitColliderContainers = new Transform[0];
			Node(part, "LockingColliders");
			CarrierPart partScript = i == (int)Carrier.CarrierPartID.CANNON_BATTERY ? part.AddComponent<CannonBattery>() : part.AddComponent<CarrierPart>();
			partScript.TargetObj = target;
			partScript.Name = ((Carrier.CarrierPartID)i).ToString();
			partScript.Max_Health = 1000f;
			carrierScript.CarrierPartsPrefab[i] = part.transform;
			if (partScript is CannonBattery cannon)
			{
				Add<GraphicFX>(part, "Visuals/Top/GraphicFX");
				Node(part, "Visuals/Top/GraphicFX/ParticleSystems/ChargeEnergy/Shot/Collision");
				Add<Animator>(part, "Visuals/Top");
				cannon.ShootAnimTrans = cannon.transform.Find("Visuals/Top");
				cannon.RotationTransforms = new[] { cannon.ShootAnimTrans };
			}
		}
	}
	#endregion

	#region Scenes
	// The match scene: spawn, target list, health sync, loading screen, cameras, the HUD with the dock menu, the dock and the map
	void BuildGamePlay()
	{
		List<GameObject> scene = new List<GameObject>();

		Root("Spawn", scene).AddComponent<SpawnScript>();
		Root("ConnectedShipList", scene).AddComponent<ConnectedShipList>();
		Root("RPCManager", scene).AddComponent<RPCManager>();
		Root("FXWorld", scene);
		m_loading = Root("LoadingScreen", scene).AddComponent<LoadingScreen>();

		GameObject mainCamera = Root("MainCamera", scene);
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<CameraShaker>();
		mainCamera.AddComponent<ShipCamera>().IsTeleportCamera = false;

		GameObject hudCamera = Root("HUDCamera", scene);
		hudCamera.AddComponent<Camera>();
		HUDCamera hudCameraScript = hudCamera.AddComponent<HUDCamera>();
		hudCameraScript.RadarHolder = Root("Radar", scene).transform;
		hudCameraScript.CrosshairsHolder = Root("Crosshairs", scene).transform;
		GameObject hud = Root("HUD", scene);
		foreach (string bar in new[] { "MiddlePanel/ShieldBar", "MiddlePanel/EnergyBar", "LeftPanel/ShieldBar" })
		{
			Add<UISprite>(hud, bar + "/Bar/Foreground");
			Add<UISprite>(hud, bar + "/Bar/Background");
			Add<UISlider>(hud, bar + "/Bar");
			Add<UIProgressBar>(hud, bar);
		}
		foreach (string holder in new[] { "RightPanel/WingWeapon1", "RightPanel/WingWeapon2", "MiddlePanel/DamageTypes/Icon1",
			"MiddlePanel/DamageTypes/Icon2", "MiddlePanel/DamageTypes/Icon3", "MiddlePanel/DamageTypes/Icon4", "TopPanel/LeftSide",
			"TopPanel/RightSide", "LockingArea/DamageCursor", "ShipPreview/PreviewHolder" })
			Node(hud, holder);
		for (int i = 1; i <= 10; i++)
			Node(hud, "RightPanel/StatusEffects/Icon" + i);
		Add<UISprite>(hud, "MiddlePanel/PurgeZone/Icon");
		Add<UILabel>(hud, "LeftPanel/Distance");
		Add<UILabel>(hud, "LeftPanel/TargetName/Label");
		Add<FocusTargetDisplay>(hud, "LeftPanel");
		Add<FocusCamera>(hud, "FocusCamera");
		foreach (string point in new[] { "BottomLeftPoint", "BottomRightPoint", "TopLeftPoint", "TopRightPoint" })
			Node(hud, "LockingArea/AimingArea/" + point);
		GameObject warnings = Root("WeaponWarnings", scene);
		foreach (string warning in new[] { "MainWeapon", "WingWeapon" })
		{
			Add<UILabel>(warnings, warning + "/Message");
			Add<UIPanel>(warnings, warning);
		}
		Add<AimingArea>(hud, "LockingArea");
		hudCameraScript.Hud = hud.AddComponent<HUD3D>();
		GameObject alerts = Root("Alerts", scene);
		Add<UILabel>(alerts, "Alert0/Label");
		Add<Alert>(alerts, "Alert0");
		alerts.AddComponent<AlertManager>();
		Root("GameChat", scene).AddComponent<GameChat>();
		Root("MSIndicator", scene).AddComponent<MeshRenderer>();

		// The dock menu: four player slots of three ship slots, the launch button, the ship and carrier overviews
		GameObject dockMenu = Root("DockMenu", scene);
		for (int i = 1; i <= 4; i++)
		{
			string slot = "TopPanel/ShipSelectionPanel/PlayerSlot" + i;
			for (int j = 0; j < 3; j++)
				Add<DockShipSlot>(dockMenu, slot + "/ShipSlot" + j);
			Add<DockPlayerSlot>(dockMenu, slot);
		}
		Add<UILabel>(dockMenu, "TopPanel/ActionButton/Label");
		Add<UIButton>(dockMenu, "TopPanel/ActionButton");
		UIButtonClickEvent actionButton = Add<UIButtonClickEvent>(dockMenu, "TopPanel/ActionButton");
		actionButton.EventReceiver = dockMenu;
		actionButton.FunctionName = "OnActionButtonPressed";
		Add<UILabel>(dockMenu, "TopPanel/ShipOverview/1ShipName/Label");
		Node(dockMenu, "TopPanel/ShipOverview/2SmallInfo");
		Add<ShipOverviewSmall>(dockMenu, "TopPanel/ShipOverview");
		GameObject carrierOverview = Node(dockMenu, "BottomPanel/CarrierOverview");
		foreach (string points in new[] { "IntegrityPoints/AllyPoints/Points", "IntegrityPoints/EnemyPoints/Points" })
			Add<DotBar>(carrierOverview, points).DotPrefab = Host.NewPrefab("_HUD/Dot").transform;
		Add<UILabel>(carrierOverview, "AltDisplay");
		Add<UILabel>(carrierOverview, "CannonTimer");
		Add<UITexture>(carrierOverview, "Overview/AllyCarrier");
		Add<UITexture>(carrierOverview, "Overview/EnemyCarrier");
		Node(carrierOverview, "PartsOverview");
		carrierOverview.AddComponent<CarrierOverview>();
		GameObject sharing = Root("SharingManager", scene);
		Add<UILabel>(sharing, "SharingDisplay/PlayerName");
		Add<UIPanel>(sharing, "SharingDisplay");
		sharing.AddComponent<ShareShipManager>();
		hudCameraScript.DockMenuObj = dockMenu.AddComponent<DockMenu>();
		Root("DockTeam", scene).AddComponent<Dock>();

		GameObject map = Root("Map", scene);
		Node(map, "Carriers/CarrierFriendly");
		Node(map, "Carriers/CarrierEnemy");
		foreach (string cursor in new[] { "Player", "Friendly", "FriendlyDecoy", "Enemy" })
		{
			Add<UISprite>(map, "Cursors/" + cursor + "/Sprite");
			Add<MapCursor>(map, "Cursors/" + cursor);
		}
		map.AddComponent<Map>();

		foreach (GameObject root in scene)
			root.SetActive(true);
	}

	// The match: after login (the hangar player), in a room with an enemy player, both in the lobby; the master launches it
	void StartMatch()
	{
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.player.name = "Pilot";
		PhotonNetwork.CreateRoom("Match", true, true, 8);
		m_remote = PhotonNetwork.AddRemotePlayer("Enemy");
		RegisterShip();
		RegisterCarrier();
		Host.Scenes["GamePlay"] = BuildGamePlay;
		ConnectedShipList.LoadLevelEventReceivers.Clear();

		GameObject master = new GameObject("ConnectMaster");
		master.AddComponent<NetworkLoadLevel>();
		ConnectPhotonMaster connectMaster = master.AddComponent<ConnectPhotonMaster>();

		GameObject global = new GameObject("Global");
		global.AddComponent<PhotonView>();
		global.AddComponent<Global>();
		for (int i = 0; i < ControlsInput.MAX_PROFILE; i++)
			Add<custom_inputs>(global, "Inputs" + i);
		ControlsInput.InitControlsInput();
		ControlsInput.CurrentProfileIndex = (int)ControlsInput.ControllerType.MOUSE;

		GameObject networkEntity = new GameObject("NetworkEntity");
		networkEntity.AddComponent<PhotonView>();
		networkEntity.AddComponent<ShipControls>();
		PlayerSystem hangarPlayer = networkEntity.AddComponent<PlayerSystem>();
		hangarPlayer.PlayerName = "Pilot";
		hangarPlayer.PlayerShipsHangar = new List<ShipInfo>(hangarPlayer.StringToShipInfoArray(SHIP));
		hangarPlayer.ChosenShipsIndex = new[] { 0, 0 };
		hangarPlayer.TeamID = 1;
		Global.LocalPlayerSystem = hangarPlayer;
		new GameObject("StatsManager").AddComponent<StatsManager>();
		StatsManager.LoadDroneShips(SHIP);

		GameObject lobby = new GameObject("Lobby");
		lobby.AddComponent<PhotonView>();
		Node(lobby, "Players");
		LobbySystem lobbySystem = lobby.AddComponent<LobbySystem>();
		List<LobbySlot> slots = new List<LobbySlot>();
		for (int i = 0; i < 2 * Global.MAX_PLAYER_TEAM; i++)
		{
			GameObject slot = new GameObject("Slot" + i);
			foreach (string label in new[] { "Label", "SlotName" })
				Add<UILabel>(slot, label);
			Add<UIPopupList>(slot, "Ship1");
			Add<UIPopupList>(slot, "Ship2");
			slot.AddComponent<UIButton>();
			LobbySlot lobbySlot = slot.AddComponent<LobbySlot>();
			lobbySlot.SlotID = i;
			slots.Add(lobbySlot);
		}
		lobbySystem.InitLobbySlots(slots.ToArray());

		m_local = LobbyPlayer(PhotonNetwork.player, 0, 1);
		m_enemy = LobbyPlayer(m_remote, Global.MAX_PLAYER_TEAM, 2);
		m_enemy.PlayerShipsHangar = hangarPlayer.PlayerShipsHangar;
		m_enemy.ChosenShipsIndex = new[] { 0, 0 };
		Host.Frame();

		connectMaster.LaunchGame();
		for (int i = 0; i < 200 && !Global.GameStarted; i++)
			Host.Frame();
	}

	static PlayerSystem LobbyPlayer(PhotonPlayer _owner, int _slot, int _team)
	{
		GameObject go = new GameObject("Player" + _owner.ID);
		go.AddComponent<PhotonView>();
		PlayerSystem player = go.AddComponent<PlayerSystem>();
		player.SetPlayerSystem(_owner, _owner.ID - 1);
		player.LobbySlot = _slot;
		player.TeamID = _team;
		return player;
	}
	#endregion

	[Fact]
	public void MatchStartSpawnsEachPlayersShipsAtItsTeamsPlace()
	{
		StartMatch();

		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.True(Global.Spawn.InitStepsComplete);
		Assert.True(Global.GameStarted);
		Assert.False(m_loading.gameObject.activeSelf);
		for (int j = 0; j < 3; j++)
		{
			Ship ship = m_local.PlayerShips[j];
			Assert.Equal(SpawnScript.PlayerStartingPos[0] + new Vector3(-700, 0, 0) + new Vector3(0, j * 5, 0), ship.transform.position);
			Assert.Equal(10 + j, ship.TargetObj.TargetID);
			Assert.Equal(20 + j, m_enemy.PlayerShips[j].TargetObj.TargetID);
			Assert.True(ship.Docked);
		}
		Assert.Same(m_local.PlayerShips[0], m_local.PlayerCurrentShip);
		Assert.Equal(3, ConnectedShipList.GetAllyTargetableShips(10).Count);
		Assert.Equal(3, ConnectedShipList.GetEnemyTargetableShips(10).Count);
		Assert.Equal(SHIELD, m_local.PlayerShips[0].TargetObj.TargetHealth);
	}
}
