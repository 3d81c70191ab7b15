using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Match start, dock, flight, weapons, projectiles and target locking.
// The GamePlay scene and the ship, part, projectile and carrier prefabs are editor assets that are not in the
// project: the tests build the objects they hold, with the names, hierarchy and fields the scripts look for.
public class CombatTests : GameTest
{
	// Part 1 mark 1 in every slot, weapon 2 in the first wing, no add-on nor second wing weapon: one ship in the hangar, the drone
	const string PARTS = "1,1;1,1;1,1;1,1;1,1;1,1;1,1;1,1;1,1;0,0;1,1;2,1;0,0";
	/// <summary>
	/// SHIP is parsed into the hangar that every lobby player shares, and DRONE into StatsManager's
	/// drone ships. Both carry the same PARTS.
	/// </summary>
	const string SHIP = "1:Falcon:0:" + PARTS, DRONE = "0:Drone:1:" + PARTS;
	/// <summary>
	/// Engage puts the enemy 100 m ahead, inside both WEAPON_RANGE and AREA_RANGE. AREA_RANGE + 50,
	/// 250 m, takes it out of the wing weapon's reach. SHIELD is the hull's stat, so a ship starts
	/// at 500 and each hit of WEAPON_DAMAGE takes 40 off it.
	/// </summary>
	const float WEAPON_DAMAGE = 40f, WEAPON_RANGE = 300f, AREA_RANGE = 200f, LOCK_TIME = 0.1f, SHIELD = 500f, ENERGY = 400f;

	/// <summary>
	/// Set by StartMatch: the lobby PlayerSystems of the local player, the first mate and the
	/// enemy.
	/// </summary>
	PhotonPlayer m_mateOwner, m_enemyOwner;
	PlayerSystem m_local, m_mate, m_enemy;
	LoadingScreen m_loading;

