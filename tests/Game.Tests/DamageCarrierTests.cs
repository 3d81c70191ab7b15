using System.Collections.Generic;
using UnityEngine;
using Xunit;

using DamageTypes = DamageTypeManager.DamageTypes;
using StatusEffects = DamageTypeManager.StatusEffects;

// J22 damage and status effects, J23 weapon effects, J24 traits, J25 carrier: on the master client of a match.
public class DamageCarrierTests : GameTest
{
	PlayerSystem m_pilot;
	GameStatusManager m_status;
	PhotonPlayer m_bob, m_ann, m_cid;
	int m_prefabs;

	// J22: a hit goes through the ship's resistances; the health the master sends reaches zero, the ship is destroyed,
	// the last dealer gets the kill and the two before the assists, the owner the death, and the pilot the alert.
	[Fact]
	public void EnemyShipDiesAndItsDealersAreCredited()
	{
		Match();
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000, (Stats.StatName.PerforationResistance, 20));
		DamageType gun = new GameObject("Gun").AddComponent<DamageType>();
		gun.DTypes = new[] { DamageTypes.Perforation };
		gun.Times = new[] { 3f };
		Host.Frame();

		gun.Affect(bob, 100, m_ann.ID, 13);
		Assert.Equal(920, bob.TargetHealth);
		bob.ReceiveDamage(100, m_cid.ID, 14);
		bob.ReceiveDamage(100, m_pilot.TheOwner.ID, 11);
		gun.Affect(bob, 1000, m_ann.ID, 13);
		Host.Frames(25);

