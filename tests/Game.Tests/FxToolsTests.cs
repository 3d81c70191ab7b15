/*
 * Exercises the game's visual-effect, debug, hangar and weapon-generator components by building
 * small GameObject hierarchies in code and checking what the components do to them. Each test
 * creates its objects, often while inactive so that fields can be set before the components start.
 * It then advances the simulated game loop with Host.Frame or Host.Frames and asserts on
 * transforms, materials, particle systems and static flags. Several tests rely on a root object
 * named FXWorld, which world-space effects are expected to move under. Tests that change statics
 * such as Global.MainCamera, the database flags or Console.Out reset or restore them so later
 * tests are not affected.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene helpers Node and Add and the Host frame driver come from GameTest; every expected value
/// below follows from the positions and settings each test sets up.
/// </summary>
public class FxToolsTests : GameTest
{
	// A GraphicFX prefab turns on its graphics, particles and FXSystems, which then run their course and switch off.
	[Fact]
	public void GraphicFxPlaysItsParticlesAndFxSystemThenSwitchesThemOff()
	{
		// World-space effects are expected to move under this object by its name, as the
		// world-glow check at the end of this test confirms.
		new GameObject("FXWorld");
		var root = new GameObject("PurgeFX");
		// In Unity, components added to an inactive object get Awake and OnEnable only when it is
		// activated, so every field set below is in place before GraphicFX and FXSystem start.
		root.SetActive(false);
		GameObject normal = Node(root, "NormalGraphics");
		ParticleSystem sparks = Node(Node(root, "ParticleSystems"), "Sparks").AddComponent<ParticleSystem>();
		sparks.emissionRate = 100;
		sparks.startLifetime = 0.2f;
		GameObject glowObject = Node(Node(root, "FXSystems"), "Glow");
		Renderer glowRenderer = glowObject.AddComponent<MeshRenderer>();
		FXSystem glow = glowObject.AddComponent<FXSystem>();
		// With PlayOnEnable off, the glow waits for the GraphicFX to start it rather than playing
		// as soon as the prefab is switched on.
		glow.PlayOnEnable = false;
		glow.ColorOverLifetime = true;
		glow.ColorGradient = new Gradient();
		// Black to white with full alpha means the red channel of the tint equals how far along
		// its lifetime the glow is, which the 0.5 check below reads as halfway.
		glow.ColorGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0) });
		glow.TransformOverLifetime = true;
		glow.ScaleEnabled = true;
		// A constant curve at 3 is the target scale; the check of 2 partway through expects the
		// scale to be on its way there rather than already at the target.
		glow.TargetScaleX = glow.TargetScaleY = glow.TargetScaleZ = new AnimationCurve(new Keyframe(0, 3));
		GraphicFX fx = root.AddComponent<GraphicFX>();
		fx.AutoDeactivate = true;
		root.SetActive(true);
		// One frame lets Start run on every component before the effect is triggered.
		Host.Frame();

		fx.SetActive(true);
		Host.Frames(25);
		Assert.True(normal.activeSelf);
		Assert.True(sparks.particleCount > 0);
		// The 0.5 red expected here is the midpoint of the black-to-white gradient set above.
		Assert.Equal(0.5f, glowRenderer.material.GetColor("_TintColor").r, 2);
		Assert.Equal(2f, glowObject.transform.localScale.x, 2);

		fx.SetActive(false);
		// Forty frames give the particles (0.2 s lifetime) and the glow time to finish, after
		// which AutoDeactivate is expected to switch each group off.
		Host.Frames(40);
		Assert.False(normal.activeSelf);
		Assert.False(sparks.gameObject.activeSelf);
		Assert.False(glowObject.activeSelf);
		// White is the last key of the gradient, so the tint is expected to stay at the end colour
		// after the glow has run out.
		Assert.Equal(Color.white, glowRenderer.material.GetColor("_TintColor"));

		// Switched back on, its particle systems come back.
		fx.SetParticleSystemsActive(true);
		// Only the particle-system branch is turned back on here; the normal graphics and FX
		// systems are not touched.
		Assert.True(sparks.gameObject.activeSelf);

		// A world effect that plays on enable starts where its holder is and plays on in the world.
		var holder = new GameObject("Holder");
		holder.transform.position = new Vector3(3, 0, 0);
		GameObject worldGlowObject = Node(holder, "WorldGlow");
		// The effect is configured while inactive so that World is already true when it first
		// enables.
		worldGlowObject.SetActive(false);
		worldGlowObject.AddComponent<FXSystem>().World = true;
		worldGlowObject.SetActive(true);
		Host.Frames(5);
		Assert.True(worldGlowObject.activeSelf);
		// Being reparented under FXWorld while keeping the holder's world position (3,0,0) is what
		// lets it play on independently of the holder.
		Assert.Equal("FXWorld", worldGlowObject.transform.parent.name);
		Assert.Equal(new Vector3(3, 0, 0), worldGlowObject.transform.position);
	}

	// A beam's lines, ray and hit explosion follow the hit point it is given each frame.
	[Fact]
	public void BeamFxStretchesToTheHitPointAndExplodesOnlyOnHits()
	{
		// Recreated per test, since the beam's world-space parts look for it by name.
		new GameObject("FXWorld");
		var root = new GameObject("BeamFX");
		root.SetActive(false);
		GameObject line = Node(Node(root, "NormalGraphics"), "Line");
		LineRenderer lineRenderer = line.AddComponent<LineRenderer>();
		// LineRendererUV drives the texture tiling of the line from its length.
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
		// The second argument marks the target as a hit, which is what starts the ExplosionHit
		// system; the false call below stops it.
		beam.SetLine(new Vector3(0, 0, 40), true);
		Host.Frame();
		Assert.Equal(new Vector3(0, 0, 40), lineRenderer.GetPosition(1));
		// The tiling expected here, 4 for a 40-unit line, and 3 in the line test below for a
		// Distance of 30, both match one texture repeat per ten units.
		Assert.Equal(4f, lineRenderer.material.mainTextureScale.x, 3);
		// The ray parent is stretched along z by the beam length, so a 40-unit hit gives a z scale
		// of 40.
		Assert.Equal(40f, ray.transform.parent.localScale.z, 3);
		Assert.True(hit.isPlaying);
		Assert.Equal(new Vector3(0, 0, 40), hit.transform.localPosition);

		// A miss to a new point is expected to stop the hit explosion at once, before any frame
		// passes.
		beam.SetLine(new Vector3(0, 0, 60), false);
		Assert.False(hit.isPlaying);
		beam.SetActive(false);
		// SetActive(false) on the beam switches off the NormalGraphics branch that holds the line.
		Assert.False(line.transform.parent.gameObject.activeSelf);
	}

	// The keypad toggles the Oculus view: the OVR camera replaces the HUD camera and the HUD moves to its VR place.
	[Fact]
	public void OculusModeSwitchesTheCamerasAndPlacesTheHud()
	{
		var hudCameraObject = new GameObject("HUDCamera");
		// Kept inactive until the HUD parts are wired so HUDCamera starts with its Hud and
		// RadarHolder already set.
		hudCameraObject.SetActive(false);
		Camera hudCamera = hudCameraObject.AddComponent<Camera>();
		HUDCamera hudCam = hudCameraObject.AddComponent<HUDCamera>();
		hudCam.RadarHolder = Node(hudCameraObject, "Radar").transform;
		GameObject hudObject = Node(hudCameraObject, "HUD");
		hudCam.Hud = hudObject.AddComponent<HUD3D>();
		// The HUD component starts disabled.
		hudCam.Hud.enabled = false;
		GameObject panel = Node(hudObject, "RightPanel");
		// This local position is what the panel is expected to return to when Oculus mode is
		// switched off.
		panel.transform.localPosition = new Vector3(300, 0, 0);
		OculusPositioner positioner = panel.AddComponent<OculusPositioner>();
		// OculusPos and OculusRot are the VR placement the panel is expected to take while Oculus
		// mode is on.
		positioner.OculusPos = new Vector3(120, 10, 50);
		positioner.OculusRot = new Vector3(0, 20, 0);
		UIAnchor anchor = panel.AddComponent<UIAnchor>();
		hudCameraObject.SetActive(true);
		new GameObject("OculusManager").AddComponent<OculusManager>();
		var ovrObject = new GameObject("OVRCameraController");
		ovrObject.SetActive(false);
		ovrObject.AddComponent<OVRCameraController>();
		// Marked as the main camera, this OVR controller is the one whose object is toggled on and
		// off with the mode.
		ovrObject.AddComponent<OculusCamera>().IsMainCamera = true;
		ovrObject.SetActive(true);
		Host.Frame();

		// The key is held for exactly one frame so the manager sees a single press and toggles the
		// mode once.
		Input.PressKey(KeyCode.Keypad7);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Keypad7);
		Assert.True(OculusManager.OculusMode);
		Assert.False(hudCamera.enabled);
		Assert.True(ovrObject.activeSelf);
		// The UIAnchor is expected to be disabled in VR so it does not pull the panel back to its
		// screen anchor.
		Assert.False(anchor.enabled);
		Assert.Equal(new Vector3(120, 10, 50), panel.transform.localPosition);
		Assert.Equal(20f, panel.transform.localRotation.eulerAngles.y, 3);

		// A second press toggles back: HUD camera on, OVR object off, panel back at (300,0,0).
		Input.PressKey(KeyCode.Keypad7);
		Host.Frame();
		Input.ReleaseKey(KeyCode.Keypad7);
		Assert.False(OculusManager.OculusMode);
		Assert.True(hudCamera.enabled);
		Assert.False(ovrObject.activeSelf);
		Assert.Equal(new Vector3(300, 0, 0), panel.transform.localPosition);
	}

	// The weapon generator switches to the launcher tool, adds a chosen effect under the mark, writes its settings into
	// the weapon and reads them back, and removes the effect holder when no effect is left.
	[Fact]
	public void WeaponGeneratorBuildsALauncherWithItsEffects()
	{
		var generator = new GameObject("WeaponGen");
		// Four marks, Mark1 to Mark4, each with Yin and Yan children, are where the generator
		// places weapon effects; index 0 maps to Mark1.
		for (int i = 1; i <= 4; i++)
		{
			GameObject mark = Node(generator, "Mark" + i);
			Node(mark, "Yin");
			Node(mark, "Yan");
		}
		WeaponGenHolder holder = generator.AddComponent<WeaponGenHolder>();
		holder.FiringSystem.Aiming = false;
		// Setting the enum alone does not replace the tool; UpdateFiringSystemType below does,
		// carrying the earlier Aiming value across.
		holder.CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.ProjectileLauncher;
		// A copy made from what the scene stores (the chosen type, the tool's settings) is a launcher with those settings.
		holder.FiringSystem.ShootOnce = true;
		holder.WLS.Enemies = true;
		// The copy is rebuilt only from the stored enum and settings, so the launcher type and
		// ShootOnce surviving Instantiate show they are serialized state.
		var copy = (WeaponGenHolder)UnityEngine.Object.Instantiate(holder);
		Assert.True(Assert.IsType<ProjectileLauncherGenTool>(copy.FiringSystem).ShootOnce);
		Assert.True(copy.WLS.Enemies);
		holder.UpdateFiringSystemType();
		ProjectileLauncherGenTool tool = Assert.IsType<ProjectileLauncherGenTool>(holder.FiringSystem);
		Assert.False(tool.Aiming);
		Assert.True(tool.YinTargetRequired);

		// The count is set first and the arrays resized to match before an effect type is chosen
		// at slot [0][0].
		tool.NB_YinEffectsCount[0] = 1;
		tool.UpdateWeaponEffectsArraySize(0, 0);
		tool.YinWeaponEffectsEnum[0][0] = FiringSystemGenTool.WeaponEffectsEnum.PunctualDamage;
		// The three zeros select mark 0, the Yin side and effect slot 0, which puts a
		// PunctualDamage under Mark1/Yin/WeaponEffect.
		tool.UpdateSelectedEffect(0, 0, 0);
		Assert.IsType<PunctualDamage>(generator.transform.Find("Mark1/Yin/WeaponEffect").GetComponent<WeaponEffect>());

		var weapon = new GameObject("Launcher");
		// Inactive so the launcher's own start-up does not run while the tool writes into it.
		weapon.SetActive(false);
		FiringSystem launcher = weapon.AddComponent<ProjectileLauncher>();
		tool.MaxLaunchedProjectiles = 3;
		// CopyToFiringSystem takes the firing system by ref, so the local is what is read back and
		// cast below.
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
		// Destroying the old holder forces the new one to get all its state from the weapon, not
		// from leftovers.
		UnityEngine.Object.DestroyImmediate(holder);
		holder = generator.AddComponent<WeaponGenHolder>();
		holder.ConvertFiringSystemClassToFSTool(launcher);
		tool = Assert.IsType<ProjectileLauncherGenTool>(holder.FiringSystem);
		Assert.Equal(3, tool.MaxLaunchedProjectiles);
		Assert.Equal(new[] { FiringSystemGenTool.WeaponEffectsEnum.PunctualDamage }, tool.YinWeaponEffectsEnum[0]);

		// With the count back at zero, resizing is expected to remove the WeaponEffect holder
		// under Mark1/Yin entirely.
		tool.NB_YinEffectsCount[0] = 0;
		tool.UpdateWeaponEffectsArraySize(0, 0);
		Assert.Null(generator.transform.Find("Mark1/Yin/WeaponEffect"));
	}

	// The developer tools follow, measure, survive a level load, count in a coroutine, and report timings.
	[Fact]
	public void DebugToolsReportWhatTheyMeasure()
	{
		// Console output is redirected so the Benchmark and CoroutineTest messages can be
		// searched; the finally block restores it even if an assertion fails.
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
			// A short update interval makes the profiler refresh its text within the single frame
			// run below.
			profilerObject.AddComponent<CustomProfiler>().UpdateTime = 0.01f;
			new GameObject("CoroutineTest").AddComponent<CoroutineTest>();
			new GameObject("Benchmark").AddComponent<Benchmark>();

			CustomProfiler.Begin();
			Benchmark.Begin("tick");
			// The 20 ms sleep between Begin and End is what the profiler is expected to report as
			// at least 15.
			Thread.Sleep(20);
			CustomProfiler.End();
			Benchmark.End("tick");
			// Waits on real time, not frames, until more than two seconds have passed since
			// startup, before the T key frame.
			while (Time.realtimeSinceStartup <= 2f)
				Thread.Sleep(50);
			Input.PressKey(KeyCode.T);
			Host.Frame();
			Input.ReleaseKey(KeyCode.T);
			Assert.True(float.Parse(profilerText.text) >= 15f);
			Assert.Contains("=== tick> min: ", log.ToString());

			Host.Frames(10);
			Assert.Equal(new Vector3(0, 0, 10), follower.transform.position);
			// The expected 5 is the length of the (3,4) offset in x and y alone; the full gap
			// including the 40 in z would be about 40.3.
			Assert.Equal(5f, dist.Distance, 3);
			Assert.Contains("Testing Completed", log.ToString());

			// Loading a level destroys ordinary scene objects; Unity's overloaded == makes a
			// destroyed follower compare equal to null, while the keeper survives.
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

	// The hangar shortcut logs its user in from the local database and loads the part stats and the player's ships.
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
		// These flags are static, so they are reset here to keep earlier tests from making the
		// login look already done.
		DatabaseManager.IsOnline = false;
		StatsManager.StatsLoadedOnLogin = false;
		StatsManager.PlayerShipsLoaded = false;
		entity.SetActive(true);
		// Several frames give the debug login and the stats and hangar loads time to complete.
		Host.Frames(5);

		Assert.Same(player, Global.LocalPlayerSystem);
		Assert.Equal(2, player.UserDatabaseID);
		Assert.True(StatsManager.StatsLoadedOnLogin && StatsManager.PlayerShipsLoaded);
		Assert.NotEmpty(player.PlayerShipsHangar);
		Assert.Contains(10002, StatsManager.PartCatalog[(int)Part.SpeciesID.GUANTRI][(int)Part.PartTypeIDs.HULL]);
	}

	// The tutorial dummy arrives hidden as an enemy target with its health, and RestartDummy places, revives and shows it.
	[Fact]
	public void DummyShipJoinsTheEnemyTeamAndRestartsRevived()
	{
		// Offline mode lets Photon-based code run without a server.
		PhotonNetwork.offlineMode = true;
		new GameObject("ConnectedShipList").AddComponent<ConnectedShipList>();
		PlayerSystem player = new GameObject("NetworkEntity").AddComponent<PlayerSystem>();
		// The local player is on team 1; the dummy is expected to join team 2, the other side.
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

		// Health is dropped below the maximum so the restart has something to restore.
		target.TargetHealth = 100;
		ship.RestartDummy(new Vector3(0, 0, 100), Quaternion.identity);
		Assert.Equal(500f, target.TargetHealth);
		Assert.True(visuals.activeSelf);
		Assert.Equal(new Vector3(0, 0, 100), dummy.transform.position);
	}

	// A mesh renderer named _name at _position
	static Renderer Shown(string _name, Vector3 _position)
	{
		// Each driver is attached to the returned renderer's object, so the renderer and its
		// material belong to that driver.
		var shown = new GameObject(_name);
		shown.transform.position = _position;
		return shown.AddComponent<MeshRenderer>();
	}

	/// <summary>
	/// Red, green and blue all equal the sample time along this gradient and alpha stays 1, so
	/// sampling at t gives grey level t.
	/// </summary>
	static Gradient BlackToWhite()
	{
		var gradient = new Gradient();
		gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0) });
		return gradient;
	}

	// Material drivers: instance colour and texture at start, a pulse fading back, a ping-pong colour cycle, a colour by
	// camera distance, the planet's camera and light vectors and its atmosphere direction.
	[Fact]
	public void MaterialDriversSetTheirShaderValues()
	{
		// The camera sits at z -5, looking along +z by Unity's default, which sets the distances
		// and vectors checked below.
		new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -5);
		var texture = new Texture2D(2, 2);
		Renderer instanced = Shown("Instanced", new Vector3(0, 0, 10));
		instanced.gameObject.AddComponent<MaterialInstanceColor>();
		instanced.gameObject.AddComponent<MaterialInstanceTexture>().Textures = new Texture[] { texture };
		Pulsator pulsator = Shown("Pulsator", new Vector3(0, 0, 10)).gameObject.AddComponent<Pulsator>();
		Rainbowator rainbow = Shown("Rainbow", new Vector3(0, 0, 10)).gameObject.AddComponent<Rainbowator>();
		rainbow.PingPong = true;
		rainbow.Colors = new[] { Color.black, Color.white };
		rainbow.TotalTime = 1;
		// At z -20 this one is behind the camera; it is expected to keep white while the visible
		// cycle changes colour.
		Rainbowator hidden = Shown("Hidden", new Vector3(0, 0, -20)).gameObject.AddComponent<Rainbowator>();
		hidden.Colors = new[] { Color.black, Color.white };
		hidden.TotalTime = 1;
		CamDistanceColorator colorator = Shown("Colorator", new Vector3(0, 0, 10)).gameObject.AddComponent<CamDistanceColorator>();
		colorator.TargetCamera = GameObject.Find("Camera").transform;
		// The colorator is 15 units from the camera (z 10 against -5); within the 0–30 band that
		// is 0.5 of the gradient, so red 0.5 is expected.
		colorator.DistColors = new[] { new CamDistColor { Distance = new Vector2(0, 30), DistColor = BlackToWhite() } };
		Renderer planet = Shown("Planet", new Vector3(0, 0, 10));
		PlanetAtmosphereControl control = planet.gameObject.AddComponent<PlanetAtmosphereControl>();
		control.CameraTrans = colorator.TargetCamera;
		control.LightTrans = new GameObject("Sun").transform;
		// With the sun at (0,100,10) and the planet at (0,0,10), the light direction is expected
		// to be straight up, (0,1,0).
		control.LightTrans.position = new Vector3(0, 100, 10);
		var atmosphere = new GameObject("Atmosphere");
		// The atmosphere 30 units ahead of the planet along z gives the expected direction
		// (0,0,1).
		atmosphere.transform.position = new Vector3(0, 0, 40);
		atmosphere.AddComponent<PlanetAtmosphereRef>().PlanetRenderer = planet;
		Host.Frame();
		// Pulse is called after one frame so the start colour read at start-up is what the pulse
		// fades back to.
		pulsator.Pulse();
		Host.Frames(9);

		Assert.Equal(Color.gray, instanced.material.GetColor("_TintColor"));
		Assert.Same(texture, instanced.material.GetTexture("_MainTex"));
		Assert.Equal(0.91f, pulsator.renderer.material.GetColor("_Color").r, 2);
		Assert.InRange(rainbow.renderer.material.GetColor("_TintColor").r, 0.15f, 0.2f);
		Assert.Equal(Color.white, hidden.renderer.material.GetColor("_TintColor"));
		Assert.Equal(0.5f, colorator.renderer.material.GetColor("_MainColor").r, 3);
		Assert.Equal(new Vector4(0, 0, -5, 0), planet.material.GetVector("_CameraPosition"));
		Assert.Equal(new Vector4(0, 1, 0, 0), planet.material.GetVector("_LightDir"));
		Assert.Equal(new Vector4(0, 0, 1, 0), planet.material.GetVector("_AtmoDir"));

		// The pulse is back to its start colour; the cycle has turned at white and comes back down.
		Host.Frames(50);
		Assert.Equal(Color.gray, pulsator.renderer.material.GetColor("_Color"));
		// Fifty more frames take the ping-pong cycle past white, so red is expected to be high
		// again on its way back down.
		Assert.InRange(rainbow.renderer.material.GetColor("_TintColor").r, 0.78f, 0.86f);
	}

	// Particle drivers: a permanent system left in the world follows its holder and plays with it, a local trail bends
	// with a turn, a world-local system moves with its parent, an emptied system switches off, a system scales with the
	// camera's distance, an effect's life-time and speed multipliers replace each other, and a text effect types its text.
	[Fact]
	public void ParticleDriversMoveAndScaleTheirParticles()
	{
		GameObject fxWorld = new GameObject("FXWorld");
		var engine = new GameObject("Engine");
		ParticleSystem exhaust = Add<ParticleSystem>(engine, "Exhaust");
		// Added after the exhaust child exists so the permanent system can find it when it starts.
		engine.AddComponent<PermanentParticleSystem>();
		ParticleSystem local = new GameObject("LocalTrail").AddComponent<ParticleSystem>();
		local.gameObject.AddComponent<ParticleLocalTrail>();
		var parent = new GameObject("Parent");
		ParticleSystem worldLocal = new GameObject("WorldLocal").AddComponent<ParticleSystem>();
		worldLocal.gameObject.AddComponent<ParticleWorldLocal>().Parent = parent.transform;
		ParticleSystem spark = new GameObject("Spark").AddComponent<ParticleSystem>();
		spark.startLifetime = 0.1f;
		spark.gameObject.AddComponent<ParticleSystemAutoDisable>();
		ParticleSystem dust = new GameObject("Dust").AddComponent<ParticleSystem>();
		dust.transform.position = new Vector3(0, 0, 20);
		dust.emissionRate = 1000;
		ParticleSystemDistanceScaler scaler = dust.gameObject.AddComponent<ParticleSystemDistanceScaler>();
		scaler.Distance = new Vector2(0, 40);
		scaler.Scale = new Vector2(1, 5);
		scaler.ParticleSize = new Vector2(2, 10);
		var inactive = new GameObject("ShipAndCamera");
		inactive.SetActive(false);
		// The local ship and main camera live on an inactive object at the origin; the dust's
		// distance of 20 is measured to that point.
		ConnectedShipList.LocalPlayer = new GameObject("NetworkEntity").AddComponent<PlayerSystem>();
		ConnectedShipList.LocalPlayer.PlayerCurrentShip = inactive.AddComponent<Ship>();
		Global.MainCamera = inactive.AddComponent<ShipCamera>();
		var text = new GameObject("Text");
		text.SetActive(false);
		FXSystemText typer = text.AddComponent<FXSystemText>();
		typer.Text = text.AddComponent<TextMesh>();
		typer.Text.text = "HELLO";
		text.SetActive(true);
		// Emission is off so only the particles emitted explicitly below exist, which makes
		// particle [0] the one being checked.
		foreach (ParticleSystem system in new[] { local, worldLocal, spark })
			system.enableEmission = false;
		spark.Emit(1);
		Host.Frame();
		local.Emit(1);
		worldLocal.Emit(1);
		engine.transform.position = new Vector3(5, 0, 0);
		// The engine is moved and turned after the exhaust has been moved out to FXWorld, so the
		// exhaust must follow it.
		engine.transform.forward = Vector3.up;
		local.transform.forward = Vector3.right;
		parent.transform.position = new Vector3(3, 0, 0);
		Host.Frames(2);

		Assert.Same(fxWorld.transform, exhaust.transform.parent);
		Assert.Equal(new Vector3(5, 0, 0), exhaust.transform.position);
		Assert.InRange(Vector3.Distance(Vector3.up, exhaust.transform.forward), 0f, 1e-5f);
		var particles = new ParticleSystem.Particle[1];
		local.GetParticles(particles);
		// The expected x is -0.4 after the emitter is turned to face +x.
		Assert.Equal(-20f * 0.02f, particles[0].position.x, 3);
		worldLocal.GetParticles(particles);
		// The particle moves with its parent's shift of 3 in x, even though the system itself
		// stays put.
		Assert.Equal(3f, particles[0].position.x, 3);
		Assert.True(spark.gameObject.activeSelf);
		// Dust at distance 20 is halfway along 0–40, so scale is 1 + 0.5 × 4 = 3 and start size 2
		// + 0.5 × 8 = 6.
		Assert.Equal(3f, dust.transform.localScale.x, 3);
		Assert.Equal(6f, dust.startSize, 3);

		// Switching the holder off and on is expected to stop and replay the exhaust even though
		// it lives under FXWorld.
		engine.SetActive(false);
		Assert.False(exhaust.isPlaying);
		engine.SetActive(true);
		Assert.True(exhaust.isPlaying);
		Host.Frames(10);
		Assert.False(spark.gameObject.activeSelf);
		Assert.Equal("HEL", typer.Text.text);
		Host.Frames(20);
		Assert.Equal("HELLO", typer.Text.text);
		// Play(false) is expected to leave the full text shown rather than restart the typing.
		typer.Play(false);
		Host.Frames(30);
		Assert.Equal("HELLO", typer.Text.text);

		var fxObject = new GameObject("Effect");
		fxObject.SetActive(false);
		ParticleSystem flame = Add<ParticleSystem>(fxObject, "ParticleSystems/Flame");
		GraphicFX fx = fxObject.AddComponent<GraphicFX>();
		fxObject.SetActive(true);
		// The multipliers replace each other: with base values of 5, the 15 checked below is 5 ×
		// 3, not 5 × 2 × 3 = 30.
		fx.SetParticleSystemsLifeTimeMultiplier(2);
		fx.SetParticleSystemsLifeTimeMultiplier(3);
		fx.SetParticleSystemsSpeedMultiplier(2);
		fx.SetParticleSystemsSpeedMultiplier(3);
		Assert.Equal(15f, flame.startLifetime, 3);
		Assert.Equal(15f, flame.startSpeed, 3);
		// Global.MainCamera is static, so it is cleared to keep this test's camera out of later
		// tests.
		Global.MainCamera = null;
	}

	// Line drivers: a line's texture stretches with its distance; a lightning left in the world follows its holder,
	// jitters its head, fades out when still and comes back with the holder; a permanent trail follows its missile, fades
	// once the missile is gone and restarts cleared with it.
	[Fact]
	public void LineDriversFollowFadeAndRestart()
	{
		GameObject fxWorld = new GameObject("FXWorld");
		LineRenderer uvLine = new GameObject("Line").AddComponent<LineRenderer>();
		uvLine.gameObject.AddComponent<LineRendererUV>().Distance = 30;
		var ship = new GameObject("Ship");
		// Kept inactive so PermanentLightning finds its Lightning child when it first enables.
		ship.SetActive(false);
		ship.AddComponent<PermanentLightning>();
		LineRenderer bolt = Add<LineRenderer>(ship, "Lightning");
		LightningAnim lightning = bolt.gameObject.AddComponent<LightningAnim>();
		// Four points, so index 3 is the head checked against the holder's position.
		lightning.PositionCount = 4;
		lightning.MaxTime = 0.1f;
		var missile = new GameObject("Missile");
		TrailRenderer trailRenderer = Add<TrailRenderer>(missile, "Trail");
		// This time is expected to be zero right after a restart and back at 0.5 one frame later,
		// clearing the old trail.
		trailRenderer.time = 0.5f;
		PermanentTrail trail = trailRenderer.gameObject.AddComponent<PermanentTrail>();
		missile.AddComponent<PermanentTrailRenderer>();
		ship.SetActive(true);
		Host.Frame();
		ship.transform.position = missile.transform.position = new Vector3(0, 0, 10);
		Host.Frames(2);

		Assert.Equal(3f, uvLine.material.mainTextureScale.x, 3);
		Assert.Same(fxWorld.transform, lightning.transform.parent);
		Assert.Equal(new Vector3(0, 0, 10), lightning.transform.position);
		// The head is expected within one unit of the holder, near it but jittered.
		Assert.InRange(Vector3.Distance(bolt.GetPosition(3), new Vector3(0, 0, 10)), 0f, 1f);
		Assert.Same(fxWorld.transform, trail.transform.parent);
		Assert.Equal(new Vector3(0, 0, 10), trail.transform.position);

		// With its missile gone, the trail is expected to fade and stop; the still ship is
		// expected to let its lightning fade too.
		missile.SetActive(false);
		Host.Frames(30);
		Assert.False(bolt.enabled || bolt.gameObject.activeSelf);
		Assert.False(trailRenderer.enabled || trail.Started);

		// Toggling the ship re-enables it, and the lightning is expected to come back starting at
		// the holder's position.
		ship.SetActive(false);
		ship.SetActive(true);
		missile.SetActive(true);
		Assert.True(bolt.enabled && bolt.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, 0, 10), bolt.GetPosition(0));
		Assert.True(trailRenderer.enabled && trail.Started);
		// Zero time clears the points left from before the restart; the original time is put back
		// after the next frame.
		Assert.Equal(0f, trailRenderer.time);
		Host.Frame();
		Assert.Equal(0.5f, trailRenderer.time);
	}

	// Transform drivers: a camera shake moves around its real place by its amplitude and settles back there after its
	// count; a cross-fade renders the second camera into its texture, fades it in and hands over to it.
	[Fact]
	public void CameraShakeAndCrossFadeMoveTheView()
	{
		CameraShaker shaker = new GameObject("ShipCamera").AddComponent<CameraShaker>();
		// RealPosition and RealRotation are the rest pose the shake moves around and settles back
		// to.
		shaker.RealPosition = new Vector3(0, 0, 5);
		shaker.RealRotation = Quaternion.identity;
		Host.Frame();
		shaker.MultipleShake(0.5f, 50f, 3);
		Host.Frame();
		// One frame in, the camera is expected at exactly the 0.5 amplitude from its rest
		// position.
		Assert.Equal(0.5f, Vector3.Distance(shaker.transform.localPosition, shaker.RealPosition), 3);
		Host.Frames(3);
		Assert.Equal(new Vector3(0, 0, 5), shaker.transform.localPosition);
		Host.Frames(5);
		Assert.InRange(Vector3.Distance(shaker.transform.localPosition, shaker.RealPosition), 0f, 0.0005f);

		var fadeObject = new GameObject("CrossFade");
		// Kept inactive until TargetTex is set so CrossFade starts with its texture.
		fadeObject.SetActive(false);
		GUITexture fadeTexture = Add<GUITexture>(fadeObject, "FadeTexture");
		fadeObject.AddComponent<CrossFade>().TargetTex = fadeTexture;
		fadeObject.SetActive(true);
		Camera first = new GameObject("First").AddComponent<Camera>();
		Camera second = new GameObject("Second").AddComponent<Camera>();
		second.gameObject.SetActive(false);
		CrossFade.Fade.StartFade(first, second, 0.2f);
		Host.Frames(3);
		// While fading, the second camera is expected to draw into the fade texture, which is
		// faded in over the first.
		Assert.Same(fadeTexture.texture, second.targetTexture);
		Assert.True(second.gameObject.activeSelf);
		Assert.InRange(fadeTexture.color.a, 0.2f, 0.45f);
		Host.Frames(15);
		Assert.False(first.gameObject.activeSelf);
		// After the fade, the second camera is expected to render to the screen again and the
		// first to be switched off.
		Assert.Null(second.targetTexture);
		Assert.False(fadeTexture.gameObject.activeSelf);
	}

	// Weapon FX: bullets fly to the hit and explode there; a missile shows its projectile while fired; a line-cast shot
	// aims its line and ray and goes out after its time; the boost shows the local or the other player's effect; a satellite
	// beam sits in the world with wide lines.
	[Fact]
	public void WeaponFxShowTheirShots()
	{
		GameObject fxWorld = new GameObject("FXWorld");
		var gun = new GameObject("BulletFX");
		gun.SetActive(false);
		Node(gun, "NormalGraphics/Bullet");
		ParticleSystem muzzle = Add<ParticleSystem>(gun, "ParticleSystems/StartExplosion");
		ParticleSystem impact = Add<ParticleSystem>(gun, "ParticleSystems/EndExplosion");
		BulletFX bullets = gun.AddComponent<BulletFX>();
		bullets.BulletCount = 2;
		// At this speed the bullets are expected to reach the 100-unit hit within a few frames.
		bullets.Speed = 1000;
		var missileObject = new GameObject("MissileFX");
		missileObject.SetActive(false);
		GameObject projectile = Node(missileObject, "NormalGraphics/Projectile");
		MissileFX missile = missileObject.AddComponent<MissileFX>();
		var laser = new GameObject("LineCastFX");
		laser.SetActive(false);
		LineRenderer laserLine = Add<LineRenderer>(laser, "NormalGraphics/Line");
		ParticleSystem ray = Add<ParticleSystem>(laser, "ParticleSystems/Ray");
		Add<ParticleSystem>(laser, "ParticleSystems/Explosion");
		ParticleSystem hit = Add<ParticleSystem>(laser, "ParticleSystems/ExplosionHit");
		LineCastFX lineCast = laser.AddComponent<LineCastFX>();
		var boostObject = new GameObject("Boost");
		boostObject.SetActive(false);
		// Each boost variant is an FX object with a NormalGraphics child, so the flags checked
		// below show which variants are playing.
		var boosts = new System.Collections.Generic.Dictionary<string, GameObject>();
		foreach (string name in new[] { "BoostChargeFX", "BoostChargeOtherFX", "BoostFX", "BoostOtherFX" })
		{
			boosts[name] = Node(boostObject, name + "/NormalGraphics");
			boosts[name].SetActive(false);
			boosts[name].transform.parent.gameObject.AddComponent<GraphicFX>();
		}
		BoostFX boost = boostObject.AddComponent<BoostFX>();
		var satellite = new GameObject("SatelliteBeam");
		satellite.SetActive(false);
		LineRenderer satelliteLine = Add<LineRenderer>(satellite, "NormalGraphics/Line");
		Add<ParticleSystem>(satellite, "RayParent/RayStart");
		Add<ParticleSystem>(satellite, "ParticleSystems/RayShot");
		Add<ParticleSystem>(satellite, "ParticleSystems/Explosion");
		Add<ParticleSystem>(satellite, "ExplosionHit");
		satellite.AddComponent<SatelliteBeamFX>();
		foreach (GameObject fx in new[] { gun, missileObject, laser, boostObject, satellite })
			fx.SetActive(true);
		Host.Frame();

		// The line is set before SetActive so the shot flies to this point.
		bullets.SetLine(new Vector3(0, 0, 100), true);
		bullets.SetActive(true);
		missile.SetActive(true);
		lineCast.SetLine(new Vector3(0, 0, 50), true);
		lineCast.SetActive(true);
		boost.StartCharge(true);
		boost.StartBoost(false);
		boost.StartBoost(true);
		// The first child of this test's FXWorld is taken as the bullet.
		Transform bullet = fxWorld.transform.GetChild(0);
		Assert.True(bullet.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, 0, 0.3f), muzzle.transform.position);
		Assert.True(projectile.activeInHierarchy && missile.IsFired);
		Assert.Equal(new Vector3(0, 0, 50), laserLine.GetPosition(1));
		Assert.True(hit.isPlaying);
		Assert.Equal(Mathf.Sqrt(2495) / 5f, ray.startLifetime, 3);
		// Retargeted to the side, the line turns and its hit sits on the new target.
		lineCast.SetLine(new Vector3(50, 0, 0), true);
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 50), laserLine.GetPosition(1)), 3);
		Assert.Equal(0f, Vector3.Distance(new Vector3(50, 0, 0), hit.transform.position), 3);
		// The four flags are expected in this order: local charge on, other charge off, local
		// boost off, other boost on.
		Assert.Equal(new[] { true, false, false, true }, new[] { boosts["BoostChargeFX"].activeSelf, boosts["BoostChargeOtherFX"].activeSelf, boosts["BoostFX"].activeSelf, boosts["BoostOtherFX"].activeSelf });
		Assert.Same(fxWorld.transform, satellite.transform.parent);
		// A satellite beam's lines are expected to be 10 at the start and 2 at the end.
		Assert.Equal(new Vector2(10, 2), new Vector2(satelliteLine.startWidth, satelliteLine.endWidth));

		Host.Frame();
		Assert.InRange(bullet.position.z, 20f, 80f);
		// The longer lifetime set for the shot lasts one frame; it is expected back at 5 after it.
		Assert.Equal(5f, ray.startLifetime);
		Host.Frames(6);
		Assert.False(bullet.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, 0, 100), impact.transform.position);
		Assert.False(laserLine.gameObject.activeInHierarchy);
		missile.SetActive(false);
		boost.StopCharge(true);
		boost.StopBoost(false);
		Assert.False(projectile.activeInHierarchy || missile.IsFired);
		Assert.False(boosts["BoostChargeFX"].activeSelf || boosts["BoostOtherFX"].activeSelf);

		// A miss fired while a hit is still flying does not cancel that hit's impact.
		bullets.SetLine(new Vector3(0, 0, 60), true);
		bullets.SetActive(true);
		bullets.SetLine(new Vector3(0, 0, 300), false);
		bullets.SetActive(true);
		Host.Frames(6);
		// The impact is expected at 60, not 300, so the miss leaves the pending hit's explosion in
		// place.
		Assert.Equal(new Vector3(0, 0, 60), impact.transform.position);
	}

	// A mine's explosion waits its delay, then grows to its size with its collider on and particles playing, and
	// switches the collider off when grown; a loaded hangar visual sits on its holder, hidden, with the parent its type says.
	[Fact]
	public void ProgressiveExplosionGrowsAndLoadedVisualsWaitOnTheirHolder()
	{
		var mine = new GameObject("Mine");
		mine.SetActive(false);
		ProgressiveExplosion explosion = mine.AddComponent<ProgressiveExplosion>();
		explosion.MaxSize = new Vector3(10, 20, 10);
		explosion.DeploymentTime = 1;
		// With a 0.1 s delay, collider and particles are expected to be still off three frames
		// after the trigger.
		explosion.ActivationDelayTime = 0.1f;
		Collider blast = Add<SphereCollider>(mine, "Collider");
		blast.gameObject.AddComponent<ProgressiveExplosionCollider>();
		ParticleSystem particles = Add<ParticleSystem>(mine, "ExplosionParticles");
		mine.SetActive(true);
		Host.Frame();
		// The particles are stopped so any playing seen later comes from the triggered explosion.
		particles.Stop();
		explosion.TriggerExplosion();
		Host.Frames(3);
		Assert.False(blast.enabled || particles.isPlaying);
		Host.Frames(27);
		Assert.True(blast.enabled && particles.isPlaying);
		Assert.Equal(10f, mine.transform.localScale.x);
		Assert.InRange(mine.transform.localScale.y, 10f, 11f);
		Host.Frames(30);
		// Once fully grown at MaxSize, the collider is expected to switch off while the scale
		// stays at (10,20,10).
		Assert.False(blast.enabled);
		Assert.Equal(new Vector3(10, 20, 10), mine.transform.localScale);

		var holder = new GameObject("Holder").transform;
		var hull = new GameObject("Hull");
		GameObject hullCollider = Node(hull, "BCollider");
		LoadedVisual hullVisual = hull.AddComponent<LoadedVisual>();
		// Type 0 is expected to reparent the visual onto the holder, hide it and its collider
		// child, and set that child's layer.
		hullVisual.Init(0, 10002, holder);
		LoadedVisual engineVisual = new GameObject("Engine").AddComponent<LoadedVisual>();
		engineVisual.Init(2, 10005, holder);
		Host.Frames(5);
		Assert.Equal(10, hullCollider.layer);
		Assert.False(hull.activeSelf || hullCollider.activeSelf);
		Assert.Same(holder, hull.transform.parent);
		Assert.Same(holder, hullVisual.Parent);
		// Type 2 is expected to keep itself as the parent rather than use the holder.
		Assert.Same(engineVisual.transform, engineVisual.Parent);
		Assert.Same(hull.transform, hullVisual.Load());
		// Load is expected to stamp the current time as the last load time.
		Assert.Equal(Time.time, hullVisual.LastLoadedTime);
	}
}
