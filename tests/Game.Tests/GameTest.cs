using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine: no objects, no prefabs, no input, time at zero, Photon offline,
// and a game outside any match that has not yet looked up its input managers (as at the program's start).
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Host.Reset();
		PhotonNetwork.ResetOffline();
		// The input managers are cached in a static field that outlives each test, so it is
		// cleared to make the next lookup start over.
		typeof(ControlsInput).GetField("m_customInputManagers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Global.GameStarted = Global.TutorialMode = Global.InitTutorialMode = false;
		Host.ThrowExceptions = true;
	}

	public void Dispose()
	{
		// Resetting again on teardown keeps this test's objects and Photon state out of the next
		// one; tests share this static state, so they run one at a time.
		Host.Reset();
		PhotonNetwork.ResetOffline();
	}

	// The object at _path ("a/b/c") under _parent, made with its parents if missing, as a scene or prefab holds it
	protected static GameObject Node(Transform _parent, string _path)
	{
		Transform current = _parent;
		// RemoveEmptyEntries ignores leading, trailing and doubled slashes, so "/a//b/" means
		// "a/b", and an empty path returns _parent itself.
		foreach (string name in _path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
		{
			// With no parent, the first name becomes a new root object and is never searched for.
			Transform child = current != null ? current.Find(name) : null;
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = current;
			}
			current = child;
		}
		return current.gameObject;
	}

	protected static GameObject Node(GameObject _parent, string _path)
	{
		return Node(_parent.transform, _path);
	}

	protected static T Add<T>(Transform _parent, string _path) where T : Component
	{
		return Node(_parent, _path).AddComponent<T>();
	}

	/// <summary>
	/// The default empty path puts the component on _parent itself.
	/// </summary>
	protected static T Add<T>(GameObject _parent, string _path = "") where T : Component
	{
		return Node(_parent.transform, _path).AddComponent<T>();
	}

	// The menus' general message box and loading screen, as the menu scene holds them
	protected static GameObject MessageBoxAndLoading()
	{
		GameObject ui = new GameObject("UI");
		// Unity delays Awake on an inactive object until it is activated, so the scripts below
		// wake only after their child labels exist and IsGeneralMessageBox is set.
		ui.SetActive(false);
		Add<UILabel>(ui.transform, "MessageBox/Message");
		// Node finds the MessageBox created just above; it does not make a second one.
		Node(ui.transform, "MessageBox").AddComponent<MessageBoxWindow>().IsGeneralMessageBox = true;
		Add<UILabel>(ui.transform, "Loading/LoadingMessage");
		Add<LoadingScreen>(ui.transform, "Loading");
		ui.SetActive(true);
		return ui;
	}

	// An indicator the HUD shows for a target: its panel and main sprite (the on-screen one also its name and distance)
	protected static Transform IndicatorPrefab<T>(string _path) where T : RadarIndicator
	{
		GameObject prefab = Host.NewPrefab(_path);
		prefab.AddComponent<UIPanel>();
		Add<UISprite>(prefab.transform, "Indicators/NormalIndicator/MainIndicator");
		Add<UILabel>(prefab.transform, "Indicators/NormalIndicator/Name");
		Add<UILabel>(prefab.transform, "Indicators/NormalIndicator/Distance");
		prefab.AddComponent<T>();
		return prefab.transform;
	}

	// A carrier turret prefab at _path: its target object and stats, its turret mount (locking, instant firing, both
	// mark modes with the mark's effect and resource)
	protected static PerimeterTurret TurretPrefab(string _path, string _name, int _shopID)
	{
		GameObject prefab = Host.NewPrefab(_path);
		prefab.AddComponent<PhotonView>();
		CarrierPartTargetableObject target = prefab.AddComponent<CarrierPartTargetableObject>();
		target.HitColliderContainers = new Transform[0];
		target.IsTurret = true;
		Node(prefab, "LockingColliders");
		prefab.AddComponent<StatsModifier>();
		PerimeterTurret turret = prefab.AddComponent<PerimeterTurret>();
		turret.TargetObj = target;
		turret.Name = _name;
		GameObject mount = Node(prefab, "Turret");
		mount.AddComponent<Stats>();
		turret.Turret = mount.AddComponent<TurretMount>();
		turret.Turret.TurretTargetObj = target;
		turret.Turret.CurrentMark = 1;
		turret.Turret.ShopID = _shopID;
		// The turret and its mount share one TurretWLS.
		turret.Turret.WLS = turret.WLS = mount.AddComponent<TurretWLS>();
		turret.WLS.WeaponMount = turret.Turret;
		turret.Turret.MountedFS = mount.AddComponent<InstantWeapon>();
		turret.Turret.MountedFS.WeaponMount = turret.Turret;
		PartMarkInfo mark = Add<PartMarkInfo>(mount.transform, "Mark1");
		mark.YinMode = Add<PartModeInfo>(mount.transform, "Mark1/Yin");
		mark.YanMode = Add<PartModeInfo>(mount.transform, "Mark1/Yan");
		// Both modes share the same empty Trait array.
		mark.YinMode.Traits = mark.YanMode.Traits = new Trait[0];
		// Only the Yin mode gets an effect and a resource manager.
		Add<PunctualDamage>(mark.YinMode.transform, "WeaponEffect");
		Add<CoolDownManager>(mark.YinMode.transform, "ResourceManager");
		return turret;
	}

	// A part as its prefab at _path holds it: the part script (shop id _id) on its PhotonView and Stats, and its mark 1
	// with both modes
	protected static T PartPrefab<T>(string _path, int _id) where T : Part
	{
		GameObject prefab = Host.NewPrefab(_path);
		prefab.AddComponent<PhotonView>();
		prefab.AddComponent<Stats>();
		T part = prefab.AddComponent<T>();
		part.ShopID = _id;
		PartMarkInfo mark = Add<PartMarkInfo>(prefab, "Mark1");
		mark.YinMode = Add<PartModeInfo>(prefab, "Mark1/Yin");
		mark.YanMode = Add<PartModeInfo>(prefab, "Mark1/Yan");
		mark.YinMode.Traits = mark.YanMode.Traits = new Trait[0];
		return part;
	}

	// A weapon or ability as its prefab holds it: the part with its locking and firing systems, its graphics, and its
	// mark's effect and resource in the Yin mode
	protected static ShipMount MountPrefab<TWls, TFs, TEffect, TResource>(string _path, int _id, ShipMount.DeviceKind _kind)
		where TWls : WeaponLockingSystem where TFs : FiringSystem where TEffect : WeaponEffect where TResource : RessourceManager
	{
		// PartPrefab already made Mark1/Yin, so the effect and resource below are added under it.
		ShipMount mount = PartPrefab<ShipMount>(_path, _id);
		mount.DeviceType = _kind;
		mount.WLS = mount.gameObject.AddComponent<TWls>();
		mount.WLS.WeaponMount = mount;
		mount.WLS.Enemies = mount.WLS.Ships = true;
		mount.MountedFS = mount.gameObject.AddComponent<TFs>();
		mount.MountedFS.WeaponMount = mount;
		Node(mount.gameObject, "Graphics1");
		Node(mount.gameObject, "Graphics2");
		Add<TEffect>(mount.gameObject, "Mark1/Yin/WeaponEffect");
		Add<TResource>(mount.gameObject, "Mark1/Yin/ResourceManager");
		return mount;
	}

	// The wings' visuals: both wing models with their shields and the holders of their weapons and thrusters, and colliders
	protected static void WingsVisualPrefab(string _path)
	{
		GameObject wings = Host.NewPrefab(_path);
		// Each wing gets four holders, for example "Wing1Model/WingThruster2", giving eight in
		// all.
		foreach (string wing in new[] { "Wing1Model", "Wing2Model" })
		{
			Add<MeshRenderer>(wings, wing + "/shieldWing");
			foreach (string holder in new[] { "WingWeapon1", "WingWeapon2", "WingThruster1", "WingThruster2" })
				Node(wings, wing + "/" + holder);
		}
		Add<BoxCollider>(wings, "WCollider1");
		Add<BoxCollider>(wings, "WCollider2");
	}

	// The thrusters' visuals: the flame effect and the light
	protected static void ThrustersVisualPrefab(string _path)
	{
		GameObject thrusters = Host.NewPrefab(_path);
		Add<ThrusterFX>(thrusters, "Thruster1/FX");
		Add<Light>(thrusters, "ThrusterLight");
	}
}