		Assert.True(bob.IsTargetDestroyed);
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_ann.ID, GameStatsManager.GameStats.Kills));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_pilot.TheOwner.ID, GameStatsManager.GameStats.Assists));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_cid.ID, GameStatsManager.GameStats.Assists));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_bob.ID, GameStatsManager.GameStats.Deaths));
		Assert.Contains("Player Bob has been destroyed", Alerts());
	}

	#region Match

	// The GamePlay scene on the master client: the local pilot (team 1) and three remote players (Bob team 2), the
	// scene's hub objects (RPCManager, stats, spawn, map, HUD with its alerts, loading screen) and the started game.
	void Match()
	{
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.player.name = "Pilot";
		PhotonNetwork.CreateRoom("Pilot's game", true, true, 8);
		m_bob = PhotonNetwork.AddRemotePlayer("Bob");
		m_ann = PhotonNetwork.AddRemotePlayer("Ann");
		m_cid = PhotonNetwork.AddRemotePlayer("Cid");
		ConnectedShipList.ClearListsAndDictionary();
		ConnectedShipList.LoadLevelEventReceivers.Clear();
		Application.LoadLevel("GamePlay");
		Host.Frame();

		GameObject hub = new GameObject("Hub");
		hub.AddComponent<ConnectedShipList>();
		m_pilot = hub.AddComponent<PlayerSystem>();
		m_pilot.TheOwner = PhotonNetwork.player;
		m_pilot.PlayerName = "Pilot";
		m_pilot.TeamID = 1;
		ConnectedShipList.LocalPlayer = Global.LocalPlayerSystem = m_pilot;
		m_status = hub.AddComponent<GameStatusManager>();
		m_status.GameState = GameStatusManager.GameStates.IN;
		hub.AddComponent<ConnectPhotonMaster>();
		new GameObject("GameStats").AddComponent<PhotonView>().gameObject.AddComponent<GameStatsManager>();
		new GameObject("RPCManager").AddComponent<PhotonView>().gameObject.AddComponent<RPCManager>();
		new GameObject("Spawn").AddComponent<SpawnScript>();
		new GameObject("Loading").AddComponent<LoadingScreen>();
		new GameObject("GameChat");
		Add<UILabel>(Add<Alert>(Add<AlertManager>(null, "Alerts").transform, "Alert").transform, "Label");
		GameObject map = new GameObject("Map");
		foreach (string path in new[] { "Carriers/CarrierFriendly", "Carriers/CarrierEnemy" })
			Child(map.transform, path);
		foreach (string cursor in new[] { "Player", "Friendly", "FriendlyDecoy", "Enemy" })
			Add<MapCursor>(map.transform, "Cursors/" + cursor);
		map.AddComponent<Map>();

		GameObject camera = new GameObject("HUDCamera");
		camera.SetActive(false);
		HUDCamera hudCamera = camera.AddComponent<HUDCamera>();
		hudCamera.RadarHolder = Child(camera.transform, "Radar").transform;
		hudCamera.Hud = Add<HUD3D>(camera.transform, "HUD");
		Add<UISprite>(hudCamera.Hud.transform, "MiddlePanel/PurgeZone/Icon");
		for (int i = 1; i <= 10; i++)
			Child(hudCamera.Hud.transform, "RightPanel/StatusEffects/Icon" + i);
		for (int i = 1; i <= 4; i++)
			Child(hudCamera.Hud.transform, "MiddlePanel/DamageTypes/Icon" + i);
		foreach (string path in new[] { "MiddlePanel/ShieldBar", "MiddlePanel/EnergyBar", "RightPanel/WingWeapon1", "RightPanel/WingWeapon2",
			"TopPanel/LeftSide", "TopPanel/RightSide", "LeftPanel", "LockingArea/DamageCursor" })
			Child(hudCamera.Hud.transform, path);
		camera.SetActive(true);

		// What every TargetableObject instantiates: one status effect a child, the supply FX
		GameObject statuses = Host.NewPrefab("_Others/StatusEffects");
		for (int i = 0; i < System.Enum.GetValues(typeof(StatusEffects)).Length; i++)
		{
			GameObject status = Child(statuses.transform, ((StatusEffects)i).ToString());
			if ((StatusEffects)i == StatusEffects.SHIELD_BURST)
				status.AddComponent<ShieldBurst>();
			else
				status.AddComponent<StatusEffect>();
		}
		GameObject supplies = Host.NewPrefab("_FX/SupplyFX");
		foreach (string supply in new[] { "Shield", "Ammo", "Energy" })
			Add<GraphicFX>(supplies.transform, supply);

		Global.GameStarted = true;
		Host.Frame();
	}

	// A player's ship as the master holds it once launched out of the dock (what Ship.Init and Shield.LateInit set);
	// its flight script (J18) stays off: the parts it flies with are not built here.
	ShipTargetableObject NewShip(PhotonPlayer _owner, int _team, float _shield, params (Stats.StatName stat, float value)[] _stats)
	{
		GameObject prefab = Host.NewPrefab("_Ships/Ship" + ++m_prefabs);
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<PhotonView>();
		StatsModifier stats = prefab.AddComponent<StatsModifier>();
		stats.YinStats[(int)Stats.StatName.Shield] = _shield;
		foreach ((Stats.StatName stat, float value) in _stats)
			stats.YinStats[(int)stat] = value;
		prefab.AddComponent<TraitsManager>();
		prefab.AddComponent<NegativeEffectManager>();
		ShipTargetableObject targetObj = prefab.AddComponent<ShipTargetableObject>();
		GameObject blip = Host.NewPrefab("_Hud/Blip" + m_prefabs);
		blip.AddComponent<UIPanel>();
		blip.AddComponent<RadarIndicator>();
		Child(blip.transform, "Indicators/NormalIndicator");
		targetObj.BlipIndicatorPrefab = blip.transform;
		Ship ship = prefab.AddComponent<Ship>();
		ship.TargetObj = targetObj;
		ship.Docked = false;
		ship.enabled = false;
		Child(prefab.transform, "MultiplayerDisable");

		ship = ((GameObject)Object.Instantiate(prefab)).GetComponent<Ship>();
		ship.name = "Ship " + _owner.ID + " FIRST_SHIP";
		ship.TheOwner = _owner;
		targetObj = ship.TargetObj;
		targetObj.OwnerShip = ship;
		targetObj.Name = _owner.name;
		targetObj.ServerTeam = _team;
		targetObj.TargetID = ConnectedShipList.AddShip(targetObj);
		targetObj.MaxTargetHealth = targetObj.TargetHealth = ship.ShipStats.Shield;
		return targetObj;
	}

	static List<string> Alerts()
	{
		List<string> texts = new List<string>();
		foreach (UILabel label in GameObject.Find("Alerts").GetComponentsInChildren<UILabel>())
			texts.Add(label.text);
		return texts;
	}

	static GameObject Child(Transform _parent, string _path)
	{
		Transform current = _parent;
		foreach (string part in _path.Split('/'))
		{
			Transform next = current != null ? current.Find(part) : null;
			if (next == null)
			{
				next = new GameObject(part).transform;
				next.parent = current;
			}
			current = next;
		}
		return current.gameObject;
	}

	static T Add<T>(Transform _parent, string _path) where T : Component
	{
		return Child(_parent, _path).AddComponent<T>();
	}

	#endregion
}
