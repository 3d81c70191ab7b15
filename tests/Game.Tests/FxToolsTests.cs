using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class FxToolsTests : GameTest
{
	// J29: a GraphicFX prefab turns on its graphics, particles and FXSystems, which then run their course and switch off.
	[Fact]
	public void GraphicFxPlaysItsParticlesAndFxSystemThenSwitchesThemOff()
	{
		new GameObject("FXWorld");
		var root = new GameObject("PurgeFX");
		root.SetActive(false);
		GameObject normal = Node(root, "NormalGraphics");
		ParticleSystem sparks = Node(Node(root, "ParticleSystems"), "Sparks").AddComponent<ParticleSystem>();
		sparks.emissionRate = 100;
		sparks.startLifetime = 0.2f;
		GameObject glowObject = Node(Node(root, "FXSystems"), "Glow");
		Renderer glowRenderer = glowObject.AddComponent<MeshRenderer>();
		FXSystem glow = glowObject.AddComponent<FXSystem>();
		glow.PlayOnEnable = false;
		glow.ColorOverLifetime = true;
		glow.ColorGradient = new Gradient();
		glow.ColorGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0) });
		glow.TransformOverLifetime = true;
		glow.ScaleEnabled = true;
		glow.TargetScaleX = glow.TargetScaleY = glow.TargetScaleZ = new AnimationCurve(new Keyframe(0, 3));
		GraphicFX fx = root.AddComponent<GraphicFX>();
		fx.AutoDeactivate = true;
		root.SetActive(true);
		Host.Frame();

		fx.SetActive(true);
		Host.Frames(25);
		Assert.True(normal.activeSelf);
		Assert.True(sparks.particleCount > 0);
		Assert.Equal(0.5f, glowRenderer.material.GetColor("_TintColor").r, 2);
		Assert.Equal(2f, glowObject.transform.localScale.x, 2);

		fx.SetActive(false);
		Host.Frames(40);
		Assert.False(normal.activeSelf);
		Assert.False(sparks.gameObject.activeSelf);
		Assert.False(glowObject.activeSelf);
		Assert.Equal(Color.white, glowRenderer.material.GetColor("_TintColor"));
	}

	// J29 rule: a beam's lines, ray and hit explosion follow the hit point it is given each frame.
	[Fact]
	public void BeamFxStretchesToTheHitPointAndExplodesOnlyOnHits()
	{
		new GameObject("FXWorld");
		var root = new GameObject("BeamFX");
		root.SetActive(false);
		GameObject line = Node(Node(root, "NormalGraphics"), "Line");
		LineRenderer lineRenderer = line.AddComponent<LineRenderer>();
		line.AddComponent<LineRendererUV>();
		ParticleSystem ray = Node(Node(root, "RayParent"), "RayStart").AddComponent<ParticleSystem>();
		GameObject systems = Node(root, "ParticleSystems");
		Node(systems, "RayShot").AddComponent<ParticleSystem>();
		Node(systems, "Explosion").AddComponent<ParticleSystem>();
		ParticleSystem hit = Node(root, "ExplosionHit").AddComponent<ParticleSystem>();
		BeamFX beam = root.AddComponent<BeamFX>();
		root.SetActive(true);
		Host.Frame();

		beam.SetActive(true);
		beam.SetLine(new Vector3(0, 0, 40), true);
		Host.Frame();
		Assert.Equal(new Vector3(0, 0, 40), lineRenderer.GetPosition(1));
		Assert.Equal(4f, lineRenderer.material.mainTextureScale.x, 3);
		Assert.Equal(40f, ray.transform.parent.localScale.z, 3);
		Assert.True(hit.isPlaying);
		Assert.Equal(new Vector3(0, 0, 40), hit.transform.localPosition);

		beam.SetLine(new Vector3(0, 0, 60), false);
		Assert.False(hit.isPlaying);
		beam.SetActive(false);
		Assert.False(line.transform.parent.gameObject.activeSelf);
	}

	// J30: the keypad toggles the Oculus view: the OVR camera replaces the HUD camera and the HUD moves to its VR place.
	[Fact]
	public void OculusModeSwitchesTheCamerasAndPlacesTheHud()
	{
		var hudCameraObject = new GameObject("HUDCamera");
		hudCameraObject.SetActive(false);
		Camera hudCamera = hudCameraObject.AddComponent<Camera>();
		HUDCamera hudCam = hudCameraObject.AddComponent<HUDCamera>();
		hudCam.RadarHolder = Node(hudCameraObject, "Radar").transform;
		GameObject hudObject = Node(hudCameraObject, "HUD");
		hudCam.Hud = hudObject.AddComponent<HUD3D>();
		hudCam.Hud.enabled = false;
		GameObject panel = Node(hudObject, "RightPanel");
		panel.transform.localPosition = new Vector3(300, 0, 0);
		OculusPositioner positioner = panel.AddComponent<OculusPositioner>();
		positioner.OculusPos = new Vector3(120, 10, 50);
		positioner.OculusRot = new Vector3(0, 20, 0);
		UIAnchor anchor = panel.AddComponent<UIAnchor>();
		hudCameraObject.SetActive(true);
		new GameObject("OculusManager").AddComponent<OculusManager>();
		var ovrObject = new GameObject("OVRCameraController");
		ovrObject.SetActive(false);
		ovrObject.AddComponent<OVRCameraController>();
		ovrObject.AddComponent<OculusCamera>().IsMainCamera = true;
		ovrObject.SetActive(true);
		Host.Frame();

		Input.PressKey(KeyCode.Keypad7);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Keypad7);
		Assert.True(OculusManager.OculusMode);
		Assert.False(hudCamera.enabled);
		Assert.True(ovrObject.activeSelf);
		Assert.False(anchor.enabled);
		Assert.Equal(new Vector3(120, 10, 50), panel.transform.localPosition);
		Assert.Equal(20f, panel.transform.localRotation.eulerAngles.y, 3);

		Input.PressKey(KeyCode.Keypad7);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Keypad7);
		Assert.False(OculusManager.OculusMode);
		Assert.True(hudCamera.enabled);
		Assert.False(ovrObject.activeSelf);
		Assert.Equal(new Vector3(300, 0, 0), panel.transform.localPosition);
	}

	// J31: the weapon generator switches to the launcher tool, adds a chosen effect under the mark, writes its settings into
	// the weapon and reads them back, and removes the effect holder when no effect is left.
	[Fact]
	public void WeaponGeneratorBuildsALauncherWithItsEffects()
	{
		var generator = new GameObject("WeaponGen");
		for (int i = 1; i <= 4; i++)
		{
			GameObject mark = Node(generator, "Mark" + i);
			Node(mark, "Yin");
			Node(mark, "Yan");
		}
		WeaponGenHolder holder = generator.AddComponent<WeaponGenHolder>();
		holder.FiringSystem.Aiming = false;
		holder.CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.ProjectileLauncher;
		holder.UpdateFiringSystemType();
		ProjectileLauncherGenTool tool = Assert.IsType<ProjectileLauncherGenTool>(holder.FiringSystem);
		Assert.False(tool.Aiming);
		Assert.True(tool.YinTargetRequired);

		tool.NB_YinEffectsCount[0] = 1;
		tool.UpdateWeaponEffectsArraySize(0, 0);
		tool.YinWeaponEffectsEnum[0][0] = FiringSystemGenTool.WeaponEffectsEnum.PunctualDamage;
		tool.UpdateSelectedEffect(0, 0, 0);
		Assert.IsType<PunctualDamage>(generator.transform.Find("Mark1/Yin/WeaponEffect").GetComponent<WeaponEffect>());

		var weapon = new GameObject("Launcher");
		weapon.SetActive(false);
		FiringSystem launcher = weapon.AddComponent<ProjectileLauncher>();
		tool.MaxLaunchedProjectiles = 3;
		tool.CopyToFiringSystem(ref launcher);
		Assert.Equal(3, ((ProjectileLauncher)launcher).MaxLaunchedProjectile);
		Assert.True(launcher.YinTargetRequired);
		Assert.False(launcher.Aiming);
		WeaponLockingSystem wls = weapon.AddComponent<HUDWLS>();
		holder.WLS.Enemies = true;
		holder.WLS.CopyToWLS(ref wls);
		Assert.True(wls.Enemies);

		// A new generator reads the weapon back: its class, settings and the effects found under the marks.
		launcher.WeaponMount = weapon.AddComponent<ShipMount>();
		UnityEngine.Object.DestroyImmediate(holder);
		holder = generator.AddComponent<WeaponGenHolder>();
		holder.ConvertFiringSystemClassToFSTool(launcher);
		tool = Assert.IsType<ProjectileLauncherGenTool>(holder.FiringSystem);
		Assert.Equal(3, tool.MaxLaunchedProjectiles);
		Assert.Equal(new[] { FiringSystemGenTool.WeaponEffectsEnum.PunctualDamage }, tool.YinWeaponEffectsEnum[0]);

		tool.NB_YinEffectsCount[0] = 0;
		tool.UpdateWeaponEffectsArraySize(0, 0);
		Assert.Null(generator.transform.Find("Mark1/Yin/WeaponEffect"));
	}

	// J32: the developer tools follow, measure, survive a level load, count in a coroutine, and report timings.
	[Fact]
	public void DebugToolsReportWhatTheyMeasure()
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			var target = new GameObject("Target");
			target.transform.position = new Vector3(0, 0, 10);
			var follower = new GameObject("Follower").AddComponent<EditorPositionFollow>();
			follower.Target = target.transform;
			DistTest dist = new GameObject("DistTest").AddComponent<DistTest>();
			dist.transform.position = new Vector3(3, 4, 50);
			dist.Target = target.transform;
			var keeper = new GameObject("Keeper").AddComponent<DonotDestroyThisOnLoad>();
			var profilerObject = new GameObject("Profiler");
			GUIText profilerText = profilerObject.AddComponent<GUIText>();
			profilerObject.AddComponent<CustomProfiler>().UpdateTime = 0.01f;
			new GameObject("CoroutineTest").AddComponent<CoroutineTest>();
			new GameObject("Benchmark").AddComponent<Benchmark>();

			CustomProfiler.Begin();
			Benchmark.Begin("tick");
			Thread.Sleep(20);
			CustomProfiler.End();
			Benchmark.End("tick");
			while (Time.realtimeSinceStartup <= 2f)
				Thread.Sleep(50);
			Input.PressKey(KeyCode.T);
			Host.Frame();
			Input.ReleaseKey(KeyCode.T);
			Assert.True(float.Parse(profilerText.text) >= 15f);
			Assert.Contains("=== tick> min: ", log.ToString());

			Host.Frames(10);
			Assert.Equal(new Vector3(0, 0, 10), follower.transform.position);
			Assert.Equal(5f, dist.Distance, 3);
			Assert.Contains("Testing Completed", log.ToString());

			Application.LoadLevel("Connection");
			Host.Frame();
			Assert.True(follower == null);
			Assert.True(keeper != null);
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	// J32: the hangar shortcut logs its user in from the local database and loads the part stats and the player's ships.
	[Fact]
	public void DebugHangarLogsStraightIntoTheHangar()
	{
		var global = new GameObject("Global");
		for (int i = 0; i < ControlsInput.MAX_PROFILE; i++)
			Node(global, "Inputs" + i).AddComponent<custom_inputs>();
		global.AddComponent<Global>();
		var entity = new GameObject("NetworkEntity");
		entity.SetActive(false);
		PlayerSystem player = entity.AddComponent<PlayerSystem>();
		entity.AddComponent<ShipControls>();
		entity.AddComponent<DatabaseManager>();
		entity.AddComponent<StatsManager>();
		entity.AddComponent<DebugHangar>().User = "LocalPlayer";
		DatabaseManager.IsOnline = false;
		StatsManager.StatsLoadedOnLogin = false;
		StatsManager.PlayerShipsLoaded = false;
		entity.SetActive(true);
		Host.Frames(5);

		Assert.Same(player, Global.LocalPlayerSystem);
		Assert.Equal(2, player.UserDatabaseID);
		Assert.True(StatsManager.StatsLoadedOnLogin && StatsManager.PlayerShipsLoaded);
		Assert.NotEmpty(player.PlayerShipsHangar);
		Assert.Contains(10002, StatsManager.PartCatalog[(int)Part.SpeciesID.GUANTRI][(int)Part.PartTypeIDs.HULL]);
	}

	// J32: the tutorial dummy arrives hidden as an enemy target with its health, and RestartDummy places, revives and shows it.
	[Fact]
	public void DummyShipJoinsTheEnemyTeamAndRestartsRevived()
	{
		PhotonNetwork.offlineMode = true;
		new GameObject("ConnectedShipList").AddComponent<ConnectedShipList>();
		PlayerSystem player = new GameObject("NetworkEntity").AddComponent<PlayerSystem>();
		player.TeamID = 1;
		ConnectedShipList.LocalPlayer = player;
		var dummy = new GameObject("DummyShip");
		dummy.SetActive(false);
		dummy.AddComponent<Rigidbody>();
		TargetableObject target = dummy.AddComponent<TargetableObject>();
		GameObject visuals = Node(dummy, "Visuals");
		DummyShip ship = dummy.AddComponent<DummyShip>();
		dummy.SetActive(true);
		Assert.Equal(2, target.ServerTeam);
		Assert.Equal(500f, target.MaxTargetHealth);
		Assert.False(visuals.activeSelf);

		target.TargetHealth = 100;
		ship.RestartDummy(new Vector3(0, 0, 100), Quaternion.identity);
		Assert.Equal(500f, target.TargetHealth);
		Assert.True(visuals.activeSelf);
		Assert.Equal(new Vector3(0, 0, 100), dummy.transform.position);
	}
}