	#region Hierarchy helpers
	// A scene root: its objects are made inactive and wake up together once their fields are set, as a scene loads
	static GameObject Root(string _name, List<GameObject> _scene, bool _networked = false)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		if (_networked)
			go.AddComponent<PhotonView>();
		_scene.Add(go);
		return go;
	}
	#endregion

	#region Prefabs
	// A part as its prefab holds it: the part script on its PhotonView and Stats (pairs of Stats.StatName and value), and its
	// mark 1 with both modes
	static T PartPrefab<T>(string _path, params float[] _stats) where T : Part
	{
		T part = GameTest.PartPrefab<T>(_path, 1);
		SetStats(part, _stats);
		return part;
	}

	/// <summary>
	/// Pairs of stat index and value; Yin and Yan both get the value. A trailing value without its
	/// pair is ignored, and an empty list leaves the stats as they are. Indices are cast from
	/// float, so only whole numbers name a stat.
	/// </summary>
	static void SetStats(Part _part, float[] _stats)
	{
		Stats stats = _part.GetComponent<Stats>();
		for (int i = 0; i + 1 < _stats.Length; i += 2)
			stats.YinStats[(int)_stats[i]] = stats.YanStats[(int)_stats[i]] = _stats[i + 1];
	}

	// A weapon mount with its locking and firing systems; the Yin mode holds the effect and the resource
	static ShipMount MountPrefab<TWls, TFs, TEffect, TResource>(string _path, ShipMount.DeviceKind _kind, params float[] _stats)
		where TWls : WeaponLockingSystem where TFs : FiringSystem where TEffect : WeaponEffect where TResource : RessourceManager
	{
		ShipMount mount = GameTest.MountPrefab<TWls, TFs, TEffect, TResource>(_path, 1, _kind);
		SetStats(mount, _stats);
		return mount;
	}

	/// <summary>
	/// The three widgets under Indicators/NormalIndicator are made before the indicator script is
	/// added.
	/// </summary>
	static Transform Indicator<T>(string _path) where T : RadarIndicator
	{
		GameObject prefab = Host.NewPrefab(_path);
		prefab.AddComponent<UIPanel>();
		Add<UISprite>(prefab, "Indicators/NormalIndicator/MainIndicator");
		Add<UILabel>(prefab, "Indicators/NormalIndicator/Distance");
		Add<UILabel>(prefab, "Indicators/NormalIndicator/Name");
		prefab.AddComponent<T>();
		return prefab.transform;
	}

	static void RegisterShip()
	{
		// Every targetable object makes its status effects and supply FX from these
		GameObject statusEffects = Host.NewPrefab("_Others/StatusEffects");
		// One child per StatusEffects value from 0 to EXPOSED inclusive, named after the value;
		// only SHIELD_BURST gets the ShieldBurst type.
		for (int i = 0; i <= (int)DamageTypeManager.StatusEffects.EXPOSED; i++)
		{
			DamageTypeManager.StatusEffects effect = (DamageTypeManager.StatusEffects)i;
			StatusEffect status = effect == DamageTypeManager.StatusEffects.SHIELD_BURST
				? Add<ShieldBurst>(statusEffects, effect.ToString()) : Add<StatusEffect>(statusEffects, effect.ToString());
			status.StatusType = effect;
		}
		GameObject supplyFX = Host.NewPrefab("_FX/SupplyFX");
		// One GraphicFX per SupplyTypes value below Count, named after the value.
		for (int i = 0; i < (int)TargetableObject.SupplyTypes.Count; i++)
			Add<GraphicFX>(supplyFX, ((TargetableObject.SupplyTypes)i).ToString());

		GameObject ship = Host.NewPrefab("_Ships/Ship");
		ship.AddComponent<Rigidbody>().useGravity = false;
		ship.AddComponent<PhotonView>();
		ship.AddComponent<StatsModifier>();
		ship.AddComponent<TraitsManager>();
		TargetingDisplay targeting = ship.AddComponent<TargetingDisplay>();
		ShipTargetableObject target = ship.AddComponent<ShipTargetableObject>();
		// Ally and enemy indicators share one prefab each; the decoy test loads these same paths
		// again.
		target.ScreenAllyIndicatorPrefab = target.ScreenEnemyIndicatorPrefab = Indicator<TargetIndicator>("_HUD/ScreenIndicator");
		target.OffScreenAllyIndicatorPrefab = target.OffScreenEnemyIndicatorPrefab = Indicator<RadarIndicator>("_HUD/OffScreenIndicator");
		target.BlipIndicatorPrefab = Indicator<RadarIndicator>("_HUD/BlipIndicator");
		Ship shipScript = ship.AddComponent<Ship>();
		shipScript.TargetObj = target;
		targeting.PlayerShip = shipScript;
		shipScript.MultiplayerDisable = Node(ship, "MultiplayerDisable");
		Add<Camera>(ship, "MultiplayerDisable/TeleportCamera");
		foreach (string snow in new[] { "SpaceSnowFast", "SpaceSnowSlow", "SpaceSnowBoost" })
			Add<ParticleSystem>(ship, "MultiplayerDisable/" + snow);
		Add<GraphicFX>(ship, "PurgeFX");
		Node(ship, "Colliders");
		// One holder under Parts for each part nature.
		foreach (string nature in Part.PART_NATURE_NAME)
			Node(ship, "Parts/" + nature);

		// Hull: the ship's own stats, and the visuals every other part attaches to
		PartPrefab<GunShipHull>(StatsManager.PATH_HULLS + 1, (int)Stats.StatName.Shield, SHIELD, (int)Stats.StatName.ShieldRechargeRate, 10,
			(int)Stats.StatName.Energy, ENERGY, (int)Stats.StatName.EnergyRechargeRate, 100, (int)Stats.StatName.Handling, 700,
			(int)Stats.StatName.Speed, 10, (int)Stats.StatName.BoostSpeed, 10, (int)Stats.StatName.LockingSpeed, 100,
			(int)Stats.StatName.TargetingWidth, 100, (int)Stats.StatName.TargetingDistance, 100);
		// The hull visual's holders carry the names the other parts are placed under. Its
		// BCollider ends up under the ship's Colliders, where the tests take it as the ship's body
		// in trigger messages.
		GameObject hull = Host.NewPrefab("_Parts/_Visuals/_Hulls/1_v");
		foreach (string holder in new[] { "BodyThruster1", "BodyThruster2", "BodyWeapon1", "BodyWeapon2", "Wing1", "Wing2", "Cockpit" })
			Node(hull, holder);
		Add<MeshRenderer>(hull, "shieldBody");
		Add<SphereCollider>(hull, "BCollider").radius = 2f;
		PartPrefab<Cockpit>(StatsManager.PATH_COCKPITS + 1);
		Host.NewPrefab("_Parts/_Visuals/_Cockpits/1_v");
		PartPrefab<Wings>(StatsManager.PATH_WINGS + 1);
		WingsVisualPrefab("_Parts/_Visuals/_Wings/1_v");
		PartPrefab<Thrusters>(StatsManager.PATH_THRUSTERS + 1);
		ThrustersVisualPrefab("_Parts/_Visuals/_Thrusters/1_v");
		PartPrefab<PowerCore>(StatsManager.PATH_POWER_CORES + 1);
		PartPrefab<Shield>(StatsManager.PATH_SHIELDS + 1);
		PartPrefab<MainComputer>(StatsManager.PATH_MAIN_COMPUTERS + 1);
		PartPrefab<WeaponControlUnit>(StatsManager.PATH_WEAPON_CONTROL_UNITS + 1);

		// Species ability: restores its own ship's shield at once, then cools down
		ShipMount device = MountPrefab<SelfWLS, InstantWeapon, PunctualHealing, CoolDownManager>(StatsManager.PATH_SPECIES_ABILITIES + 1,
			ShipMount.DeviceKind.SPECIES_ABILITY, (int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.MaximumRange, 10);
		// 5 s: the waits of 250 frames in the ability tests have to outlast what is left of it.
		Node(device.gameObject, "Mark1/Yin/ResourceManager").GetComponent<CoolDownManager>().COOLDOWN_TIME = 5f;
		// Heal equals SHIELD: from 100 the test expects exactly SHIELD back, not 600.
		Node(device.gameObject, "Mark1/Yin/WeaponEffect").GetComponent<PunctualHealing>().Heal = SHIELD;
		device.MountedFS.EffectDoneByLocalPlayer = true;

		// Main weapon: missiles that home on the target they were locked on
		ShipMount weapon = MountPrefab<FrontWLS, ProjectileLauncher, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 1,
			ShipMount.DeviceKind.MAIN_WEAPON, (int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME,
			(int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.FireRate, 0.25f, (int)Stats.StatName.Ammo, 3,
			(int)Stats.StatName.Damage, WEAPON_DAMAGE, (int)Stats.StatName.NumberOfProjectiles, 1);
		weapon.MountedFS.YinTargetRequired = true;
		((ProjectileLauncher)weapon.MountedFS).NB_YinProjectilesInstantiate = 4;

		// Wing weapon: hits at once every target locked around the ship
		MountPrefab<AOEWLS, InstantWeapon, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 2, ShipMount.DeviceKind.SECONDARY_WEAPON,
			(int)Stats.StatName.MaximumRange, AREA_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME, (int)Stats.StatName.MaxLockedTarget, 2,
			(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.Ammo, 5, (int)Stats.StatName.Damage, WEAPON_DAMAGE);

		// The missile registers under _Projectiles/Missile and becomes the Yin mode's MainFX.
		Node(weapon.gameObject, "Mark1").GetComponent<PartMarkInfo>().YinMode.MainFX = ProjectilePrefab<Missiles>("Missile").transform;
	}

	// A projectile the launchers instantiate through Photon, its trigger colliders under NormalGraphics/Projectile
	static T ProjectilePrefab<T>(string _name, params string[] _colliders) where T : Projectile
	{
		GameObject prefab = Host.NewPrefab("_Projectiles/" + _name);
		prefab.AddComponent<PhotonView>();
		prefab.AddComponent<Rigidbody>().useGravity = false;
		T projectile = prefab.AddComponent<T>();
		projectile.Name = _name;
		projectile.MAX_LIFESPAN = 5f;
		// Without names there is one collider called Collider. Each named collider gets a trigger
		// sphere and its own ProjectileCollision on the same child.
		foreach (string collider in _colliders.Length > 0 ? _colliders : new[] { "Collider" })
		{
			Add<SphereCollider>(prefab, "NormalGraphics/Projectile/" + collider).isTrigger = true;
			Add<ProjectileCollision>(prefab, "NormalGraphics/Projectile/" + collider);
		}
		// Done after every collider exists, so the colliders take the Projectiles layer too.
		prefab.SetLayerRecursively(LayerMask.NameToLayer("Projectiles"));
		return projectile;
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
		Add<BoxCollider>(carrier, "DockingCollider").isTrigger = true;
		Add<DockingCollision>(carrier, "DockingCollider");
		Add<BoxCollider>(carrier, "LeavingDockCollider").isTrigger = true;
		Add<LeavingDockCollision>(carrier, "LeavingDockCollider");
		carrierScript.HangarAccessShield = Node(carrier, "HangarAccessShield");
		carrierScript.CoreAccessShieldsHolder = Node(carrier, "CoreAccessShields");
		carrierScript.CoreAccessDoorsHolder = Node(carrier, "CoreAccessDoors");
		foreach (string door in new[] { "Left/OpenDoorDetector", "Left/CloseDoorDetector", "Right/OpenDoorDetector", "Right/CloseDoorDetector" })
			Node(carrierScript.CoreAccessDoorsHolder, door);
		// The array's length, set by Carrier, gives the number of parts. Index i is read as a
		// CarrierPartID, and only CANNON_BATTERY gets the CannonBattery type.
		for (int i = 0; i < carrierScript.CarrierPartsPrefab.Length; i++)
		{
			GameObject part = Host.NewPrefab("_Carriers/CarrierPart" + i);
			part.AddComponent<PhotonView>();
			CarrierPartTargetableObject target = part.AddComponent<CarrierPartTargetableObject>();
			// Left empty: these parts have no hit collider containers.
			target.HitColliderContainers = new Transform[0];
			Add<BoxCollider>(part, "LockingColliders/Collider1");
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
				// Found after Add made the Visuals/Top child, so it is not null;
				// RotationTransforms holds that one transform.
				cannon.ShootAnimTrans = cannon.transform.Find("Visuals/Top");
				cannon.RotationTransforms = new[] { cannon.ShootAnimTrans };
			}
		}
	}

	// The main weapon as another kind of the same stats: ammo 3, one target locked in its front cone, a shot each quarter second
	static ShipMount MainWeapon<TFs>(Transform _mainFX) where TFs : FiringSystem
	{
		// The same stats as RegisterShip's main weapon, plus ProjectileRange, with both modes'
		// MainFX set. It is called from a _prefabs action, after RegisterShip, on the same path.
		ShipMount weapon = MountPrefab<FrontWLS, TFs, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 1, ShipMount.DeviceKind.MAIN_WEAPON,
			(int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.ProjectileRange, WEAPON_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME,
			(int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.FireRate, 0.25f, (int)Stats.StatName.Ammo, 3,
			(int)Stats.StatName.Damage, WEAPON_DAMAGE, (int)Stats.StatName.NumberOfProjectiles, 1);
		PartMarkInfo mark = Node(weapon.gameObject, "Mark1").GetComponent<PartMarkInfo>();
		mark.YinMode.MainFX = mark.YanMode.MainFX = _mainFX;
		weapon.MountedFS.YinTargetRequired = true;
		return weapon;
	}

	// A ray's FX: its lines, the ray's start, shot and explosion particles
	static Transform BeamFXPrefab()
	{
		// BeamFX is added after its line and particle children exist.
		GameObject fx = Host.NewPrefab("_FX/Beam");
		Add<LineRenderer>(fx, "NormalGraphics/Line");
		foreach (string system in new[] { "RayParent/RayStart", "ParticleSystems/RayShot", "ParticleSystems/Explosion", "ExplosionHit" })
			Add<ParticleSystem>(fx, system);
		return fx.AddComponent<BeamFX>().transform;
	}
	#endregion

	#region Scenes
	// The match scene: spawn, target list, health sync, loading screen, cameras, the HUD with the dock menu, the dock and the map
	void BuildGamePlay()
	{
		List<GameObject> scene = new List<GameObject>();

		// Spawn, RPCManager, GameChat, SharingManager and DockTeam are networked: Root gives each
		// a PhotonView.
		Root("Spawn", scene, true).AddComponent<SpawnScript>();
		Root("RPCManager", scene, true).AddComponent<RPCManager>();
		Root("ConnectedShipList", scene).AddComponent<ConnectedShipList>();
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
		GameObject warnings = Root("WeaponWarnings", scene);
		foreach (string warning in new[] { "MainWeapon", "WingWeapon" })
		{
			Add<UILabel>(warnings, warning + "/Message");
			Add<UIPanel>(warnings, warning);
		}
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
		Add<Camera>(hud, "FocusCamera");
		Add<FocusCamera>(hud, "FocusCamera");
		// The aiming area 10 m in front of the HUD camera, its corners on its plane (the ship's aiming zone size keeps them there)
		Node(hud, "LockingArea/AimingArea").transform.localPosition = new Vector3(0f, 0f, 10f);
		// Corner i takes x = -2 for even i and y = -2 for i below 2, so BottomLeft (-2, -2),
		// BottomRight (2, -2), TopLeft (-2, 2) and TopRight (2, 2). The names must keep this
		// order.
		string[] corners = { "BottomLeftPoint", "BottomRightPoint", "TopLeftPoint", "TopRightPoint" };
		for (int i = 0; i < corners.Length; i++)
			Node(hud, "LockingArea/AimingArea/" + corners[i]).transform.localPosition = new Vector3(i % 2 == 0 ? -2f : 2f, i < 2 ? -2f : 2f, 0f);
		Add<AimingArea>(hud, "LockingArea");
		hudCameraScript.Hud = hud.AddComponent<HUD3D>();
		GameObject alerts = Root("Alerts", scene);
		Add<UILabel>(alerts, "Alert0/Label");
		Add<Alert>(alerts, "Alert0");
		alerts.AddComponent<AlertManager>();
		GameObject chat = Root("GameChat", scene, true);
		chat.AddComponent<GameChat>().AlertSound = chat.AddComponent<AudioSource>();
		Root("MSIndicator", scene).AddComponent<MeshRenderer>();

		// The dock menu: four player slots of three ship slots, the launch button, the ship and carrier overviews
		GameObject sharing = Root("SharingManager", scene, true);
		Add<UILabel>(sharing, "SharingDisplay/PlayerName");
		Add<UIPanel>(sharing, "SharingDisplay");
		sharing.AddComponent<ShareShipManager>();
		GameObject dockMenu = Root("DockMenu", scene);
		// Slots are named from 1 and ship slots from 0, while SelectShipSlot and PlayerSlots count
		// player slots from 0.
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
		// A string, so the compiler does not catch a rename of the dock menu's handler.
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
		hudCameraScript.DockMenuObj = dockMenu.AddComponent<DockMenu>();
		Root("DockTeam", scene, true).AddComponent<Dock>();

		TerrainRandomator terrain = Root("Terrain", scene).AddComponent<TerrainRandomator>();
		// One cube per area; StartMatch registers one _Terrain/A<i>_Cube_1 prefab for each of the
		// AREA_AMOUNT areas.
		terrain.CubeAmounts = new[] { 1, 1, 1 };

		GameObject map = Root("Map", scene);
		Node(map, "Carriers/CarrierFriendly");
		Node(map, "Carriers/CarrierEnemy");
		foreach (string cursor in new[] { "Player", "Friendly", "FriendlyDecoy", "Enemy" })
		{
			Add<UISprite>(map, "Cursors/" + cursor + "/Sprite");
			Add<MapCursor>(map, "Cursors/" + cursor);
		}
		map.AddComponent<Map>();

		// Roots wake in the order Root made them.
		foreach (GameObject root in scene)
			root.SetActive(true);
	}

	// The match: after login (the hangar player), in a room with a team-mate and an enemy, all in the lobby; the master launches it
	// (_prefabs changes the registered prefabs first; _mates team-mates in all)
	void StartMatch(System.Action _prefabs = null, int _mates = 1)
	{
		// No server: the room and its players live in this process, and the RPCs the tests send
		// stand for the other clients' messages.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.player.name = "Pilot";
		PhotonNetwork.CreateRoom("Match", true, true, 8);
		m_mateOwner = PhotonNetwork.AddRemotePlayer("Mate");
		m_enemyOwner = PhotonNetwork.AddRemotePlayer("Enemy");
		List<PhotonPlayer> mates = new List<PhotonPlayer>();
		// Extra mates start at Mate2 because _mates counts Mate too; the default of 1 adds none.
		for (int i = 2; i <= _mates; i++)
			mates.Add(PhotonNetwork.AddRemotePlayer("Mate" + i));
		// The defaults are registered first, so _prefabs can replace or edit them before the scene
		// and the ships are built.
		RegisterShip();
		RegisterCarrier();
		_prefabs?.Invoke();
		for (int i = 1; i <= TerrainRandomator.AREA_AMOUNT; i++)
			Host.NewPrefab("_Terrain/A" + i + "_Cube_1");
		Host.Scenes["GamePlay"] = BuildGamePlay;
		// These lists are static and outlive a test; clearing them keeps a previous match's ships
		// and receivers out.
		ConnectedShipList.LoadLevelEventReceivers.Clear();
		ConnectedShipList.OutFriendlyShips.Clear();
		ConnectedShipList.OutEnemyShips.Clear();

		GameObject master = new GameObject("ConnectMaster");
		master.AddComponent<NetworkLoadLevel>();
		ConnectPhotonMaster connectMaster = master.AddComponent<ConnectPhotonMaster>();

		GameObject global = new GameObject("Global");
		global.AddComponent<PhotonView>();
		global.AddComponent<Global>();
		for (int i = 0; i < ControlsInput.MAX_PROFILE; i++)
			Add<custom_inputs>(global, "Inputs" + i);
		ControlsInput.InitControlsInput();
		// The tests drive the ship with keys and mouse buttons, so the mouse profile is made
		// current.
		ControlsInput.CurrentProfileIndex = (int)ControlsInput.ControllerType.MOUSE;

		GameObject networkEntity = new GameObject("NetworkEntity");
		networkEntity.AddComponent<PhotonView>();
		networkEntity.AddComponent<ShipControls>();
		PlayerSystem hangarPlayer = networkEntity.AddComponent<PlayerSystem>();
		hangarPlayer.PlayerName = "Pilot";
		// LobbyPlayer hands this list to every player of the room.
		hangarPlayer.PlayerShipsHangar = new List<ShipInfo>(hangarPlayer.StringToShipInfoArray(SHIP));
		hangarPlayer.ChosenShipsIndex = new[] { 0, 0 };
		hangarPlayer.TeamID = 1;
		new GameObject("StatsManager").AddComponent<StatsManager>();
		StatsManager.LoadDroneShips(DRONE);

		GameObject lobby = new GameObject("Lobby");
		lobby.AddComponent<PhotonView>();
		Node(lobby, "Players");
		LobbySystem lobbySystem = lobby.AddComponent<LobbySystem>();
		// The lobby menu's slots (its widgets are the lobby's part: hidden here)
		List<LobbySlot> slots = new List<LobbySlot>();
		// Two teams of MAX_PLAYER_TEAM slots: team 1 from slot 0, and team 2 from slot
		// MAX_PLAYER_TEAM, where the enemy sits.
		for (int i = 0; i < 2 * Global.MAX_PLAYER_TEAM; i++)
		{
			GameObject slot = new GameObject("Slot" + i);
			slot.SetActive(false);
			LobbySlot lobbySlot = slot.AddComponent<LobbySlot>();
			lobbySlot.SlotID = i;
			slots.Add(lobbySlot);
		}
		lobbySystem.InitLobbySlots(slots.ToArray());

		// The player takes slot 0, Mate slot 1 and extra mates 2 onwards.
		m_local = LobbyPlayer(PhotonNetwork.player, 0, 1, hangarPlayer);
		m_mate = LobbyPlayer(m_mateOwner, 1, 1, hangarPlayer);
		for (int i = 0; i < mates.Count; i++)
			LobbyPlayer(mates[i], 2 + i, 1, hangarPlayer);
		m_enemy = LobbyPlayer(m_enemyOwner, Global.MAX_PLAYER_TEAM, 2, hangarPlayer);
		Host.Frame();

		connectMaster.LaunchGame();
		// At most 200 frames for the spawn to finish, so a stuck start fails the asserts instead
		// of hanging.
		for (int i = 0; i < 200 && !(Global.Spawn && Global.Spawn.InitStepsComplete); i++)
			Host.Frame();
		// The other clients are ready too: their messages reach the master
		for (int i = 0; i < 1 + _mates; i++)
			Global.use.photonView.RPC("SendPlayerReady", PhotonTargets.MasterClient);
		Host.Frame();
	}

	// A player of the room as the lobby leaves it: slot, team and the two ships chosen in its hangar
	static PlayerSystem LobbyPlayer(PhotonPlayer _owner, int _slot, int _team, PlayerSystem _hangar)
	{
		GameObject go = new GameObject("Player" + _owner.ID);
		// Inactive while the component is added and its owner set, so PlayerSystem wakes with the
		// owner known.
		go.SetActive(false);
		go.AddComponent<PhotonView>();
		PlayerSystem player = go.AddComponent<PlayerSystem>();
		// Photon IDs start at 1, so player 1 takes index 0.
		player.SetPlayerSystem(_owner, _owner.ID - 1);
		go.SetActive(true);
		player.LobbySlot = _slot;
		player.TeamID = _team;
		player.PlayerName = _owner.name;
		// The same list object for every player, not a copy, so they all share the hangar's ships.
		player.PlayerShipsHangar = _hangar.PlayerShipsHangar;
		player.ChosenShipsIndex = new[] { 0, 0 };
		return player;
	}

	// The player picks a ship slot of the dock menu (DockShipSlotSel: its click does nothing in the project) and presses launch
	static void Launch(int _dockingSlot, int _shipSlot)
	{
		// A frame lets the selection apply before Space is pressed.
		Global.HudCamera.DockMenuObj.SelectShipSlot(_dockingSlot, _shipSlot);
		Host.Frame();
		Press(KeyCode.Space);
	}

	// The player's ship out of the dock's exit; an enemy ship launched by its client, 100 m ahead of it
	Ship Engage(out Ship _enemy, System.Action _prefabs = null)
	{
		StartMatch(_prefabs);
		Launch(0, 0);
		Ship ship = m_local.PlayerShips[0];
		// The ship's body entering the exit trigger stands for flying out of the dock.
		Child(ConnectedShipList.Carrier1, "LeavingDockCollider").SendMessage("OnTriggerEnter", Child(ship, "Colliders/BCollider").collider);
		_enemy = m_enemy.PlayerShips[0];
		// The enemy's undocking arrives as if from its own client.
		_enemy.photonView.RPC("SendDockedState", PhotonTargets.All, false, m_enemyOwner);
		// 100 m along the ship's forward: in the front cone, and within WEAPON_RANGE 300 and
		// AREA_RANGE 200.
		_enemy.transform.position = ship.transform.position + ship.transform.forward * 100f;
		return ship;
	}

	static void Press(KeyCode _key)
	{
		// Down for one frame and up for the next, so the key reads as one press, not a hold.
		Input.PressKey(_key);
		Host.Frame();
		Input.ReleaseKey(_key);
		Host.Frame();
	}

	static Transform Child(Component _root, string _path)
	{
		// Null when the path is missing, so a wrong name shows up as a NullReferenceException in
		// the test.
		return _root.transform.Find(_path);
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
		// Three ships per player.
		for (int j = 0; j < 3; j++)
		{
			Ship ship = m_local.PlayerShips[j];
			// Team 1's first place moved 700 m along -x, with each ship 5 m above the one before:
			// the third sits 10 m up. Assert.Equal compares with Equals, exact per component.
			Assert.Equal(SpawnScript.PlayerStartingPos[0] + new Vector3(-700, 0, 0) + new Vector3(0, j * 5, 0), ship.transform.position);
			// Target IDs come in blocks of three per player: the player 10-12, the mate 13-15, the
			// enemy 20-22. The other tests find projectiles under "Ship10's projectiles" and
			// "Ship20's projectiles".
			Assert.Equal(10 + j, ship.TargetObj.TargetID);
			Assert.Equal(13 + j, m_mate.PlayerShips[j].TargetObj.TargetID);
			Assert.Equal(20 + j, m_enemy.PlayerShips[j].TargetObj.TargetID);
			Assert.True(ship.Docked);
		}
		Assert.Same(m_local.PlayerShips[0], m_local.PlayerCurrentShip);
		// Seen from ID 10: the player's and the mate's three ships each make 6 allies, and the
		// enemy's 3 are the foes.
		Assert.Equal(6, ConnectedShipList.GetAllyTargetableShips(10).Count);
		Assert.Equal(3, ConnectedShipList.GetEnemyTargetableShips(10).Count);
		Assert.Equal(SHIELD, m_local.PlayerShips[0].TargetObj.TargetHealth);
		// One cube per area, from BuildGamePlay's CubeAmounts.
		Assert.Equal(TerrainRandomator.AREA_AMOUNT, GameObject.Find("TerrainContainer").transform.GetChildCount());
	}

	[Fact]
	public void DockLaunchesThePickedShipAndRefillsItsAmmoWhenItDocksAgain()
	{
		StartMatch();
		Ship ship = m_local.PlayerShips[0];
		DockMenu menu = Global.HudCamera.DockMenuObj;
		DockShipSlot slot = menu.PlayerSlots[0].ShipSlots[0];
		Assert.True(slot.IsShipAvailable);
		// The scene's VR camera
		GameObject vr = new GameObject("OVRCameraController");
		// Kept inactive until both the controller and the camera are added.
		vr.SetActive(false);
		OVRCameraController controller = vr.AddComponent<OVRCameraController>();
		vr.AddComponent<OculusCamera>().IsMainCamera = true;
		vr.SetActive(true);

		Launch(0, 0);
		Assert.False(ship.Docked);
		Assert.Equal(DockShipSlot.ShipStates.SORTIED, slot.CurrentShipStates);
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(Global.HudCamera.Hud.gameObject.activeSelf);
		Assert.Same(ship.MultiplayerDisable.transform, Global.MainCamera.transform.parent);
		Assert.Same(ship.MultiplayerDisable.transform, vr.transform.parent);
		Assert.Same(ship.MultiplayerDisable.transform, controller.FollowOrientation);
		Assert.Same(ship.TargetObj, Child(Global.Map, "Cursors/Player").GetComponent<MapCursor>().Target);

		// Out of the dock's exit, the ship spends its ammo, then flies back into the dock
		ship.PrimaryWeapon.AmmoCount = 0;
		Collider body = Child(ship, "Colliders/BCollider").collider;
		Carrier carrier = ConnectedShipList.Carrier1;
		Child(carrier, "LeavingDockCollider").SendMessage("OnTriggerEnter", body);
		Child(carrier, "DockingCollider").SendMessage("OnTriggerEnter", body);
		Host.Frame();
		Assert.True(ship.Docked);
		Assert.True(menu.gameObject.activeSelf);
		Assert.Equal(DockShipSlot.ShipStates.AVAILABLE, slot.CurrentShipStates);

		Launch(0, 0);
		Assert.False(ship.Docked);
		// MaxAmmo is 3, the Ammo stat of RegisterShip's main weapon.
		Assert.Equal(ship.PrimaryWeapon.MaxAmmo, ship.PrimaryWeapon.AmmoCount);
	}

	[Fact]
	public void TeamMatesShareTheirShipsThroughRequestAcceptAndDeny()
	{
		// A full team: the player and three mates
		StartMatch(null, Global.MAX_PLAYER_TEAM - 1);
		DockMenu menu = Global.HudCamera.DockMenuObj;
		ShareShipManager sharing = GameObject.Find("SharingManager").GetComponent<ShareShipManager>();
		DockPlayerSlot mateSlot = menu.PlayerSlots[1];
		// The player's own slot starts shared; a mate's slot starts at ASK.
		Assert.Equal(DockPlayerSlot.SharingState.ACCEPTED, menu.PlayerSlots[0].CurrentSharingState);
		Assert.Equal(DockPlayerSlot.SharingState.ASK, mateSlot.CurrentSharingState);

		// The dock's preview of the player's first ship (its loader is not in the project) selects that slot; up from it goes
		// round to the last mate's second ship
		menu.SetShipVisualToOverview(0, 0, new GameObject("Preview").transform);
		Press(KeyCode.W);
		Ship shown = Child(menu, "TopPanel/ShipOverview").GetComponent<ShipOverviewSmall>().CurrentDisplayedShip;
		Assert.Equal("Mate3", shown.TheOwner.name);
		Assert.Equal(Ship.ShipNumber.SECOND_SHIP, shown.ShipID);

		// The mate asks to share: the request shows with its name; the player denies it
		sharing.photonView.RPC("SendSharingRequestRPC", PhotonNetwork.player, m_mateOwner);
		Host.Frame();
		Assert.Equal(DockPlayerSlot.SharingState.PENDING_ACCEPT, mateSlot.CurrentSharingState);
		Assert.Equal("Mate", Child(sharing, "SharingDisplay/PlayerName").GetComponent<UILabel>().text);
		// RightControl denies the pending request.
		Press(KeyCode.RightControl);
		Assert.Equal(DockPlayerSlot.SharingState.ASK, mateSlot.CurrentSharingState);

		// The player asks for the mate's ship, the mate accepts: the player launches it and flies it
		Launch(1, 0);
		Assert.Equal(DockPlayerSlot.SharingState.PENDING_SENT, mateSlot.CurrentSharingState);
		sharing.photonView.RPC("SendRequestAcceptedRPC", PhotonNetwork.player, m_mateOwner);
		Host.Frame();
		Assert.Equal(DockPlayerSlot.SharingState.ACCEPTED, mateSlot.CurrentSharingState);
		// Space launches the shared ship, which passes to the local player.
		Press(KeyCode.Space);
		Ship shared = m_mate.PlayerShips[0];
		Assert.False(shared.Docked);
		Assert.Same(PhotonNetwork.player, shared.TheOwner);
		Assert.Same(shared, m_local.PlayerCurrentShip);
	}

	[Fact]
	public void ShipControlsDriveTheSpeedStatesBoostAndManoeuvresOfTheLaunchedShip()
	{
		StartMatch();
		Launch(0, 0);
		Ship ship = m_local.PlayerShips[0];
		Thrusters thrusters = ship.ShipThrusters;

		// The parts took their places on the hull and the camera follows the ship
		GunShipHull hull = ship.ShipHull;
		Assert.Equal(1, hull.BodyCockpit.GetChildCount());
		Assert.Same(ship.ShipWings.Wing1Shield.parent.parent, hull.BodyWing1);
		Assert.Same(hull.BodyWeapon1, ship.PrimaryWeapon.MountedFS.WeaponAimers[0].transform.parent);
		Assert.Equal(6, thrusters.NbThrustersFX);
		Assert.Same(ship, Global.MainCamera.TargetShip);
		// A freshly launched ship is at the lowest speed state.
		Assert.Equal(Thrusters.SpeedState.VERY_SLOW, ship.GetSpeedState());

		// W: one speed up at once, the next after holding it, then the boost charges and spends energy
		Input.PressKey(KeyCode.W);
		// One frame of holding W moves up one state.
		Host.Frame();
		Assert.Equal(Thrusters.SpeedState.SLOW, ship.GetSpeedState());
		// 30 more frames of holding reach FAST.
		Host.Frames(30);
		Assert.Equal(Thrusters.SpeedState.FAST, ship.GetSpeedState());
		float fastVelocity = ship.rigidbody.velocity.magnitude, fastSpeed = ship.CurrentSpeed;
		// 120 more frames charge and start the boost.
		Host.Frames(120);
		Assert.Equal(Thrusters.SpeedState.BOOST, ship.GetSpeedState());
		// The boost adds the ship's boost speed to its fast speed
		Assert.Equal(fastSpeed + ship.ShipStats.BoostSpeed, ship.CurrentSpeed);
		Assert.True(thrusters.EnergyAmount < ENERGY);
		Assert.True(Vector3.Dot(ship.rigidbody.velocity, ship.transform.forward) > fastVelocity);
		Input.ReleaseKey(KeyCode.W);
		Host.Frame();
		Assert.Equal(Thrusters.SpeedState.FAST, ship.GetSpeedState());
		// One press of S moves back one state.
		Press(KeyCode.S);
		Assert.Equal(Thrusters.SpeedState.SLOW, ship.GetSpeedState());
		Host.Frames(20);

		// Manoeuvre key then A: the ship spends energy and turns a quarter to the left
		float energy = thrusters.EnergyAmount;
		Vector3 forward = ship.transform.forward;
		// Space is held as the manoeuvre key while A is pressed once.
		Input.PressKey(KeyCode.Space);
		Host.Frame();
		Press(KeyCode.A);
		Assert.Equal(Thrusters.ManeuverStatus.MANOEUVERING, thrusters.CurrentManeuverStatus);
		// A manoeuvre costs more than 40 energy.
		Assert.True(thrusters.EnergyAmount < energy - 40f);
		Host.Frames(60);
		Input.ReleaseKey(KeyCode.Space);
		// A quarter turn, within 70 to 90 degrees.
		Assert.InRange(Vector3.Angle(forward, ship.transform.forward), 70f, 90f);
		Assert.True(ship.transform.forward.x < 0f);
	}

	[Fact]
	public void WeaponsLockAnEnemyInRangeAndConeOverTheLockTimeAndDropItOutside()
	{
		Ship ship = Engage(out Ship enemy);
		WeaponLockingSystem front = ship.PrimaryWeapon.WLS, area = ship.CurrentWingWeapon.WLS;
		// After three frames the lock has begun but not finished.
		Host.Frames(3);
		Assert.Same(enemy.TargetObj, front.LockedTargets[0].Target);
		Assert.False(front.LockedTargets[0].IsReady);
		// Each frame counts as one fixed step: at 0.02 s a step, 0.1 s is 5 frames, and one more
		// is added.
		Host.Frames((int)(LOCK_TIME / Time.fixedDeltaTime) + 1);
		Assert.True(front.LockedTargets[0].IsReady);
		Assert.True(area.LockedTargets[0].IsReady);

		// The special lock: the weapon control unit focuses the enemy in the aiming area
		Press(KeyCode.Tab);
		Assert.True(enemy.TargetObj.IsFocused);
		Assert.Equal("Enemy", Global.HudCamera.Hud.FocusTargetDisplay.FocusName);

		// Behind the ship: out of the front weapon's cone, still in the area weapon's range
		enemy.transform.position = ship.transform.position - ship.transform.forward * 100f;
		Host.Frame();
		Assert.Null(front.LockedTargets[0].Target);
		Assert.Same(enemy.TargetObj, area.LockedTargets[0].Target);

		// 250 m, AREA_RANGE + 50: past the area weapon's reach, so its lock drops too.
		enemy.transform.position = ship.transform.position - ship.transform.forward * (AREA_RANGE + 50f);
		Host.Frame();
		Assert.Null(area.LockedTargets[0].Target);
	}

	[Fact]
	public void MainWeaponFiresAtTheLockedEnemyUntilItsAmmoRunsOut()
	{
		Ship ship = Engage(out Ship enemy);
		ShipMount weapon = ship.PrimaryWeapon;
		// Ten frames to finish the 0.1 s lock before firing.
		Host.Frames(10);
		Input.PressKey(KeyCode.Mouse0);
		// 60 frames of holding, enough to spend all 3 rounds of Ammo.
		Host.Frames(60);
		Input.ReleaseKey(KeyCode.Mouse0);

		Missiles[] missiles = GameObject.Find("Ship10's projectiles").GetComponentsInChildren<Missiles>();
		// Three missiles shot, one per round of Ammo.
		Assert.Equal(3, System.Array.FindAll(missiles, m => m.IsShot).Length);
		Assert.All(System.Array.FindAll(missiles, m => m.IsShot), m => Assert.Same(enemy.TargetObj, m.LookAtTarget));
		Assert.Equal(0, weapon.AmmoCount);
		Assert.True(weapon.MountedFS.IsEmptyAmmo);
	}

	[Fact]
	public void AbilitiesAndAreaWeaponsActAtOnceThenWaitForTheirCooldownAndFireRate()
	{
		Ship ship = Engage(out Ship enemy);
		Host.Frames(10);

		// Wing weapon: one hit on the locked enemy per second of fire
		Input.PressKey(KeyCode.Mouse1);
		Host.Frames(5);
		// One hit at once: 500 - 40 = 460, and Ammo 5 drops to 4.
		Assert.Equal(SHIELD - WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		Assert.Equal(4, ship.CurrentWingWeapon.AmmoCount);
		// With 55 frames held in all, a second hit lands: 420.
		Host.Frames(50);
		Input.ReleaseKey(KeyCode.Mouse1);
		Assert.Equal(SHIELD - 2 * WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);

		// Species ability: restores the ship's shield, then cools down
		ship.TargetObj.TargetHealth = 100f;
		Press(KeyCode.Q);
		Assert.Equal(SHIELD, ship.TargetObj.TargetHealth);
		ship.TargetObj.TargetHealth = 100f;
		// 30 frames are well inside the 5 s cooldown, so Q leaves the health at 100.
		Host.Frames(30);
		Press(KeyCode.Q);
		Assert.Equal(100f, ship.TargetObj.TargetHealth);
		// 250 frames have to outlast the rest of COOLDOWN_TIME.
		Host.Frames(250);
		Press(KeyCode.Q);
		Assert.Equal(SHIELD, ship.TargetObj.TargetHealth);
	}

	[Fact]
	public void MissileHomesOnItsTargetAndItsHitDamagesItButNotItsOwnShip()
	{
		// Each shot sends two missiles at the target
		Ship ship = Engage(out Ship enemy, () => ((ProjectileLauncher)((Transform)Resources.Load(StatsManager.PATH_WEAPONS + 1, typeof(Transform)))
			.GetComponent<ShipMount>().MountedFS).YinNbProjectilesPerTarget = 2);
		// The edit above is on RegisterShip's main weapon prefab, loaded by path after it was
		// registered; the ships built later carry it.
		Host.Frames(10);
		Press(KeyCode.Mouse0);
		Missiles[] shot = System.Array.FindAll(GameObject.Find("Ship10's projectiles").GetComponentsInChildren<Missiles>(), m => m.IsShot);
		// One shot of two missiles per target.
		Assert.Equal(2, shot.Length);
		Missiles missile = shot[0];
		ProjectileCollision collision = missile.GetComponentInChildren<ProjectileCollision>();

		// The enemy dodges aside: the missile turns towards it
		enemy.transform.position += new Vector3(60f, 0f, 0f);
		Host.Frames(5);
		// After 5 frames it points within 1 degree of the enemy's new place.
		Assert.True(Vector3.Angle(missile.transform.forward, enemy.transform.position - missile.transform.position) < 1f);

		// A hit on its own ship's body does no damage, and the missile stays shot.
		collision.SendMessage("OnTriggerEnter", Child(ship, "Colliders/BCollider").collider);
		Assert.True(missile.IsShot);
		Assert.Equal(SHIELD, ship.TargetObj.TargetHealth);

		collision.SendMessage("OnTriggerEnter", Child(enemy, "Colliders/BCollider").collider);
		Host.Frame();
		Assert.Equal(SHIELD - WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		Assert.True(missile.IsExploding);
		Host.Frames(60);
		// 60 frames end the explosion: the missile is neither shot nor exploding.
		Assert.False(missile.IsShot || missile.IsExploding);
	}

	[Theory, InlineData("Beam"), InlineData("SpreadBeam"), InlineData("ShortTimeBeam"), InlineData("LinecastWeapon")]
	public void BeamsHitTheLockedEnemyOnEachShotUntilTheirAmmoRunsOut(string _kind)
	{
		Ship ship = Engage(out Ship enemy, () =>
		{
			if (_kind == "Beam")
				MainWeapon<Beam>(BeamFXPrefab());
			else if (_kind == "SpreadBeam")
				MainWeapon<Beam>(BeamFXPrefab()).MountedFS.YinTargetManagement = FiringSystem.TargetManagements.SPREAD;
			else if (_kind == "ShortTimeBeam")
				MainWeapon<ShortTimeBeam>(BeamFXPrefab()).GetComponent<ShortTimeBeam>().ActiveTime = 0.5f;
			else
				MainWeapon<LinecastWeapon>(Host.NewPrefab("_FX/Bullet").AddComponent<GraphicFX>().transform);
		});
		// The short beam recharges for 2 s first, then each ammo holds its ray for its active time (one hit in half a second);
		// the linecast fires both barrels
		Host.Frames(_kind == "ShortTimeBeam" ? 110 : 10);
		int hitsPerAmmo = _kind == "LinecastWeapon" ? 2 : 1;
		Input.PressKey(KeyCode.Mouse0);
		Host.Frames(3);
		Assert.True(ship.PrimaryWeapon.IsFiring);
		// The first round is spent within three frames: 3 drops to 2.
		Assert.Equal(2, ship.PrimaryWeapon.AmmoCount);
		Host.Frames(250);
		Input.ReleaseKey(KeyCode.Mouse0);
		Host.Frame();
		Assert.Equal(0, ship.PrimaryWeapon.AmmoCount);
		// Three rounds: 500 - 120 = 380 for a beam, 500 - 240 = 260 for the linecast.
		Assert.Equal(SHIELD - 3 * hitsPerAmmo * WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		Assert.False(ship.PrimaryWeapon.IsFiring);
	}

	[Fact]
	public void MultiPhaseAbilityRunsItsPhasesInTurnThenCoolsDown()
	{
		const float HEAL = 100f, JUMP = 50f;
		Ship ship = Engage(out Ship enemy, () =>
		{
			// The species ability: a first phase on the key, a second one on the first's end, each healing its ship; the second also
			// teleports it ahead
			ShipMount device = MountPrefab<SelfWLS, MultiPhaseTeleport, PunctualHealing, CoolDownPhaseManager>(StatsManager.PATH_SPECIES_ABILITIES + 1,
				ShipMount.DeviceKind.SPECIES_ABILITY, (int)Stats.StatName.MaxLockedTarget, 1, (int)Stats.StatName.MaximumRange, 10,
				(int)Stats.StatName.FireRate, 0.1f);
			// 5 s, outlasted by the 250 frames at the end of the test.
			Node(device.gameObject, "Mark1/Yin/ResourceManager").GetComponent<CoolDownPhaseManager>().COOLDOWN_TIME = 5f;
			MultiPhaseWeapon weapon = (MultiPhaseWeapon)device.MountedFS;
			weapon.EffectDoneByLocalPlayer = weapon.UseOwnerToAffect = true;
			for (int i = 0; i < 2; i++)
			{
				Phase phase = Add<Phase>(device.gameObject, "Mark1/Yin/Phases/Phase" + i);
				phase.Index = i;
				phase.StartWithButton = i == 0;
				phase.StartWithTimer = i == 1;
				phase.PhaseDuration = 1f;
				phase.PhaseState = CoolDownManager.CooldownState.InUse;
				Add<PunctualHealing>(phase.transform, "PhaseEffects").Heal = HEAL;
			}
			// Placed under phase 1's PhaseEffects, beside its healing, so only the second phase
			// jumps.
			Teleport jump = Add<Teleport>(device.transform, "Mark1/Yin/Phases/Phase1/PhaseEffects");
			jump.TeleportTrajectory = Teleport.TELEPORT_TRAJECTORY.AGGRESSIVE;
			jump.TeleportRange = JUMP;
		});
		MultiPhaseWeapon ability = (MultiPhaseWeapon)ship.SpeciesAbility.MountedFS;
		CoolDownManager cooldown = ability.WeaponCooldownManager;
		// Low health, so each heal of 100 shows: 200, then 300, then 400.
		ship.TargetObj.TargetHealth = 100f;
		Host.Frames(10);

		Press(KeyCode.Q);
		Assert.Equal(0, ability.CurrentPhaseIndex);
		Assert.Equal(100f + HEAL, ship.TargetObj.TargetHealth);
		Assert.True(cooldown.InUse);
		// Where a 50 m jump lands, taken before phase 1; the ship has to end within 1 m of it.
		Vector3 place = ship.transform.position + ship.transform.forward * JUMP;
		// Phase 1 starts once phase 0's PhaseDuration of 1 s runs out.
		Host.Frames(50);
		Assert.Equal(1, ability.CurrentPhaseIndex);
		Assert.Equal(100f + 2 * HEAL, ship.TargetObj.TargetHealth);
		Assert.True(Vector3.Distance(place, ship.transform.position) < 1f);
		// 52 more frames end phase 1; index -1 means no phase runs.
		Host.Frames(52);
		Assert.Equal(-1, ability.CurrentPhaseIndex);
		Assert.True(cooldown.InCooldown);

		// Cooling down: the key does nothing until the cooldown ends
		Press(KeyCode.Q);
		Assert.Equal(-1, ability.CurrentPhaseIndex);
		// 250 frames cover the 5 s COOLDOWN_TIME.
		Host.Frames(250);
		Press(KeyCode.Q);
		Assert.Equal(0, ability.CurrentPhaseIndex);
		Assert.Equal(100f + 3 * HEAL, ship.TargetObj.TargetHealth);
	}

	[Fact]
	public void RocketsFlyStraightAndMinesArmThenStalkAndBlowUpTheEnemy()
	{
		Ship ship = Engage(out Ship enemy, () =>
		{
			Transform rocket = ProjectilePrefab<Rocket>("Rocket").transform;
			ShipMount rockets = MainWeapon<ProjectileLauncher>(rocket);
			((ProjectileLauncher)rockets.MountedFS).NB_YinProjectilesInstantiate = 2;
			// Wing weapon: mines dropped without a target, a detection sphere (its renderer shows it) and a detonation one
			ShipMount mines = MountPrefab<AOEWLS, ProjectileLauncher, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 2,
				ShipMount.DeviceKind.SECONDARY_WEAPON, (int)Stats.StatName.MaximumRange, AREA_RANGE, (int)Stats.StatName.MaxLockedTarget, 1,
				(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.Ammo, 2, (int)Stats.StatName.Damage, WEAPON_DAMAGE,
				(int)Stats.StatName.NumberOfProjectiles, 1);
			((ProjectileLauncher)mines.MountedFS).NB_YinProjectilesInstantiate = 2;
			// The two names give the mine a detection trigger and a detonation trigger in place of
			// the single Collider.
			Mine mine = ProjectilePrefab<Mine>("Mine", "DetectionCollider", "DetonationCollider");
			mine.Name = "Mine";
			Add<MeshRenderer>(mine.transform, "NormalGraphics/Projectile/DetectionCollider");
			Node(mine.gameObject, "ParticleSystems");
			Node(mines.gameObject, "Mark1").GetComponent<PartMarkInfo>().YinMode.MainFX = mine.transform;
			// Species ability: a cluster carrying two rockets, fired ahead, then cooling down
			ShipMount cluster = MountPrefab<FrontWLS, ProjectileLauncher, PunctualDamage, CoolDownManager>(StatsManager.PATH_SPECIES_ABILITIES + 1,
				ShipMount.DeviceKind.SPECIES_ABILITY, (int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.MaxLockedTarget, 1,
				(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.Damage, WEAPON_DAMAGE, (int)Stats.StatName.NumberOfProjectiles, 1);
			// 5 s, so the last assert still finds the ability cooling down.
			Node(cluster.gameObject, "Mark1/Yin/ResourceManager").GetComponent<CoolDownManager>().COOLDOWN_TIME = 5f;
			((ProjectileLauncher)cluster.MountedFS).NB_YinProjectilesInstantiate = 1;
			ClusterProjectile clusterProjectile = ProjectilePrefab<ClusterProjectile>("Cluster");
			clusterProjectile.ProjectilePrefab = rocket;
			clusterProjectile.NB_ProjectilesInstantiated = 2;
			Node(cluster.gameObject, "Mark1").GetComponent<PartMarkInfo>().YinMode.MainFX = clusterProjectile.transform;
		});
		Collider enemyBody = Child(enemy, "Colliders/BCollider").collider;
		Host.Frames(10);

		// The rocket speeds up along the heading it was fired on and keeps it when the enemy dodges; its hit damages the enemy
		Press(KeyCode.Mouse0);
		Rocket rocket = System.Array.Find(GameObject.Find("Ship10's projectiles").GetComponentsInChildren<Rocket>(), r => r.IsShot);
		Vector3 heading = rocket.transform.forward;
		enemy.transform.position += new Vector3(60f, 0f, 0f);
		Host.Frames(5);
		// Exact per component, since Assert.Equal uses Equals: the dodge of 60 m leaves the
		// heading untouched.
		Assert.Equal(heading, rocket.transform.forward);
		Assert.True(Vector3.Dot(rocket.rigidbody.velocity, heading) > 0f);
		rocket.GetComponentInChildren<ProjectileCollision>().SendMessage("OnTriggerEnter", enemyBody);
		Host.Frame();
		Assert.Equal(SHIELD - WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		// Ammo 3 less the one rocket.
		Assert.Equal(2, ship.PrimaryWeapon.AmmoCount);

		// The mine deploys where it is dropped, an enemy in its detection sphere makes it stalk, its detonation hits
		Press(KeyCode.Mouse1);
		Mine mine = System.Array.Find(GameObject.Find("Ship10's projectiles").GetComponentsInChildren<Mine>(), m => m.IsShot);
		// Ammo 2 less the dropped mine.
		Assert.Equal(1, ship.CurrentWingWeapon.AmmoCount);
		Host.Frames(10);
		Child(mine, "NormalGraphics/Projectile/DetectionCollider").SendMessage("OnTriggerEnter", enemyBody);
		Host.Frame();
		Assert.Same(enemy.TargetObj, mine.LookAtTarget);
		// == allows a squared difference under 1e-10, where Assert.Equal would need exact
		// components.
		Assert.True(mine.transform.forward == (enemy.transform.position - mine.transform.position).normalized);
		Child(mine, "NormalGraphics/Projectile/DetonationCollider").SendMessage("OnTriggerEnter", enemyBody);
		Host.Frame();
		// Rocket and mine: 500 - 80 = 420.
		Assert.Equal(SHIELD - 2 * WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		Assert.True(mine.IsExploding);

		// The cluster leaves with its rockets set on the ability, hits the enemy, and the ability cools down
		Press(KeyCode.Q);
		ClusterProjectile cluster = GameObject.Find("Ship10's projectiles").GetComponentInChildren<ClusterProjectile>();
		Assert.True(cluster.IsShot);
		// The carried rockets count as the ability's shots, not the main weapon's.
		Assert.All(cluster.GetComponentsInChildren<Rocket>(true), r => Assert.Same(ship.SpeciesAbility.MountedFS, r.OwnerWeapon));
		Assert.Equal(2, cluster.GetComponentsInChildren<Rocket>(true).Length);
		cluster.GetComponentInChildren<ProjectileCollision>().SendMessage("OnTriggerEnter", enemyBody);
		Host.Frame();
		// A third hit of 40: 380.
		Assert.Equal(SHIELD - 3 * WEAPON_DAMAGE, enemy.TargetObj.TargetHealth);
		Assert.True(ship.SpeciesAbility.MountedFS.WeaponCooldownManager.InCooldown);
	}

	[Fact]
	public void HudTurretAndSelfLocksPickTheirTargets()
	{
		Ship ship = Engage(out Ship enemy, () =>
		{
			// Main weapon locking what the HUD's aiming area shows, wing weapon locking the closest target all around
			MountPrefab<HUDWLS, InstantWeapon, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 1, ShipMount.DeviceKind.MAIN_WEAPON,
				(int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME, (int)Stats.StatName.MaxLockedTarget, 1,
				(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.Ammo, 3, (int)Stats.StatName.Damage, WEAPON_DAMAGE);
			MountPrefab<TurretWLS, InstantWeapon, PunctualDamage, AmmoManager>(StatsManager.PATH_WEAPONS + 2, ShipMount.DeviceKind.SECONDARY_WEAPON,
				(int)Stats.StatName.MaximumRange, AREA_RANGE, (int)Stats.StatName.LockingTime, LOCK_TIME, (int)Stats.StatName.MaxLockedTarget, 1,
				(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.Ammo, 5, (int)Stats.StatName.Damage, WEAPON_DAMAGE);
		});
		WeaponLockingSystem hud = ship.PrimaryWeapon.WLS, turret = ship.CurrentWingWeapon.WLS;
		// 20 frames finish all three locks.
		Host.Frames(20);
		// The species ability's SelfWLS locks the ship itself.
		Assert.Same(ship.TargetObj, ship.SpeciesAbility.WLS.LockedTargets[0].Target);
		Assert.True(ship.SpeciesAbility.WLS.LockedTargets[0].IsReady);
		Assert.Same(enemy.TargetObj, hud.LockedTargets[0].Target);
		Assert.True(hud.LockedTargets[0].IsReady);
		Assert.Same(enemy.TargetObj, turret.LockedTargets[0].Target);
		Assert.True(turret.LockedTargets[0].IsReady);

		// Beside the ship: out of the aiming area, still the turret's closest target
		enemy.transform.position = ship.transform.position + ship.transform.right * 100f + ship.transform.forward * 20f;
		Host.Frames(2);
		Assert.Null(hud.LockedTargets[0].Target);
		Assert.Same(enemy.TargetObj, turret.LockedTargets[0].Target);
		// 250 m to the side, past AREA_RANGE.
		enemy.transform.position = ship.transform.position + ship.transform.right * (AREA_RANGE + 50f);
		Host.Frames(2);
		Assert.Null(turret.LockedTargets[0].Target);
	}

	[Fact]
	public void DecoyLauncherSendsAShipLikeDecoyWhoseTurretFiresAtTheEnemy()
	{
		Ship ship = Engage(out Ship enemy, () =>
		{
			// Species ability: a decoy of the ship, carrying a copy of its main weapon on a turret mount
			ShipMount launcher = MountPrefab<FrontWLS, DecoyLauncher, PunctualDamage, CoolDownManager>(StatsManager.PATH_SPECIES_ABILITIES + 1,
				ShipMount.DeviceKind.SPECIES_ABILITY, (int)Stats.StatName.MaximumRange, WEAPON_RANGE, (int)Stats.StatName.MaxLockedTarget, 1,
				(int)Stats.StatName.FireRate, 1f, (int)Stats.StatName.NumberOfProjectiles, 1);
			((DecoyLauncher)launcher.MountedFS).NB_YinProjectilesInstantiate = 1;
			DecoyLauncherSettings settings = Add<DecoyLauncherSettings>(launcher.gameObject, "Mark1/Yin/SpecificPartSettings");
			settings.RealDamage = true;
			settings.LifeTime = 10f;
			settings.Life = 100f;
			Decoy decoy = ProjectilePrefab<Decoy>("Decoy");
			decoy.gameObject.AddComponent<StatsModifier>();
			DecoyTargetableObject target = decoy.gameObject.AddComponent<DecoyTargetableObject>();
			// The indicator prefabs RegisterShip registered, loaded again by their paths.
			target.ScreenAllyIndicatorPrefab = target.ScreenEnemyIndicatorPrefab = Resources.Load("_HUD/ScreenIndicator", typeof(Transform)) as Transform;
			target.OffScreenAllyIndicatorPrefab = target.OffScreenEnemyIndicatorPrefab = Resources.Load("_HUD/OffScreenIndicator", typeof(Transform)) as Transform;
			target.BlipIndicatorPrefab = Resources.Load("_HUD/BlipIndicator", typeof(Transform)) as Transform;
			Node(decoy.gameObject, "NormalGraphics/Colliders");
			Node(launcher.gameObject, "Mark1").GetComponent<PartMarkInfo>().YinMode.MainFX = decoy.transform;
		});
		Host.Frames(10);
		WeaponLockingSystem front = ship.PrimaryWeapon.WLS;
		Assert.True(front.LockedTargets[0].IsReady);

		// The enemy's client sends its decoy out: the player's locks on the enemy drop and have to build again
		Decoy enemyDecoy = GameObject.Find("Ship20's projectiles").GetComponentInChildren<Decoy>();
		enemyDecoy.photonView.RPC("SendProjectileShot", PhotonTargets.All, -1, -1, enemy.transform.position, Vector3.zero);
		Host.Frame();
		Assert.True(enemyDecoy.IsShot);
		Assert.False(front.LockedTargets[0].IsReady);

		// The player's decoy: a misc target of its team under its name, whose turret locks the enemy and fires the weapon's missiles at it
		Press(KeyCode.Q);
		Decoy decoy = GameObject.Find("Ship10's projectiles").GetComponentInChildren<Decoy>();
		DecoyTargetableObject decoyTarget = decoy.GetComponent<DecoyTargetableObject>();
		Assert.True(decoy.IsShot);
		// 1000 lies outside the ships' blocks; the decoy's turret shots are found under
		// "Ship1000's projectiles".
		Assert.Equal(1000, decoyTarget.TargetID);
		Assert.Equal("Pilot", decoyTarget.Name);
		TurretMount turret = Child(decoy, "Weapon").GetComponent<TurretMount>();
		Host.Frames(30);
		Assert.Same(enemy.TargetObj, turret.WLS.LockedTargets[0].Target);
		Missiles[] missiles = System.Array.FindAll(GameObject.Find("Ship1000's projectiles").GetComponentsInChildren<Missiles>(), m => m.IsShot);
		Assert.NotEmpty(missiles);
		Assert.All(missiles, m => Assert.Same(enemy.TargetObj, m.LookAtTarget));
	}

	// The launched ship's parts in their places, its animated hull, the external forces on it, its transform sent and applied
	[Fact]
	public void FlightPartsTakeTheirPlacesAndTheShipsMovesReachTheOtherClients()
	{
		Ship ship = Engage(out Ship enemy, () =>
		{
			// 100 energy on the core makes the ship's Energy ENERGY + 100 = 500.
			PartPrefab<PowerCore>(StatsManager.PATH_POWER_CORES + 1, (int)Stats.StatName.Energy, 100f);
			// The hull's visuals are animated; the ship takes external forces and moves on its own client, which sends its transform
			GameObject hull = ((Transform)Resources.Load("_Parts/_Visuals/_Hulls/1_v", typeof(Transform))).gameObject;
			hull.AddComponent<Animator>();
			hull.AddComponent<AnimatedPart>();
			GameObject prefab = ((Transform)Resources.Load("_Ships/Ship", typeof(Transform))).gameObject;
			prefab.AddComponent<CumulativeForce>();
			prefab.GetComponent<Ship>().AuthServerMovement = false;
			// The hull's wing mounts give the wings their heading, and each wing holds its trail
			Node(hull, "EmptyW1");
			Node(hull, "EmptyW2");
			GameObject wings = ((Transform)Resources.Load("_Parts/_Visuals/_Wings/1_v", typeof(Transform))).gameObject;
			Node(wings, "Wing1Model/WingTrail");
			Node(wings, "Wing2Model/WingTrail");
			Host.NewPrefab("_FX/WingTrail");
		});

		// The hull's visuals under the ship, the hull's and wings' colliders gathered as the ship's shield, the computer and the
		// core in their places, the core's energy added to the ship's
		Transform visuals = Child(ship, "Visuals");
		Assert.Same(visuals, ship.ShipHull.BodyCockpit.parent);
		Assert.Equal(Ship.ShipShieldLayersID[0], Child(ship, "Colliders/BCollider").gameObject.layer);
		Assert.Equal("Ship", Child(ship, "Colliders/WCollider2").tag);
		Assert.NotNull(Child(ship, "Parts/MainComputer").GetComponentInChildren<MainComputer>());
		Assert.NotNull(Child(ship, "Parts/PowerCore").GetComponentInChildren<PowerCore>());
		Assert.Equal(ENERGY + 100f, ship.ShipStats.Energy);
		Transform wing2 = ship.ShipWings.Wing2Shield.parent;
		// Wing 2 is mirrored on all three axes.
		Assert.Equal(new Vector3(-1f, -1f, -1f), wing2.localScale);
		Assert.Equal(1, wing2.Find("WingTrail").GetChildCount());

		// The animated hull follows the speed states and the boost
		Animator animator = visuals.GetComponent<Animator>();
		Input.PressKey(KeyCode.W);
		Host.Frame();
		// SLOW gives Speed 0.5, and FAST after the boost gives 1.
		Assert.Equal(0.5f, animator.GetFloat("Speed"));
		Host.Frames(150);
		Assert.Equal(2, animator.GetInteger("Boost"));
		Assert.True(animator.GetLayerWeight(1) > 0f);
		Input.ReleaseKey(KeyCode.W);
		Host.Frame();
		Assert.Equal(1f, animator.GetFloat("Speed"));
		Assert.Equal(0, animator.GetInteger("Boost"));

		// A push aside for a tenth of a second moves the own ship only, the other client's ship is left to its client
		float drift = Vector3.Dot(ship.rigidbody.velocity, ship.transform.right);
		// A push of 1000 along the ship's right for 0.1 s; the enemy gets the same push upwards.
		ship.GetComponent<CumulativeForce>().AddStack(-1, ship.transform.right * 1000f, 0.1f);
		enemy.GetComponent<CumulativeForce>().AddStack(-1, Vector3.up * 1000f, 0.1f);
		Host.Frames(10);
		Assert.True(Vector3.Dot(ship.rigidbody.velocity, ship.transform.right) > drift);
		// The other client's ship is not moved here, so its vertical speed stays exactly 0.
		Assert.Equal(0f, enemy.rigidbody.velocity.y);
		drift = Vector3.Dot(ship.rigidbody.velocity, ship.transform.right);
		Host.Frames(10);
		// Once the 0.1 s push is over, the sideways speed stops growing.
		Assert.True(Vector3.Dot(ship.rigidbody.velocity, ship.transform.right) <= drift);

		// The own ship sends its velocity; the other client's ship goes where its client says and turns to its heading
		Assert.Equal(ship.rigidbody.velocity, ship.GetWorldVelocity());
		Vector3 place = enemy.transform.position + new Vector3(0f, 0f, 50f);
		// A quarter turn about y from its current heading.
		Quaternion heading = Quaternion.Euler(0f, 90f, 0f) * enemy.transform.rotation;
		enemy.photonView.RPC("SendTransformData", PhotonTargets.All, heading, place, Vector3.zero);
		Host.Frame();
		// The position applies at once, but the rotation only begins: 1 to 89 degrees are left
		// after one frame, and under 1 after 100.
		Assert.Equal(place, enemy.transform.position);
		Assert.InRange(Quaternion.Angle(heading, enemy.transform.rotation), 1f, 89f);
		Host.Frames(100);
		Assert.True(Quaternion.Angle(heading, enemy.transform.rotation) < 1f);
	}

	// The dock's ship card (ShipSmallInfoDock under ShipOverviewSmall) shows the picked ship
	[Fact]
	public void DockShipCardShowsThePickedShipsStatsWeaponsAndAbilities()
	{
		StartMatch(() =>
		{
			// The weapons' damage types, as their prefabs hold them
			foreach (int id in new[] { 1, 2 })
			{
				// (DamageTypes)1 and 2 are two different types, so two icons show and the third
				// stays hidden.
				Transform weapon = (Transform)Resources.Load(StatsManager.PATH_WEAPONS + id, typeof(Transform));
				weapon.GetComponent<ShipMount>().Name = "Weapon" + id;
				weapon.gameObject.AddComponent<DamageType>().DTypes = new[] { (DamageTypeManager.DamageTypes)id };
			}
		});
		// The login's part catalogue names the species ability
		FieldInfo instance = typeof(StatsManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static);
		((Dictionary<int, PartInfo>)typeof(StatsManager).GetField("m_partDictionary", BindingFlags.NonPublic | BindingFlags.Instance)
			.GetValue(instance.GetValue(null)))[1] = new PartInfo { PartID = 1, PartMarkName = new[] { "Heal Mk1" },
			PartShortDescription = new[] { "Restores the shield" } };
		// The card under the dock's ship overview (added here: the other tests' ships carry parts the catalogue does not name)
		GameObject card = Node(Global.HudCamera.DockMenuObj.gameObject, "TopPanel/ShipOverview/2SmallInfo");
		foreach (string label in new[] { "Shield", "Energy", "Resists", "Speed", "Handling", "DeviceName", "DeviceDescription", "AddOnName",
			"AddOnDescription", "WeaponTypes" })
			Add<UILabel>(card, "StatsText/" + label);
		Add<UILabel>(card, "Text/WeaponNames");
		for (int i = 1; i <= 3; i++)
		{
			Add<UISprite>(card, "DTypeIcon" + i + "/Left");
			Add<UISprite>(card, "DTypeIcon" + i + "/Right");
			Add<DTypeIcon>(card, "DTypeIcon" + i);
		}
		card.AddComponent<ShipSmallInfoDock>();
		Host.Frame();

		Ship ship = m_local.PlayerShips[0];
		Global.HudCamera.DockMenuObj.SelectShipSlot(0, 0);
		Host.Frame();
		System.Func<string, string> text = _path => card.transform.Find(_path).GetComponent<UILabel>().text;
		Assert.Equal("Falcon", Child(Global.HudCamera.DockMenuObj, "TopPanel/ShipOverview/1ShipName/Label").GetComponent<UILabel>().text);
		Assert.Equal(((int)ENERGY).ToString(), text("StatsText/Energy"));
		Assert.Equal("700", text("StatsText/Handling"));
		Assert.Equal("10", text("StatsText/Speed"));
		Assert.Equal("CANNON\nCANNON", text("StatsText/WeaponTypes"));
		Assert.Equal("Weapon1\nWeapon2", text("Text/WeaponNames"));
		Assert.Equal("Heal Mk1", text("StatsText/DeviceName"));
		Assert.Equal("Restores the shield", text("StatsText/DeviceDescription"));
		Assert.Equal("None", text("StatsText/AddOnName"));
		Assert.True(card.transform.Find("DTypeIcon2").gameObject.activeSelf);
		Assert.False(card.transform.Find("DTypeIcon3").gameObject.activeSelf);
		Assert.Equal(SHIELD + "/" + SHIELD, text("StatsText/Shield"));
		ship.TargetObj.TargetHealth = 100f;
		Host.Frame();
		Assert.Equal("100/" + SHIELD, text("StatsText/Shield"));

		// The overview shows the ship's preview while the dock menu is up
		Transform preview = Child(Global.HudCamera.Hud, "ShipPreview");
		Assert.True(preview.gameObject.activeSelf);
		Press(KeyCode.Space);
		Assert.False(ship.Docked);
		Assert.False(preview.gameObject.activeSelf);
	}

	// TutorialShipStarter launches the first ship through the dock menu and places it
	[Fact]
	public void TutorialLaunchesTheFirstShipHalfASecondAfterTheGameStarts()
	{
		// The tutorial's runner and steps are left out (HudMatchTests plays them): the mode is on once the match runs
		StartMatch();
		Global.TutorialMode = true;
		Ship ship = m_local.PlayerShips[0];
		new GameObject("TutorialShipStarter").AddComponent<TutorialShipStarter>().DockMenu = Global.HudCamera.DockMenuObj;
		// Still docked after 20 frames and launched after 10 more; the half second falls between
		// them.
		Host.Frames(20);
		Assert.True(ship.Docked);
		Host.Frames(10);
		Assert.False(ship.Docked);
		// The ship is placed at this fixed spot once launched.
		Assert.Equal(new Vector3(-145, -416, -219), ship.transform.position);
		Assert.Equal(Thrusters.SpeedState.VERY_SLOW, ship.GetSpeedState());
	}
}
