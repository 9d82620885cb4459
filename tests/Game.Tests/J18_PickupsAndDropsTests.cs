using UnityEngine;
using Xunit;

public class J18_PickupsAndDropsTests : GameTest
{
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
		go.AddComponent<BoxCollider>();
		var pickup = go.AddComponent<T>();
		pickup.pickupMessage = message;
		pickup.renderers = new Renderer[0];
		pickup.fakeScaleLayers = new Transform[0];
		go.AddComponent<Shootable>().pickUpItem = pickup;
		return pickup;
	}

	static T Placed<T>(string name, float x, string message = "") where T : PickupItem
	{
		var go = HeroScene.Make(name);
		go.transform.position = new Vector3(x, 3.5f, 0f);
		return Pickup<T>(go, message);
	}

	static PickupArmour Armour(PickupArmour armour)
	{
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
		gun.weapon = HeroScene.Gun("Shotgun", 8).gameObject;
		var armour1 = Armour(Placed<PickupArmour>("Armour1", 0f));
		var armour2 = Armour(Placed<PickupArmour>("Armour2", 3f));
		foreach (var p in new PickupItem[] { gun, armour1, armour2 }) p.gameObject.active = true;
		Host.Frame();

		Tap(gun.transform.position);
		Assert.Equal("Shotgun", hero.GetComponent<PlayerShooting>().CurrentGun.displayName);
		Assert.Equal(8, HeroScene.ClipAmmo.Count);
		Assert.Equal(PlayerAnimation.PlayerAnimationType.NewWeapon, hero.GetComponent<PlayerAnimation>().CurrentAnimation);
		Assert.Equal("SHOTGUN", HeroScene.Info.textObject.text);

		var controller = hero.GetComponent<PlayerArmourController>();
		Tap(armour1.transform.position);
		Assert.True(controller.HasKevlar());
		Assert.False(controller.HasHelmet());
		Assert.Equal(2f, health.HealthPoints);
		Assert.Equal("KEVLAR", HeroScene.Info.textObject.text);
		Host.Run(1f);
		Tap(armour2.transform.position);
		Assert.True(controller.FullArmour());
		Assert.Equal(3f, health.HealthPoints);
		Assert.Equal("HELMET", HeroScene.Info.textObject.text);
	}
}
