/*
 * Tests pickups taken by tapping them: a gun is equipped with its clip, and armour goes on kevlar
 * first and helmet second, raising health each time. A one-hit carrier with DropGun and DropArmour
 * drops loot when killed, and a grenade pickup can only be taken in cover. Pickup links a
 * collider, a PickupItem and a Shootable; Placed, Armour and GunPickup build on it. LevelProgress
 * and Carrier set up the level data and the carrier that the drop tests need.
 */
using UnityEngine;
using Xunit;

public class J18_PickupsAndDropsTests : GameTest
{
	/// <summary>
	/// World point to screen point, one Began frame, one Ended frame, then one frame with no
	/// touches.
	/// </summary>
	static void Tap(Vector3 world)
	{
		Vector3 p = HeroScene.Camera.WorldToScreenPoint(world);
		foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			Host.SetTouches(new Touch { position = new Vector2(p.x, p.y), phase = phase, deltaTime = 1f / 60f });
			Host.Frame();
		}
		Host.SetTouches();
		Host.Frame();
	}

	// A pickup on go (a scene object or a prefab), touched through its Shootable.
	static T Pickup<T>(GameObject go, string message) where T : PickupItem
	{
		// Collider for the tap to hit, then the pickup, with the Shootable pointing at the pickup.
		go.AddComponent<BoxCollider>();
		var pickup = go.AddComponent<T>();
		pickup.pickupMessage = message;
		go.AddComponent<Shootable>().pickUpItem = pickup;
		return pickup;
	}

	static T Placed<T>(string name, float x, string message = "") where T : PickupItem
	{
		var go = HeroScene.Make(name);
		// All placed pickups share height 3.5 and differ only in x.
		go.transform.position = new Vector3(x, 3.5f, 0f);
		return Pickup<T>(go, message);
	}

	static PickupArmour Armour(PickupArmour armour)
	{
		// The kevlar prefab carries PlayerKevlar; the helmet prefab is bare.
		armour.kevlar = HeroScene.Prefab("Kevlar").AddComponent<PlayerKevlar>();
		armour.helmet = HeroScene.Prefab("Helmet");
		return armour;
	}

	[Fact]
	public void J18_Pickups_GunIsEquippedAndArmourGoesOnKevlarThenHelmetWithItsMessage()
	{
		var hero = HeroScene.Build(new Vector3(-6f, 1.05f, 0f));
		var health = hero.GetComponent<Health>();
		var gun = Placed<PickupGun>("ShotgunPickup", -3f, "Shotgun");
		// The 8 passed to Gun is the clip count asserted after the tap.
		gun.weapon = HeroScene.Gun("Shotgun", 8).gameObject;
		var armour1 = Armour(Placed<PickupArmour>("Armour1", 0f));
		var armour2 = Armour(Placed<PickupArmour>("Armour2", 3f));
		// Pickups are switched on only once fully configured.
		foreach (var p in new PickupItem[] { gun, armour1, armour2 }) p.gameObject.active = true;
		Host.Frame();

		Tap(gun.transform.position);
		Assert.Equal("Shotgun", hero.GetComponent<PlayerShooting>().CurrentGun.displayName);
		Assert.Equal(8, HeroScene.ClipAmmo.Count);
		Assert.Equal(PlayerAnimation.PlayerAnimationType.NewWeapon, hero.GetComponent<PlayerAnimation>().CurrentAnimation);
		// The message shows in capitals, "SHOTGUN" for the pickup message "Shotgun".
		Assert.Equal("SHOTGUN", HeroScene.Info.textObject.text);

		var controller = hero.GetComponent<PlayerArmourController>();
		Tap(armour1.transform.position);
		Assert.True(controller.HasKevlar());
		Assert.False(controller.HasHelmet());
		// Health goes to 2 with kevlar and to 3 once the helmet is added.
		Assert.Equal(2f, health.HealthPoints);
		Assert.Equal("KEVLAR", HeroScene.Info.textObject.text);
		Host.Run(1f);
		Tap(armour2.transform.position);
		Assert.True(controller.FullArmour());
		Assert.Equal(3f, health.HealthPoints);
		Assert.Equal("HELMET", HeroScene.Info.textObject.text);
	}

	static PickupGun GunPickup(string name, int unlockScene, PlayerGun gun = null)
	{
		// The pickup is built on a prefab, and the gun's name doubles as its message.
		var pickup = Pickup<PickupGun>(HeroScene.Prefab(name + "Pickup"), name);
		pickup.unlockScene = unlockScene;
		// With no gun passed, one is made from the name.
		pickup.weapon = (gun ?? HeroScene.Gun(name)).gameObject;
		return pickup;
	}

	// Level progress with levels 0-19, none unlocked past the first.
	static void LevelProgress()
	{
		// Twenty LevelData children named Level00 to Level19 ("D2" pads to two digits) under
		// SceneTransferData; the manager is added only after they all exist.
		var data = GameObject.FindWithTag("SceneTransferData");
		for (int i = 0; i < 20; i++) new GameObject("Level" + i.ToString("D2")).AddComponent<LevelData>().transform.parent = data.transform;
		data.AddComponent<PersistantLevelDataManager>();
	}

	// A one-hit carrier that drops a gun and armour on death; full is the drop once armour is full.
	static Health Carrier(GameObject notFull, GameObject full, params GameObject[][] guns)
	{
		// The enemy is made with 1 health, so a single shot kills it; it stays inactive while the
		// drop components are configured.
		var carrier = HeroScene.Enemy(new Vector3(4f, 1f, 0f), 1);
		carrier.gameObject.active = false;
		var dropGun = carrier.gameObject.AddComponent<DropGun>();
		dropGun.dropOnDeath = true;
		// guns[0] gives the shotguns and guns[1] the machine guns, so fewer than two arrays throws
		// IndexOutOfRangeException.
		dropGun.dropShotguns = guns[0];
		dropGun.dropMachineGuns = guns[1];
		var dropArmour = carrier.gameObject.AddComponent<DropArmour>();
		dropArmour.dropOnDeath = true;
		dropArmour.dropObjects = new[] { notFull, full };
		carrier.gameObject.active = true;
		return carrier;
	}

	[Fact]
	public void J18_Drops_KilledCarrierDropsAnUnlockedGunNotTheTopOneHeldAndArmour()
	{
		// Unlock scene 0 is available with only the first level unlocked; the minigun below needs
		// 15, so it is excluded.
		var shotgun = GunPickup("Shotgun", 0);
		// The held shotgun points back at its pickup.
		shotgun.weapon.GetComponent<PlayerGun>().pickUp = shotgun.gameObject;
		var hero = HeroScene.Build(new Vector3(-4f, 1.05f, 0f), shotgun.weapon.GetComponent<PlayerGun>());
		LevelProgress();
		var machineGun = GunPickup("MachineGun", 0);
		var armour = Armour(Pickup<PickupArmour>(HeroScene.Prefab("ArmourPickup"), ""));
		// The only shotgun is the one the hero holds, which leaves the machine gun as the expected
		// gun drop.
		var carrier = Carrier(armour.gameObject, HeroScene.Prefab("Score"),
			new[] { shotgun.gameObject }, new[] { machineGun.gameObject, GunPickup("Minigun", 15).gameObject });
		Host.Frame();

		Tap(carrier.transform.position);
		Assert.False(carrier.Alive());
		Host.Frame();
		// DropGun and DropArmour have an Awake of their own, so DropItem's never finds the bin: the loot stays at the root.
		var dropped = Object.FindObjectsOfType<PickupItem>();
		Assert.Equal(2, dropped.Length);
		Assert.Equal(machineGun.weapon, ((PickupGun)dropped[0]).weapon);
		Assert.IsType<PickupArmour>(dropped[1]);
		// The armour drops at the carrier's position.
		Assert.Equal(carrier.transform.position, dropped[1].transform.position);

		// The dropped armour is taken by a tap.
		dropped[1].transform.position = new Vector3(0f, 3.5f, 0f);
		Tap(dropped[1].transform.position);
		Assert.True(hero.GetComponent<PlayerArmourController>().HasKevlar());
	}

	[Fact]
	public void J18_ArmourOrder_AHelmetWearerGetsKevlarAndFullArmourDropsTheOtherLoot()
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		var hero = HeroScene.Hero(new Vector3(-6f, 1.05f, 0f));
		var controller = hero.GetComponent<PlayerArmourController>();
		// Set before activation, so the hero starts with a helmet, 2 health and no full armour.
		controller.startingHelmet = HeroScene.Prefab("StartHelmet");
		hero.active = true;
		var armour = Armour(Placed<PickupArmour>("Armour", -3f, "Armour"));
		var extra = Armour(Placed<PickupArmour>("Extra", 0f, "Armour"));
		armour.gameObject.active = extra.gameObject.active = true;
		Host.Frame();
		Assert.True(controller.HasHelmet());
		Assert.False(controller.FullArmour());
		Assert.Equal(2f, hero.GetComponent<Health>().HealthPoints);

		Tap(armour.transform.position);
		Assert.True(controller.FullArmour());
		// Kevlar is added and the starting helmet is kept, bringing health to 3.
		Assert.Equal(controller.startingHelmet, controller.CurrentHelmetPrefab);
		Assert.Equal("KEVLAR", HeroScene.Info.textObject.text);
		Assert.Equal(3f, hero.GetComponent<Health>().HealthPoints);
		Host.Run(1f);
		Assert.False(HeroScene.Info.slideOnOff.OnScreen());
		Tap(extra.transform.position);
		// Both taps log "Pickup Touched", but with armour full the second shows no message.
		Assert.Equal(2, Host.Log.FindAll(l => l == "Pickup Touched").Count);
		Assert.False(HeroScene.Info.slideOnOff.OnScreen());

		var notFull = HeroScene.Prefab("ArmourDrop");
		var carrier = Carrier(notFull, HeroScene.Prefab("ScoreDrop"), new GameObject[0], new GameObject[0]);
		// Damaged by message rather than by tap; one point kills the one-health carrier.
		carrier.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		Host.Frame();
		// With armour full, exactly one object named ScoreDrop… appears and none named
		// ArmourDrop….
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("ScoreDrop"));
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("ArmourDrop"));
	}

	[Fact]
	public void J18_GrenadePickup_TakenOnlyInCoverAndHandedToPlayersGrenade()
	{
		var hero = HeroScene.Build(new Vector3(-6f, 1.05f, 0f));
		var cover = HeroScene.Make("Cover");
		cover.transform.position = new Vector3(-3f, 1f, 0f);
		cover.AddComponent<BoxCollider>().isTrigger = true;
		cover.AddComponent<Cover>().coverAnimations = HeroScene.Set(cover, HeroScene.Model, "Cover");
		var pickup = Placed<PickupGrenade>("Grenade", -5f);
		cover.active = pickup.gameObject.active = true;
		var grenade = hero.GetComponent<PlayersGrenade>();
		Host.Frame();
		// The first tap comes before the hero reaches cover, and the grenade is not taken.
		Tap(pickup.transform.position);
		Assert.False(grenade.IsHoldingGrenade());

		Host.Run(2f);
		Assert.Equal(PlayerMovement.MovementState.Cover, hero.GetComponent<PlayerMovement>().State);
		Tap(pickup.transform.position);
		// In cover the grenade is taken: the grenade component is on, shooting is off and the gun
		// is hidden.
		Assert.True(grenade.IsHoldingGrenade());
		Assert.True(grenade.enabled);
		Assert.False(hero.GetComponent<PlayerShooting>().enabled);
		Assert.False(hero.GetComponent<PlayerShooting>().CurrentGun.gameObject.activeSelf);
	}
}
