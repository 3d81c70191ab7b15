using System.Collections.Generic;
using UnityEngine;
using Xunit;

using DamageTypes = DamageTypeManager.DamageTypes;
using StatusEffects = DamageTypeManager.StatusEffects;

// Damage and status effects, weapon effects, traits, carrier: on the master client of a match.
public class DamageCarrierTests : GameTest
{
	/// <summary>
	/// The pilot is the local, master player of team 1.
	/// </summary>
	PlayerSystem m_pilot;
	GameStatusManager m_status;
	PhotonPlayer m_bob, m_ann, m_cid;
	/// <summary>
	/// Counter that gives each prefab made in a test its own path.
	/// </summary>
	int m_prefabs;

	// A hit goes through the ship's resistances; the health the master sends reaches zero, the ship is destroyed,
	// the last dealer gets the kill and the two before the assists, the owner the death, and the pilot the alert.
	[Fact]
	public void EnemyShipDiesAndItsDealersAreCredited()
	{
		Match();
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
		// Resistance 20 on Perforation: the gun's 100 costs 80, so 1000 → 920.
		bob.OwnerShip.ShipStats.YinStats[(int)Stats.StatName.PerforationResistance] = 20;
		DamageType gun = new GameObject("Gun").AddComponent<DamageType>();
		gun.DTypes = new[] { DamageTypes.Perforation };
		gun.Times = new[] { 3f };
		Host.Frame();

		gun.Affect(bob, 100, m_ann.ID, 13);
		Assert.Equal(920, bob.TargetHealth);
		// The dealers in order are Ann, Cid, the pilot, then Ann again. The last dealer takes the
		// kill and the two before her the assists.
		bob.ReceiveDamage(100, m_cid.ID, 14);
		bob.ReceiveDamage(100, m_pilot.TheOwner.ID, 11);
		gun.Affect(bob, 1000, m_ann.ID, 13);
		// Frames for the master's health send, which destroys the ship.
		Host.Frames(25);

		Assert.True(bob.IsTargetDestroyed);
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_ann.ID, GameStatsManager.GameStats.Kills));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_pilot.TheOwner.ID, GameStatsManager.GameStats.Assists));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_cid.ID, GameStatsManager.GameStats.Assists));
		Assert.Equal(1, Global.GameStatsMngr.GetStat(m_bob.ID, GameStatsManager.GameStats.Deaths));
		Assert.Contains("Player Bob has been destroyed", Alerts());

		// A ship whose prefab takes no damage types still takes the gun's hits, frame after frame
		ShipTargetableObject plain = NewShip(m_cid, 2, 1000);
		// The types are off, so the 100 hit is taken whole: 1000 → 900.
		plain.DamageTypesEnabled = false;
		Host.Frame();
		gun.Affect(plain, 100, m_ann.ID, 13);
		Host.Frames(2);
		Assert.Equal(900, plain.TargetHealth);
	}

	// Base types of two dealers make their combo (its damage, then its status effect); one dealer's types do not.
	// The EXPOSED status makes the ship take 25% more damage until it runs out over the frames.
	[Fact]
	public void TwoDealersTypesMakeAComboWhoseStatusRunsOut()
	{
		Match();
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
		Host.Frame();

		bob.ReceiveDamageAndTypes(150, new[] { DamageTypes.Perforation }, new[] { 3f }, m_ann.ID, 13);
		// Both types come from Ann, so they are only queued in order and make no combo.
		bob.ReceiveDamageAndTypes(150, new[] { DamageTypes.Detonation }, new[] { 3f }, m_ann.ID, 13);
		Assert.Equal(new[] { (int)DamageTypes.Perforation, (int)DamageTypes.Detonation }, bob.DTypeOrder);
		// Cid's Perforation with Ann's Detonation makes Breach, which replaces both in the queue.
		bob.ReceiveDamageAndTypes(150, new[] { DamageTypes.Perforation }, new[] { 3f }, m_cid.ID, 14);
		Assert.Equal(new[] { (int)DamageTypes.Breach }, bob.DTypeOrder);
		// Three hits of 150, then Breach's own 50: 1000 − 450 − 50 = 500.
		Assert.Equal(1000 - 3 * 150 - 50, bob.TargetHealth);
		Assert.Equal(25, bob.Statuses[(int)StatusEffects.EXPOSED].TotalIntensity);

		bob.ReceiveDamage(100, m_cid.ID, 14);
		// While exposed, 100 costs 125.
		Assert.Equal(500 - 125, bob.TargetHealth);
		// Enough frames for the combo and EXPOSED to run out. After that, 100 costs 100.
		Host.Frames(251);
		Assert.Empty(bob.DTypeOrder);
		Assert.Equal(0, bob.Statuses[(int)StatusEffects.EXPOSED].TotalTime);
		bob.ReceiveDamage(100, m_cid.ID, 14);
		Assert.Equal(375 - 100, bob.TargetHealth);
	}

	// Each part of the enemy carrier destroyed takes its integrity points and changes the carrier: without its hull
	// the other parts take 33% more damage, without its warehouse docked ships refill to 60% of their ammo, without its
	// shield generator the core access shields fall and the parts lose 10%, without its support power source its ships
	// recharge their shields slower; the core takes the last two points and the match ends, and the cannon battery
	// firing in its last seconds takes no more.
	[Fact]
	public void DestroyedPartsChangeTheCarrierUntilItsIntegrityEndsTheMatch()
	{
		Match(true);
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
		// The pilot is on team 1, so Carrier2 is the enemy's.
		Carrier enemy = ConnectedShipList.Carrier2;
		Assert.Equal(6, enemy.NbPartsAlive);

		DestroyPart(enemy, "Hull");
		Assert.Equal(5, enemy.NbPartsAlive);
		Assert.Contains("Allies have destroyed the Hull", Alerts());
		CarrierPart warehouse = PartOf(enemy, "Ammo Warehouse");
		warehouse.TargetObj.ReceiveDamage(100, m_pilot.TheOwner.ID, 10);
		// Without the hull, 100 costs about 133.
		Assert.Equal(1000 - 133, warehouse.TargetObj.TargetHealth, 2);
		DestroyPart(enemy, "Ammo Warehouse");
		Assert.Equal(0.6f, enemy.MaxAmmoRefilRatio);
		DestroyPart(enemy, "Shield Generator");
		Assert.False(enemy.CoreAccessShieldsHolder.activeSelf);
		CarrierPart core = PartOf(enemy, "Core");
		Assert.Equal(1000 - 133, core.TargetObj.TargetHealth, 2);
		DestroyPart(enemy, "Support Power Source");
		// Recharge falls to three quarters.
		Assert.Equal(0.75f, bob.OwnerShip.ShipStats.ShieldRechargeRateModifier);
		Assert.Equal(2, enemy.NbPartsAlive);

		// The core falls just before the pilot's cannon battery fires at three minutes, which hits the fallen carrier in
		// the match's last seconds (the pilot logged in on the local database keeps the match's result)
		DatabaseManager.IsOnline = false;
		// A fresh stats track, one slot per column, for the match's end.
		StatsManager.StatsTrack = new float[(int)StatsManager.StatTrackColumns.COUNT];
		// The loop stops just before the cannon battery's first shot.
		while (Time.time < 178)
			Host.Frame();
		core.TargetObj.ReceiveDamage(1000, m_pilot.TheOwner.ID, 10);
		// Bounded, so a match that never ends fails the assert below instead of looping forever.
		for (int i = 0; i < 30 && m_status.GameState != GameStatusManager.GameStates.ENDED; i++)
			Host.Frame();
		Assert.False(core.gameObject.activeSelf);
		Assert.Equal(0, enemy.NbPartsAlive);
		Assert.Equal(GameStatusManager.GameStates.ENDED, m_status.GameState);
		while (Time.time < 181)
			Host.Frame();
		Host.Frames(20);
		// The battery has fired, yet the points stay at zero.
		Assert.InRange(ConnectedShipList.Carrier1.CannonBatteryFiringTimer, 179, 180);
		Assert.Equal(0, enemy.NbPartsAlive);
	}

	// Without its com tower the pilot's own carrier no longer alerts of its damaged parts; without its radar the
	// pilot's ships see 100 far; its cannon battery fires at the enemy carrier every three minutes, one point a shot.
	[Fact]
	public void OwnCarrierLosesItsAlertsAndRadarAndItsCannonHitsTheEnemyCarrier()
	{
		Match(true);
		Carrier own = ConnectedShipList.Carrier1, enemy = ConnectedShipList.Carrier2;
		DestroyPart(own, "Com Tower");
		Assert.Contains("Enemies have destroyed your Com Tower", Alerts());
		Assert.False(PartOf(own, "Com Tower").transform.Find("CommTowerHarp").gameObject.activeSelf);
		// Without the com tower, the other parts send no damage alerts.
		Assert.False(PartOf(own, "Main Deck").TargetObj.DisplayAlert);
		DestroyPart(own, "Radar");
		Assert.All(m_pilot.PlayerShips, ship => Assert.Equal(100, ship.MaxRadarRange));

		// The game started at 1.26 s
		while (Time.time < 181)
			Host.Frame();
		// The battery has not fired yet at 181 s.
		Assert.Equal(6, enemy.NbPartsAlive);
		Host.Frames(20);
		// The first shot takes one point.
		Assert.Equal(5, enemy.NbPartsAlive);
		Assert.InRange(own.CannonBatteryFiringTimer, 179, 180);
	}

	// Ann's ability, fired on her client, commands her carrier's core purge: the master applies it, the
	// core charges five seconds, then its shock wave grows and blasts the enemy ships it reaches, once each.
	[Fact]
	public void AbilityCommandsTheCorePurgeThatBlastsEnemyShips()
	{
		Match(true);
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		ShipMount ability = Ability<CarrierCommand>(ann);
		ability.GetComponentInChildren<CarrierCommand>().CurrentCommandType = CarrierCommand.CommandType.CORE_PURGE;
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
		Host.Frame();

		Fire(ability);
		// The command reaches the master through the RPC. Two frames let the alert go out.
		Host.Frames(2);
		Assert.Contains("Warning! Imminent Core Purge!", Alerts());
		ProgressiveExplosion shell = PartOf(ConnectedShipList.Carrier1, "Core").GetComponentInChildren<ProgressiveExplosion>();
		Collider shellCollider = shell.transform.Find("Collider").collider;
		Host.Frames(250);
		// Still charging after 250 frames.
		Assert.False(shell.Explode);
		Host.Frames(30);
		// The shell has started growing and its trigger is on.
		Assert.True(shell.Explode && shellCollider.enabled);

		// The physics engine's part: the growing shell's trigger meets Bob's ship collider, twice
		Collider bobCollider = bob.transform.Find("Colliders/BCollider").collider;
		shellCollider.SendMessage("OnTriggerEnter", bobCollider);
		// The second entry of the same collider does no damage: 1000 − 300 = 700, from the
		// manager's Damage.
		shellCollider.SendMessage("OnTriggerEnter", bobCollider);
		Assert.Equal(700, bob.TargetHealth);
		Host.Frames(50);
		// The shell reaches MaxSize and its trigger turns off.
		Assert.Equal(new Vector3(200, 200, 200), shell.transform.localScale);
		Assert.False(shellCollider.enabled);
	}

	// An absorbing ability soaks its share of each weapon hit on its ship (not collisions) up to its maximum.
	[Fact]
	public void AbsorbAbilitySoaksHitsUntilFull()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		ShipMount ability = Ability<AbsorbDamage>(ann, 0, absorb =>
		{
			absorb.AbsorbDamageRatio = 0.5f;
			absorb.MaxAbsorbedDamage = 200;
		});
		Host.Frame();
		Fire(ability);
		Host.Frame();

		// Half of 100 is absorbed, so 50 is taken: 950.
		ann.ReceiveDamage(100, m_bob.ID, 20);
		Assert.Equal(950, ann.TargetHealth);
		// Collisions bypass the ability: 850.
		ann.ReceiveCollisionDamage(100);
		Assert.Equal(850, ann.TargetHealth);
		// Only 150 of the 200 maximum is left to soak, so 400 costs 250: 600.
		ann.ReceiveDamage(400, m_bob.ID, 20);
		Assert.Equal(850 - 250, ann.TargetHealth);
		// The ability is full, so the hit is taken whole.
		ann.ReceiveDamage(100, m_bob.ID, 20);
		Assert.Equal(500, ann.TargetHealth);
	}

	// A burst ability blasts its area: the enemy ships in its radius take its damage, not its allies nor the far ships.
	[Fact]
	public void BurstAbilityBlastsOnlyTheEnemiesInItsRadius()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		ShipMount ability = Ability<Burst>(ann, 150, burst =>
		{
			Blast blast = Add<Blast>(burst.transform, "Blast");
			blast.Radius = 50;
			blast.Enemies = blast.Ships = true;
			Add<PunctualDamage>(burst.transform, "Blast/Damage");
		});
		ShipTargetableObject cid = NewShip(m_cid, 1, 1000, new Vector3(0, 0, 20));
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000, new Vector3(20, 0, 0));
		ShipTargetableObject bobFar = NewShip(m_bob, 2, 1000, new Vector3(200, 0, 0));
		Host.Frame();
		Fire(ability);
		Host.Frame();

		// Bob is 20 away, inside the radius of 50, and takes the 150.
		Assert.Equal(850, bob.TargetHealth);
		Assert.Equal(1000, bobFar.TargetHealth);
		Assert.Equal(1000, cid.TargetHealth);
		Assert.Equal(1000, ann.TargetHealth);
	}

	// The traits of a fitted part come with it; while their condition holds (Critical: shield under 33%) the ship
	// has their properties: a stat bonus (shield recharge +5), amplified damage (+50%), its shield restored (50 a
	// second); once healed over the threshold it loses them. A trait on two conditions acts once a frame.
	[Fact]
	public void PartTraitsGiveTheirPropertiesWhileTheirConditionHolds()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		FitTraitPart(ann, 10, new[] { Trait.Condition.Type.CRITICAL },
			new Trait.Property { PropertyType = Trait.Property.Type.AUGMENTATION, Value1 = (int)Stats.StatName.ShieldRechargeRate, Value2 = 5 },
			new Trait.Property { PropertyType = Trait.Property.Type.AMPLIFY, Value2 = 0.5f },
			new Trait.Property { PropertyType = Trait.Property.Type.RESTORE, Value3 = 50 });
		StatsModifier stats = ann.OwnerShip.ShipStats;
		DamageType gun = new GameObject("Gun").AddComponent<DamageType>();
		gun.DTypes = new[] { DamageTypes.Ignition };
		Host.Frames(2);
		// The 10 comes from the part's stats merged into the ship's.
		Assert.Equal(10, stats.ShieldRechargeRate);
		Assert.Equal(1, stats.GetAmplifyDamageModifier(gun));

		// 200 of 1000 is under a third, so Critical holds.
		ann.ReceiveDamage(800, m_bob.ID, 20);
		Host.Frames(2);
		Assert.Equal(15, stats.ShieldRechargeRate);
		Assert.Equal(1.5f, stats.GetAmplifyDamageModifier(gun));
		float shield = ann.TargetHealth;
		Host.Frames(50);
		// 50 frames at 50 a second adds 50.
		Assert.Equal(shield + 50, ann.TargetHealth, 1);

		// A healing effect brings the shield over a third
		ann.ReceiveDamage(-300, m_cid.ID, 12);
		Host.Frames(2);
		Assert.Equal(10, stats.ShieldRechargeRate);
		Assert.Equal(1, stats.GetAmplifyDamageModifier(gun));
		shield = ann.TargetHealth;
		Host.Frames(50);
		Assert.Equal(shield, ann.TargetHealth);

		// A trait on two conditions (Passive and Charged: shield over 70%) restores its instant 10 once a frame
		FitTraitPart(ann, 0, new[] { Trait.Condition.Type.PASSIVE, Trait.Condition.Type.CHARGED },
			new Trait.Property { PropertyType = Trait.Property.Type.RESTORE, Value2 = 10 });
		// Brings the shield to 800, over 70%, so Charged holds too.
		ann.ReceiveDamage(-300, m_cid.ID, 12);
		Host.Frames(2);
		shield = ann.TargetHealth;
		Host.Frame();
		Assert.Equal(shield + 10, ann.TargetHealth);
	}

	// A weapon's simple effects, applied by its firing system to Bob's half-shielded ship as a hit (fire rate 0)
	// or a beam's frame (fire rate 0.5), change what their code says: his shield, his boost; an ammo supply refills.
	// A two-type shot (Ignition and Decay, no amplifier) keeps its full damage, less the types' average resistance (20, 0).
	[Fact]
	public void SimpleEffectsChangeTheirTarget()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		System.Func<ShipTargetableObject, float> shield = ship => ship.TargetHealth;
		var rows = new (System.Func<ShipMount> fit, float fireRate, System.Func<ShipTargetableObject, float> value, float expected)[]
		{
			(() => Ability<PunctualDamage>(ann, 150, e => TwoTypes(e.gameObject)), 0, shield, 365),
			(() => Ability<PunctualDamage>(ann, 150, e => { e.MaxDamage = 100; e.MaxDamageTime = 1; }), 0, shield, 400),
			(() => Ability<PunctualHealing>(ann, 0, e => e.Heal = 200), 0, shield, 700),
			(() => Ability<ContinuousDamage>(ann, 100), 0.5f, shield, 450),
			(() => Ability<ContinuousHealing>(ann, 0, e => e.Heal = 100), 0.5f, shield, 550),
			(() => Ability<DisableBoost>(ann), 0, ship => ship.OwnerShip.BoostEnabled ? 1 : 0, 0),
		};
		// A new Bob for each row, so the rows share no state.
		foreach (var row in rows)
		{
			ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
			FitPart<Shield>(bob.OwnerShip, Part.PartTypeIDs.SHIELD_GENERATOR);
			bob.OwnerShip.ShipStats.YinStats[(int)Stats.StatName.IgnitionResistance] = 20;
			ShipMount weapon = row.fit();
			Host.Frame();
			// Bob's half shield: 1000 − 500.
			bob.ReceiveDamage(500, m_cid.ID, 14);
			weapon.MountedFS.UpdateHit(bob, Vector3.zero, row.fireRate);
			// Row 1: (20 + 0) / 2 = 10% of 150 is 15, so 500 − 135 = 365. Continuous rows are
			// scaled by the fire rate: 100 × 0.5 = 50, which gives 450 and 550.
			Assert.Equal(row.expected, row.value(bob));
		}

		// One boost disabler hitting two ships holds both until the effect stops, then frees both
		ShipMount disabler = Ability<DisableBoost>(ann);
		Ship bob1 = NewShip(m_bob, 2, 1000).OwnerShip, bob2 = NewShip(m_bob, 2, 1000).OwnerShip;
		Host.Frame();
		disabler.MountedFS.UpdateHit(bob1.TargetObj, Vector3.zero, 0);
		disabler.MountedFS.UpdateHit(bob2.TargetObj, Vector3.zero, 0);
		Assert.Equal(new[] { false, false }, new[] { bob1.BoostEnabled, bob2.BoostEnabled });
		// Stopping the one effect frees every ship it holds.
		disabler.MountedFS.EffectList[0].StopEffect();
		Assert.Equal(new[] { true, true }, new[] { bob1.BoostEnabled, bob2.BoostEnabled });

		// Supplies on the pilot's ship (its owner is here): ammo refills its main weapon (40 shots) by half, energy its thrusters
		Ship pilot = m_pilot.PlayerShips[0];
		// The effect is at Mark1/Yin/WeaponEffect, so three parents up is the prefab root holding
		// the Stats.
		ShipMount gun = Ability<PunctualDamage>(pilot.TargetObj, 0, e => e.transform.parent.parent.parent.GetComponent<Stats>().YinStats[(int)Stats.StatName.Ammo] = 40);
		FitPart(pilot, Part.PartTypeIDs.MAIN_WEAPON, gun);
		gun.AmmoCount = 10;
		Ability<PunctualAddAmmo>(ann, 0, e => e.RecoveryPercentage = 0.5f).MountedFS.UpdateHit(pilot.TargetObj, Vector3.zero, 0);
		// Half of 40 is added to 10: 30.
		Assert.Equal(30, gun.AmmoCount);
		pilot.ShipStats.YinStats[(int)Stats.StatName.Energy] = 100;
		Thrusters thrusters = FitPart<Thrusters>(pilot, Part.PartTypeIDs.THRUSTERS);
		Ability<PunctualAddEnergy>(ann, 0, e => e.AmmountRecovered = 30).MountedFS.UpdateHit(pilot.TargetObj, Vector3.zero, 0);
		Assert.Equal(30, thrusters.EnergyAmount);
	}

	// An area burst's blasts (three, 0.1 s apart) at the hit point, and a self burst's continuous blast hitting
	// the enemies around its ship each 0.5 s until the effect stops
	[Fact]
	public void AreaAndContinuousBlastsHitTheirRadiusOverTime()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		ShipMount area = Ability<PunctualHealing>(ann, 100, heal =>
		{
			AreaBlast burst = Add<AreaBlast>(heal.transform.parent, "AreaBurst");
			burst.NbBlast = 3;
			Blast blast = Add<Blast>(burst.transform, "Blast");
			blast.Radius = 50;
			blast.Enemies = blast.Ships = true;
			Add<PunctualDamage>(blast.transform, "Damage");
		});
		ShipMount continuous = Ability<Burst>(ann, 100, burst =>
		{
			BlastContinuous blast = Add<BlastContinuous>(burst.transform, "Blast");
			blast.Radius = 50;
			blast.FireRate = 0.5f;
			blast.Enemies = blast.Ships = true;
			Add<ContinuousDamage>(blast.transform, "Damage");
		});
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000, new Vector3(20, 0, 0));
		Host.Frame();

		// Hit at x = 10 and Bob at x = 20: 10 apart, inside the radius. The first blast is
		// immediate.
		area.MountedFS.UpdateHit(null, new Vector3(10, 0, 0), 0);
		Assert.Equal(900, bob.TargetHealth);
		Host.Frames(15);
		// The other two blasts follow: three × 100.
		Assert.Equal(700, bob.TargetHealth);
		continuous.MountedFS.UpdateHit(ann, Vector3.zero, 0);
		Host.Frames(60);
		// Three continuous blasts in 60 frames, each 100 × 0.5.
		Assert.Equal(700 - 3 * 50, bob.TargetHealth);
		continuous.MountedFS.EffectList[0].StopEffect();
		Host.Frames(50);
		// No blast after the effect stops.
		Assert.Equal(550, bob.TargetHealth);
	}

	// The Black Hole, Genesis and Nova abilities put their combo damage type on the ship they hit
	[Fact]
	public void ComboAbilitiesPutTheirDamageTypeOnTheShip()
	{
		Match();
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		var rows = new (ShipMount ability, DamageTypes combo)[]
		{
			(Ability<BlackHoleEffect>(ann), DamageTypes.BlackHole),
			(Ability<GenesisEffect>(ann), DamageTypes.Genesis),
			(Ability<NovaEffect>(ann), DamageTypes.Nova),
		};
		Host.Frame();
		foreach (var row in rows)
		{
			ShipTargetableObject bob = NewShip(m_bob, 2, 1000);
			Host.Frame();
			row.ability.MountedFS.UpdateHit(bob, Vector3.zero, 0);
			Assert.Equal(new[] { (int)row.combo }, bob.DTypeOrder);
			// The abilities carry no damage, only their type.
			Assert.Equal(1000, bob.TargetHealth);
		}
	}

	// The effects on a special target: a weapon mod fills Bob's trigger until its status effect comes; a tractor
	// pulls the pilot's ship towards the weapon; a phase jump sets its multi-phase weapon back to its phase every other
	// hit; Ann's yin-yang switch turns her ship to Yan mode and lights its Yan energy link; Ann's sabotages, fired on her client, shut the enemy carrier's force fields, slow its parts' regeneration
	// and send its fake alert.
	[Fact]
	public void SpecialEffectsChangeTheirShipWeaponOrCarrier()
	{
		Match(true);
		ShipTargetableObject ann = NewShip(m_ann, 1, 1000);
		ShipTargetableObject bob = NewShip(m_bob, 2, 1000, new Vector3(100, 0, 0));
		ShipTargetableObject own = NewShip(PhotonNetwork.player, 1, 1000, new Vector3(0, 0, 100));
		OwnerInitialized(own.OwnerShip);
		ShipMount mod = Ability<WeaponMod>(ann, 0, e => { e.CurrentNegEffectType = StatusEffects.EXPOSED; e.TriggerIncrease = 20; });
		ShipMount tractor = Ability<AddForce>(ann, 0, e => e.ForceType = AddForce.ForceTypes.Tractor);
		ShipMount phases = Ability<GoToPhase>(ann, 0, e => { e.RepeatAmount = 1; e.TargetPhaseID = 1; }, true);
		GunShipHull energyLinks = FitPart<GunShipHull>(ann.OwnerShip, Part.PartTypeIDs.HULL);
		energyLinks.EnergyLinkA = Add<MeshRenderer>(energyLinks.transform, "gBody1A").transform;
		energyLinks.EnergyLinkB = Add<MeshRenderer>(energyLinks.transform, "gBody1B").transform;
		ShipMount yinYang = Ability<YinYangSwitch>(ann, 0, e =>
		{
			e.YinColorG = new Gradient();
			e.YanColorG = new Gradient();
			e.YanColorG.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.black, 1) }, e.YanColorG.alphaKeys);
		});
		Carrier enemy = ConnectedShipList.Carrier2;
		var sabotages = new (Sabotage.SabotageType type, System.Func<bool> done)[]
		{
			(Sabotage.SabotageType.SHUTDOWN_FORCE_FIELDS, () => !enemy.CoreAccessShieldsHolder.activeSelf),
			(Sabotage.SabotageType.DECREASE_PART_REGEN, () => enemy.CarrierPartRegenRatio == 0.5f),
			(Sabotage.SabotageType.FAKE_ALERT, () => Alerts().Exists(text => text.StartsWith("Their ") && text.EndsWith(" sent a Fake Alert"))),
		};
		ShipMount[] saboteurs = System.Array.ConvertAll(sabotages, row => Ability<Sabotage>(ann, 0, e => e.CurrentSabotageType = row.type));
		Host.Frame();

		mod.MountedFS.UpdateHit(bob, Vector3.zero, 0);
		// The trigger fills by 20 per hit. The first hit gives no status, the second gives EXPOSED
		// at 10.
		Assert.Equal(0, bob.Statuses[(int)StatusEffects.EXPOSED].TotalIntensity);
		mod.MountedFS.UpdateHit(bob, Vector3.zero, 0);
		Assert.Equal(10, bob.Statuses[(int)StatusEffects.EXPOSED].TotalIntensity);

		tractor.MountedFS.UpdateHit(own, Vector3.zero, 0.5f);
		tractor.MountedFS.UpdateHit(own, Vector3.zero, 0.5f);
		Host.Frame();
		// Ann is at the origin and the ship at z = 100, so the pull is along −z only.
		Assert.True(own.rigidbody.velocity.z < 0 && own.rigidbody.velocity.x == 0);

		MultiPhaseWeapon weapon = (MultiPhaseWeapon)phases.MountedFS;
		int[] indexes = new int[3];
		for (int i = 0; i < 3; i++)
		{
			weapon.CurrentPhaseIndex = 2;
			weapon.UpdateHit(ann, Vector3.zero, 0);
			indexes[i] = weapon.CurrentPhaseIndex;
		}
		// Sent back to phase 1 on every other hit, so the index after each hit is 0, 2, 0.
		Assert.Equal(new[] { 0, 2, 0 }, indexes);

		// Her Yan mode's parts weigh twice its structure: its handling falls to nothing, not below
		float[] yan = ann.OwnerShip.ShipStats.YanStats;
		yan[(int)Stats.StatName.Weight] = 200;
		yan[(int)Stats.StatName.StructuralCapacity] = 100;
		yan[(int)Stats.StatName.Handling] = 70;
		yinYang.MountedFS.UpdateHit(ann, Vector3.zero, 0);
		Host.Frames(60);
		Assert.Equal(Stats.PartMode.Yan, ann.OwnerShip.ShipStats.CurrentMode);
		// Red is the first key of the Yan gradient.
		Assert.Equal(Color.red, energyLinks.EnergyLinkB.renderer.material.color);
		// The handling is clamped at 0 even though the weight exceeds the structure.
		Assert.Equal(0, ann.OwnerShip.ShipStats.Handling);

		for (int i = 0; i < sabotages.Length; i++)
		{
			// The sabotage has not already taken effect before it is fired.
			Assert.False(sabotages[i].done());
			Fire(saboteurs[i]);
			Host.Frames(2);
			Assert.True(sabotages[i].done(), sabotages[i].type.ToString());
		}
	}

	// The master spawns a perimeter turret at each placeholder of the carriers, active; without the main deck its
	// turrets fire half as fast; a sabotage deactivates them; a turret destroyed damages its carrier's hull. Its core
	// access doors open for the pilot's ship, stay open two seconds after it leaves and, closing on it, push it and
	// hurt it. The dock's carrier overview shows the pilot's carrier (its integrity points, each part's shield bar,
	// the cannon timer) or the enemy's (each part operational or destroyed).
	[Fact]
	public void CarrierTurretsAndOverviewFollowItsParts()
	{
		Match(true, 2);
		Carrier own = ConnectedShipList.Carrier1, enemy = ConnectedShipList.Carrier2;
		PerimeterTurret[] turrets = own.CarrierTurretsHolder.GetComponentsInChildren<PerimeterTurret>();
		// One turret per placeholder, and the placeholders are removed after spawning.
		Assert.Equal(2, turrets.Length);
		Assert.All(turrets, turret => Assert.True(turret.Turret.IsActivated));
		Assert.Null(own.transform.Find("TurretPositions"));
		DestroyPart(own, "Main Deck");
		Assert.All(turrets, turret => Assert.Equal(2, turret.TurretStats.FireRateModifier));
		own.DisableTurrets(true);
		Assert.All(turrets, turret => Assert.False(turret.Turret.IsActivated));
		turrets[0].TargetObj.ReceiveDamage(500, m_bob.ID, 20);
		Host.Frames(26);
		// The turret's 500 destroys it, and it costs the hull its DamageToCarrier: 1000 → 900.
		Assert.Equal(900, PartOf(own, "Hull").TargetObj.TargetHealth);

		// The physics engine's part: the pilot's ship enters the open door detector, leaves it, then meets the closing doors
		Ship pilot = m_pilot.PlayerShips[0];
		OwnerInitialized(pilot);
		Collider hull = pilot.transform.Find("Colliders/BCollider").collider;
		Transform doors = own.CoreAccessDoorsHolder.transform.Find("Left");
		Collider closing = doors.Find("CloseDoorDetector").collider;
		doors.Find("OpenDoorDetector").SendMessage("OnTriggerEnter", hull);
		Host.Frames(30);
		// Open: Male at −15, Female at 13.
		Assert.Equal(new Vector3(-15, 13, 0), new Vector3(doors.Find("Male").localPosition.x, doors.Find("Female").localPosition.x));
		doors.Find("OpenDoorDetector").SendMessage("OnTriggerExit", hull);
		Host.Frames(70);
		// The doors stay open after the ship leaves.
		Assert.False(closing.enabled);
		Host.Frames(10);
		Assert.True(closing.enabled);
		closing.SendMessage("OnTriggerEnter", hull);
		// The second entry adds nothing: one hit of 500.
		closing.SendMessage("OnTriggerEnter", hull);
		Assert.Equal(500, pilot.TargetObj.TargetHealth);
		Assert.Equal(new[] { (int)DamageTypes.Distortion }, pilot.TargetObj.DTypeOrder);
		Assert.True(pilot.rigidbody.velocity != Vector3.zero);
		Host.Frames(50);
		Assert.Equal(Vector3.zero, doors.Find("Male").localPosition);

		GameObject ui = new GameObject("CarrierOverview");
		ui.SetActive(false);
		Transform dot = Host.NewPrefab("_HUD/Dot").transform;
		foreach (string side in new[] { "Ally", "Enemy" })
		{
			DotBar points = Add<DotBar>(ui.transform, "IntegrityPoints/" + side + "Points/Points");
			points.MaxNumber = 6;
			points.DotPrefab = dot;
			Add<UITexture>(ui.transform, "Overview/" + side + "Carrier");
		}
		Add<UILabel>(ui.transform, "AltDisplay");
		Add<UILabel>(ui.transform, "CannonTimer");
		foreach (Carrier.CarrierPartID id in new[] { Carrier.CarrierPartID.HULL, Carrier.CarrierPartID.MAIN_DECK, Carrier.CarrierPartID.RADAR })
		{
			PartOverview part = Add<PartOverview>(ui.transform, "PartsOverview/" + id);
			part.PartID = id;
			part.BarColors = new[] { Color.green, Color.yellow, Color.red };
			Add<UISlider>(part.transform, "ShieldBar/Bar");
			Add<UISprite>(part.transform, "ShieldBar/Bar/Foreground");
			Add<UISprite>(part.transform, "ShieldBar/Bar/Background");
			Add<UIProgressBar>(part.transform, "ShieldBar");
			Add<UILabel>(part.transform, "PartState");
		}
		CarrierOverview overview = ui.AddComponent<CarrierOverview>();
		ui.SetActive(true);
		Host.Frame();
		// Each part's widgets are under PartsOverview/<part id>.
		T Shown<T>(Carrier.CarrierPartID _id, string _path = null) where T : Component
		{
			return ui.transform.Find("PartsOverview/" + _id + (_path == null ? "" : "/" + _path)).GetComponent<T>();
		}

		// The dock menu shows the pilot's carrier
		overview.SetDisplayedCarrier(own);
		Host.Frame();
		Assert.Equal("[Alt] See Enemy Carrier", ui.transform.Find("AltDisplay").GetComponent<UILabel>().text);
		// The hull's bar is 900 of 1000.
		Assert.Equal(0.9f, Shown<UIProgressBar>(Carrier.CarrierPartID.HULL, "ShieldBar").CurrentValue, 3);
		Assert.Equal(0, Shown<UIProgressBar>(Carrier.CarrierPartID.MAIN_DECK, "ShieldBar").CurrentValue);
		Assert.False(Shown<PartOverview>(Carrier.CarrierPartID.MAIN_DECK).Alive);
		Assert.Equal(1, Shown<UIProgressBar>(Carrier.CarrierPartID.RADAR, "ShieldBar").CurrentValue);
		// Close to three minutes until the next cannon shot.
		Assert.Matches("^2:5[0-9]$", ui.transform.Find("CannonTimer").GetComponent<UILabel>().text);
		// GetComponentsInChildren includes the Points transform itself, hence the − 1: one dot per
		// point.
		Assert.Equal(own.NbPartsAlive, ui.transform.Find("IntegrityPoints/AllyPoints/Points").GetComponentsInChildren<Transform>().Length - 1);

		// then the enemy's
		DestroyPart(enemy, "Radar");
		overview.SetDisplayedCarrier(enemy);
		Host.Frames(12);
		Assert.Equal("[Alt] See Ally Carrier", ui.transform.Find("AltDisplay").GetComponent<UILabel>().text);
		Assert.False(Shown<UIProgressBar>(Carrier.CarrierPartID.HULL, "ShieldBar").gameObject.activeSelf);
		Assert.Equal("Operational", Shown<UILabel>(Carrier.CarrierPartID.HULL, "PartState").text);
		Assert.Equal("Destroyed", Shown<UILabel>(Carrier.CarrierPartID.RADAR, "PartState").text);
		Assert.Equal(5, ui.transform.Find("IntegrityPoints/EnemyPoints/Points").GetComponentsInChildren<Transform>().Length - 1);
	}

	#region Match

	// The GamePlay scene on the master client: the local pilot (team 1, its ships in the dock) and three remote players
	// (Bob team 2), the scene's hub objects (RPCManager, stats, spawn, map, cameras, HUD alerts, loading screen) and
	// the started game
	void Match(bool _carriers = false, int _turrets = 0)
	{
		// The game is marked started only once the ships exist.
		Global.GameStarted = Global.TutorialMode = false;
		// In offline mode the local player is the master client.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.player.name = "Pilot";
		PhotonNetwork.CreateRoom("Pilot's game", true, true, 8);
		m_bob = PhotonNetwork.AddRemotePlayer("Bob");
		m_ann = PhotonNetwork.AddRemotePlayer("Ann");
		m_cid = PhotonNetwork.AddRemotePlayer("Cid");
		// These lists are static and would keep the ships and receivers of an earlier test.
		ConnectedShipList.ClearListsAndDictionary();
		ConnectedShipList.LoadLevelEventReceivers.Clear();
		Application.LoadLevel("GamePlay");
		Host.Frame();

		GameObject hub = new GameObject("Hub");
		hub.AddComponent<PhotonView>();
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
		new GameObject("StatsManager").AddComponent<StatsManager>();
		new GameObject("Loading").AddComponent<LoadingScreen>();
		new GameObject("FXWorld");
		GameObject mainCamera = new GameObject("MainCamera");
		// Built inactive, so the camera scripts wake up with IsTeleportCamera already set.
		mainCamera.SetActive(false);
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<CameraShaker>();
		mainCamera.AddComponent<ShipCamera>().IsTeleportCamera = false;
		mainCamera.SetActive(true);
		new GameObject("GameChat");
		// Alerts() reads every label under the object named "Alerts".
		Add<UILabel>(Add<Alert>(Add<AlertManager>((Transform)null, "Alerts").transform, "Alert").transform, "Label");
		GameObject map = new GameObject("Map");
		foreach (string path in new[] { "Carriers/CarrierFriendly", "Carriers/CarrierEnemy" })
			Node(map.transform, path);
		foreach (string cursor in new[] { "Player", "Friendly", "FriendlyDecoy", "Enemy" })
			Add<MapCursor>(map.transform, "Cursors/" + cursor).gameObject.AddComponent<UISprite>();
		map.AddComponent<Map>();

		GameObject camera = new GameObject("HUDCamera");
		camera.SetActive(false);
		HUDCamera hudCamera = camera.AddComponent<HUDCamera>();
		hudCamera.RadarHolder = Node(camera.transform, "Radar").transform;
		HUD3D hud = hudCamera.Hud = Add<HUD3D>(camera.transform, "HUD");
		Add<UISprite>(hud.transform, "MiddlePanel/PurgeZone/Icon");
		for (int i = 1; i <= 10; i++)
			Node(hud.transform, "RightPanel/StatusEffects/Icon" + i);
		for (int i = 1; i <= 4; i++)
			Node(hud.transform, "MiddlePanel/DamageTypes/Icon" + i);
		foreach (string path in new[] { "MiddlePanel/ShieldBar", "MiddlePanel/EnergyBar", "RightPanel/WingWeapon1", "RightPanel/WingWeapon2",
			"TopPanel/LeftSide", "TopPanel/RightSide", "LeftPanel", "LockingArea/DamageCursor" })
			Node(hud.transform, path);
		camera.SetActive(true);

		// What every TargetableObject instantiates: one status effect a child, the supply FX
		GameObject statuses = Host.NewPrefab("_Others/StatusEffects");
		// Assumes the enum runs from 0 without gaps: each value names its own child.
		for (int i = 0; i < System.Enum.GetValues(typeof(StatusEffects)).Length; i++)
		{
			GameObject status = Node(statuses.transform, ((StatusEffects)i).ToString());
			if ((StatusEffects)i == StatusEffects.SHIELD_BURST)
				status.AddComponent<ShieldBurst>();
			else
				status.AddComponent<StatusEffect>();
		}
		GameObject supplies = Host.NewPrefab("_FX/SupplyFX");
		foreach (string supply in new[] { "Shield", "Ammo", "Energy" })
			Add<GraphicFX>(supplies.transform, supply);

		// The ship: its stats, traits, negative effects and target object with the HUD's indicators; its flight script
		// stays off, the parts it flies with are not built here
		GameObject ship = Host.NewPrefab("_Ships/Ship");
		ship.AddComponent<Rigidbody>();
		ship.AddComponent<PhotonView>();
		ship.AddComponent<StatsModifier>();
		ship.AddComponent<TraitsManager>();
		ship.AddComponent<NegativeEffectManager>();
		ShipTargetableObject targetObj = ship.AddComponent<ShipTargetableObject>();
		targetObj.ScreenAllyIndicatorPrefab = targetObj.ScreenEnemyIndicatorPrefab = IndicatorPrefab<TargetIndicator>("_HUD/ScreenIndicator");
		targetObj.OffScreenAllyIndicatorPrefab = targetObj.OffScreenEnemyIndicatorPrefab = targetObj.BlipIndicatorPrefab = IndicatorPrefab<RadarIndicator>("_HUD/RadarIndicator");
		Ship shipScript = ship.AddComponent<Ship>();
		shipScript.TargetObj = targetObj;
		// The flight script stays off, since the parts it flies with are not built.
		shipScript.enabled = false;
		shipScript.MultiplayerDisable = Node(ship.transform, "MultiplayerDisable");
		// Tagged Ship, the tag the triggers look for.
		Add<SphereCollider>(ship.transform, "Colliders/BCollider").tag = "Ship";
		foreach (string nature in Part.PART_NATURE_NAME)
			Node(ship.transform, "Parts/" + nature);

		Host.Frame();

		// The HUD's bars and panels follow a fully fitted ship: only its alerts are read here
		hud.enabled = false;
		// The pilot's own ships start docked.
		for (int i = 0; i < m_pilot.PlayerShips.Length; i++)
			m_pilot.PlayerShips[i] = NewShip(PhotonNetwork.player, 1, 1000).OwnerShip;
		m_pilot.PlayerCurrentShip = m_pilot.PlayerShips[0];
		if (_carriers)
			SpawnCarriers(_turrets);
		Global.GameStarted = true;
		Host.Frame();
	}


	// The damage types a weapon effect's object holds, as its prefab would: Ignition and Decay, 3 s each
	static void TwoTypes(GameObject _weaponEffect)
	{
		DamageType types = _weaponEffect.AddComponent<DamageType>();
		types.DTypes = new[] { DamageTypes.Ignition, DamageTypes.Decay };
		types.Times = new[] { 3f, 3f };
	}

	// A player's ship as the master holds it, in the dock (the pilot's) or launched (what Ship.Init, its hull and
	// Shield.LateInit set)
	ShipTargetableObject NewShip(PhotonPlayer _owner, int _team, float _shield, Vector3 _position = default(Vector3))
	{
		// Loads the prefab registered in Match under "_Ships/Ship".
		Ship ship = ((Transform)Object.Instantiate(Resources.Load("_Ships/Ship", typeof(Transform)), _position, Quaternion.identity)).GetComponent<Ship>();
		// The ship's name carries its owner's ID.
		ship.name = "Ship " + _owner.ID + " FIRST_SHIP";
		// The collision layer follows the team: ShipShieldTeam1 or ShipShieldTeam2.
		ship.transform.Find("Colliders").gameObject.SetLayerRecursively(LayerMask.NameToLayer("ShipShieldTeam" + _team));
		ship.TheOwner = _owner;
		ship.Docked = ship.LeavingDock = _owner == PhotonNetwork.player;
		ship.ShipStats.YinStats[(int)Stats.StatName.Shield] = _shield;
		ShipTargetableObject targetObj = ship.TargetObj;
		targetObj.OwnerShip = ship;
		targetObj.Name = _owner.name;
		targetObj.ServerTeam = _team;
		targetObj.TargetID = ConnectedShipList.AddShip(targetObj);
		// The health starts full at the shield stat.
		targetObj.MaxTargetHealth = targetObj.TargetHealth = ship.ShipStats.Shield;
		return targetObj;
	}

	// A power core whose Yin mode holds a trait a property, all on the same conditions, fitted to the ship as
	// Ship.InitShipParts fits it (its stats merged into the ship's, its traits given to the ship's traits manager)
	void FitTraitPart(ShipTargetableObject _ship, float _shieldRecharge, Trait.Condition.Type[] _conditions, params Trait.Property[] _properties)
	{
		// A new path each time, so the prefabs made in one test do not collide.
		GameObject prefab = Host.NewPrefab(StatsManager.PATH_POWER_CORES + ++m_prefabs);
		prefab.AddComponent<PhotonView>();
		prefab.AddComponent<Stats>().YinStats[(int)Stats.StatName.ShieldRechargeRate] = _shieldRecharge;
		PowerCore part = prefab.AddComponent<PowerCore>();
		PartMarkInfo mark = Add<PartMarkInfo>(prefab.transform, "Mark1");
		mark.YinMode = Add<PartModeInfo>(prefab.transform, "Mark1/Yin");
		mark.YanMode = Add<PartModeInfo>(prefab.transform, "Mark1/Yan");
		// Only the Yin mode carries traits.
		mark.YanMode.Traits = new Trait[0];
		mark.YinMode.Traits = System.Array.ConvertAll(_properties, property =>
		{
			Trait trait = Add<Trait>(prefab.transform, "Mark1/Yin/" + property.PropertyType);
			trait.Conditions = new List<Trait.Condition.Type>(_conditions);
			trait.Properties = new[] { property };
			return trait;
		});

		part = ((GameObject)Object.Instantiate(prefab)).GetComponent<PowerCore>();
		part.InitPart(_ship.transform, _ship.OwnerShip.ShipStats, 1, (int)Part.PartTypeIDs.POWER_CORE, _ship.OwnerShip.TheOwner.ID);
	}

	// A species ability as its prefab holds it (mount, self locking, instant firing, the Yin mode's effect and
	// cooldown), fitted to the ship as Ship.InitShipParts fits it and activated out of the dock
	ShipMount Ability<T>(ShipTargetableObject _ship, float _damage = 0, System.Action<T> _setup = null, bool _multiPhase = false) where T : WeaponEffect
	{
		GameObject prefab = Host.NewPrefab(StatsManager.PATH_SPECIES_ABILITIES + ++m_prefabs);
		prefab.AddComponent<PhotonView>();
		Stats stats = prefab.AddComponent<Stats>();
		// One lock in both modes, enough for SelfWLS to lock its own ship.
		stats.YinStats[(int)Stats.StatName.MaxLockedTarget] = stats.YanStats[(int)Stats.StatName.MaxLockedTarget] = 1;
		stats.YinStats[(int)Stats.StatName.Damage] = _damage;
		ShipMount mount = prefab.AddComponent<ShipMount>();
		mount.DeviceType = ShipMount.DeviceKind.SPECIES_ABILITY;
		mount.ShootOnce = true;
		mount.WLS = prefab.AddComponent<SelfWLS>();
		mount.WLS.WeaponMount = mount;
		mount.MountedFS = _multiPhase ? (FiringSystem)prefab.AddComponent<MultiPhaseWeapon>() : prefab.AddComponent<InstantWeapon>();
		mount.MountedFS.WeaponMount = mount;
		PartMarkInfo mark = Add<PartMarkInfo>(prefab.transform, "Mark1");
		mark.YinMode = Add<PartModeInfo>(prefab.transform, "Mark1/Yin");
		mark.YanMode = Add<PartModeInfo>(prefab.transform, "Mark1/Yan");
		// No traits on either mode, so only the effect acts.
		mark.YinMode.Traits = mark.YanMode.Traits = new Trait[0];
		T effect = Add<T>(prefab.transform, "Mark1/Yin/WeaponEffect");
		if (_setup != null)
			_setup(effect);
		Add<CoolDownManager>(prefab.transform, "Mark1/Yin/ResourceManager").MAX_USE_TIME = 1;

		mount = ((GameObject)Object.Instantiate(prefab)).GetComponent<ShipMount>();
		// Fitted as a device, in slot 3.
		mount.InitPart(_ship.transform, _ship.OwnerShip.ShipStats, 1, (int)Part.PartTypeIDs.DEVICE, _ship.OwnerShip.TheOwner.ID, 3);
		// Sends LateInit to every component on the ship, including the new mount.
		_ship.BroadcastMessage("LateInit");
		mount.ActivateWeapon(true);
		return mount;
	}

	// What the owner's client sends the master when it fires a one-shot weapon at its ready targets
	static void Fire(ShipMount _mount)
	{
		_mount.photonView.RPC("SendShootingInput", PhotonTargets.All, false, 1, Vector3.zero, _mount.WLS.ReadyTargetsString);
	}

	// Both carriers as SpawnScript spawns them before the game starts, from the carrier prefab and its nine part
	// prefabs and its turrets, once they have instantiated their parts
	void SpawnCarriers(int _turrets)
	{
		GameObject prefab = Host.NewPrefab("_Carriers/Carrier");
		prefab.AddComponent<PhotonView>();
		Carrier carrier = prefab.AddComponent<Carrier>();
		// Five points for the cannon battery to aim at.
		carrier.m_cannonBatteryTargetPoints = new[] { Vector3.zero, Vector3.up, Vector3.down, Vector3.left, Vector3.right };
		foreach (string path in new[] { "TurretPositions", "HangarCameraHolder", "Parts" })
			Node(prefab.transform, path);
		Add<IndicatorDisplay>(prefab.transform, "DockIndicator");
		carrier.CarrierTurretsHolder = Node(prefab.transform, "Turrets");
		for (int i = 0; i < _turrets; i++)
			Add<TurretPlaceholder>(prefab.transform, "TurretPositions/Turret" + i).transform.localPosition = new Vector3(0, 50, i * 10);
		carrier.CarrierTurretsPrefab = TurretPrefab();
		carrier.HangarAccessShield = Node(prefab.transform, "HangarAccessShield");
		carrier.CoreAccessShieldsHolder = Node(prefab.transform, "CoreAccessShields");
		carrier.CoreAccessDoorsHolder = Node(prefab.transform, "CoreAccessDoors");
		foreach (string side in new[] { "Left", "Right" })
		{
			Transform doors = Add<CoreAccessDoorTrigger>(carrier.CoreAccessDoorsHolder.transform, side).transform;
			Node(doors, "Female");
			Node(doors, "Male");
			Add<SphereCollider>(doors, "OpenDoorDetector").isTrigger = true;
			Add<CoreAccessDoorCollision>(doors, "OpenDoorDetector");
			Add<SphereCollider>(doors, "CloseDoorDetector").isTrigger = true;
			Add<CoreAccessCloseDoorCollision>(doors, "CloseDoorDetector");
		}
		PartPrefab<Hull>(carrier, Carrier.CarrierPartID.HULL, "Hull");
		PartPrefab<Radar>(carrier, Carrier.CarrierPartID.RADAR, "Radar");
		PartPrefab<AmmoWarehouse>(carrier, Carrier.CarrierPartID.AMMO_WAREHOUSE, "Ammo Warehouse");
		PartPrefab<ShieldGenerator>(carrier, Carrier.CarrierPartID.SHIELD_GENERATOR, "Shield Generator");
		PartPrefab<MainDeck>(carrier, Carrier.CarrierPartID.MAIN_DECK, "Main Deck");
		PartPrefab<SupportPowerSource>(carrier, Carrier.CarrierPartID.SUPPORT_POWERSOURCE, "Support Power Source");
		// The harp is the child the com tower hides when it is destroyed.
		Node(PartPrefab<ComTower>(carrier, Carrier.CarrierPartID.COM_TOWER, "Com Tower").transform, "CommTowerHarp");

		CannonBattery cannon = PartPrefab<CannonBattery>(carrier, Carrier.CarrierPartID.CANNON_BATTERY, "Cannon Battery");
		Add<GraphicFX>(cannon.transform, "Visuals/Top/GraphicFX");
		Node(cannon.transform, "Visuals/Top/GraphicFX/ParticleSystems/ChargeEnergy/Shot/Collision");
		Add<Animator>(cannon.transform, "Visuals/Top");
		cannon.ShootAnimTrans = cannon.transform.Find("Visuals/Top");
		cannon.RotationTransforms = new[] { cannon.ShootAnimTrans };

		// The core and its purge: a shock wave shell growing after a delay, its trigger hitting the ships it reaches
		Core core = PartPrefab<Core>(carrier, Carrier.CarrierPartID.CORE, "Core");
		// The core holds two points, the other parts one each.
		core.NBPoints = 2;
		Add<ProgressiveExplosionManager>(core.transform, "CorePurge").Damage = 300;
		ProgressiveExplosion shell = Add<ProgressiveExplosion>(core.transform, "CorePurge/Shell");
		shell.MaxSize = new Vector3(200, 200, 200);
		shell.DeploymentTime = 1;
		// The shell waits 0.5 s, then grows over 1 s.
		shell.ActivationDelayTime = 0.5f;
		Add<SphereCollider>(shell.transform, "Collider").isTrigger = true;
		Add<ProgressiveExplosionCollider>(shell.transform, "Collider");

		for (int team = 1; team <= 2; team++)
		{
			// Team 1 is at −700 on x and team 2 at +700.
			GameObject spawned = PhotonNetwork.InstantiateSceneObject("_Carriers/Carrier", new Vector3(team == 1 ? -700 : 700, 0, 0), Quaternion.identity, 0, null);
			spawned.GetComponent<PhotonView>().RPC("SetCarrier", PhotonTargets.All, team);
		}
		// Frames for both carriers to instantiate their parts and turrets.
		Host.Frames(60);
	}

	// A perimeter turret: its target object and stats, and its turret mount (locking, instant firing, mark modes),
	// its stats as the login loads them into the part catalogue
	static Transform TurretPrefab()
	{
		float[] stats = new float[38];
		stats[(int)Stats.StatName.Shield] = 500;
		stats[(int)Stats.StatName.MaxLockedTarget] = 1;
		((Dictionary<int, PartInfo>)typeof(StatsManager).GetField("m_partDictionary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(Object.FindObjectOfType<StatsManager>()))[9001] = new PartInfo { PartID = 9001, PartStatsYin = new[] { stats } };
		// The catalogue entry and the prefab share part ID 9001.
		PerimeterTurret turret = TurretPrefab("_Carriers/PerimeterTurret", "Perimeter Turret", 9001);
		turret.Max_Health = 500;
		turret.DamageToCarrier = 100;
		turret.NBPoints = 0;
		return turret.transform;
	}

	static T PartPrefab<T>(Carrier _carrier, Carrier.CarrierPartID _id, string _name) where T : CarrierPart
	{
		// The prefab path is the part's type name.
		GameObject prefab = Host.NewPrefab("_Carriers/" + typeof(T).Name);
		prefab.AddComponent<PhotonView>();
		CarrierPartTargetableObject targetObj = prefab.AddComponent<CarrierPartTargetableObject>();
		targetObj.HitColliderContainers = new Transform[0];
		Node(prefab.transform, "LockingColliders");
		T part = prefab.AddComponent<T>();
		part.TargetObj = targetObj;
		part.Name = _name;
		// Each part starts with 1000 health and one integrity point.
		part.Max_Health = 1000;
		part.NBPoints = 1;
		// Registered under its ID for the carrier to instantiate.
		_carrier.CarrierPartsPrefab[(int)_id] = prefab.transform;
		return part;
	}

	// What Ship.Init sets beyond NewShip: its owner initialised, its parts in their slots
	static void OwnerInitialized(Ship _ship)
	{
		// Set through reflection because Ship.Init, which would set it, is not run.
		typeof(MovableObject).GetField("m_ownerHasBeenInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(_ship, true);
	}

	static T FitPart<T>(Ship _ship, Part.PartTypeIDs _slot, T _part = null) where T : Part
	{
		if (_part == null)
		{
			GameObject holder = new GameObject(_slot.ToString());
			// The holder is inactive, so the part's own scripts do not run.
			holder.SetActive(false);
			_part = holder.AddComponent<T>();
			_part.OwnerStats = _ship.ShipStats;
		}
		((Part[])typeof(Ship).GetField("m_shipParts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_ship))[(int)_slot] = _part;
		return _part;
	}

	static CarrierPart PartOf(Carrier _carrier, string _name)
	{
		return _carrier.transform.Find("Parts/" + _name).GetComponent<CarrierPart>();
	}

	// The pilot's weapons take the part's health; the master's next health send destroys it
	void DestroyPart(Carrier _carrier, string _name)
	{
		CarrierPart part = PartOf(_carrier, _name);
		// Divided by the multiplier, so the hit lands as exactly the remaining health. For
		// example, 1000 at × 1.33 sends about 752.
		part.TargetObj.ReceiveDamage(part.TargetObj.TargetHealth / part.TargetObj.DamageMultiplier, m_pilot.TheOwner.ID, 10);
		// Frames for the master's next health send.
		Host.Frames(26);
		Assert.True(part.TargetObj.IsTargetDestroyed);
	}

	static List<string> Alerts()
	{
		List<string> texts = new List<string>();
		foreach (UILabel label in GameObject.Find("Alerts").GetComponentsInChildren<UILabel>())
			texts.Add(label.text);
		return texts;
	}

	#endregion
}
