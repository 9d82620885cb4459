/*
 * Checks the hero's gun by tapping on enemies through the camera and reading the ammo, accuracy,
 * combo and info-message counters that HeroScene exposes. Touch and Tap turn world points into
 * screen touches, one frame per phase. The tests cover firing and reloading, switching to the
 * default gun when ammo runs out, the reload arithmetic, guns that lack flash parts, and warm-up
 * on a held automatic gun.
 */
using UnityEngine;
using Xunit;

public class J17_ShootingTests : GameTest
{
	static void Touch(Vector3 world, TouchPhase phase)
	{
		// The point is projected through the scene camera, so the touch lands on whatever is drawn
		// at that world position.
		Vector3 p = HeroScene.Camera.WorldToScreenPoint(world);
		Host.SetTouches(new Touch { position = new Vector2(p.x, p.y), phase = phase, deltaTime = 1f / 60f });
		Host.Frame();
	}

	static void Tap(Vector3 world)
	{
		Touch(world, TouchPhase.Began);
		Touch(world, TouchPhase.Ended);
		// An empty frame after Ended, so that the next Tap is a new touch rather than a
		// continuation.
		Host.SetTouches();
		Host.Frame();
	}

	[Fact]
	public void J17_Shooting_TapOnEnemyFiresReloadsAndSwapsToDefaultGunWhenOut()
	{
		var rifle = HeroScene.Gun("Rifle", 3, 1, false);
		var hero = HeroScene.Build(new Vector3(-4f, 1.05f, 0f), rifle, HeroScene.Gun("Pistol", 12));
		var enemy = HeroScene.Enemy(new Vector3(4f, 1f, 0f), 10);
		var shooting = hero.GetComponent<PlayerShooting>();
		Host.Frame();
		// Going by these asserts, the rifle starts with 3 rounds in the clip and 3 in reserve.
		Assert.Equal(3, HeroScene.ClipAmmo.Count);
		Assert.Equal(3, HeroScene.ReserveAmmo.Count);

		Tap(enemy.transform.position);
		Assert.Equal(2, HeroScene.ClipAmmo.Count);
		// Each hit does 1 damage, so the enemy goes from 10 to 9.
		Assert.Equal(9f, enemy.HealthPoints);
		Tap(enemy.transform.position);
		Tap(enemy.transform.position);
		Assert.Equal(7f, enemy.HealthPoints);
		Assert.Equal(3, HeroScene.Accuracy.totalShots.Count);
		Assert.Equal(3, HeroScene.Accuracy.totalHits.Count);
		// All three shots hit, so the accuracy counters and the combo each read 3.
		Assert.Equal(3, HeroScene.Combo.ComboCount);

		// The empty clip shows "Reload" and reloads from the reserve once the finger is up.
		Assert.Equal("RELOAD", HeroScene.Info.textObject.text);
		// Once the finger is up, the reload moves the whole reserve of 3 into the clip, leaving 3
		// and 0.
		Host.Run(1f);
		Assert.Equal(3, HeroScene.ClipAmmo.Count);
		Assert.Equal(0, HeroScene.ReserveAmmo.Count);

		Tap(enemy.transform.position);
		Tap(enemy.transform.position);
		Tap(enemy.transform.position);
		Assert.Equal(4f, enemy.HealthPoints);
		// Six hits take the enemy to 4, and with clip and reserve both empty the message turns to
		// "AMMO OUT".
		Assert.Equal("AMMO OUT", HeroScene.Info.textObject.text);
		Host.Run(2f);
		// Two seconds later the hero holds the pistol. The info message shows its name in
		// capitals, and the pistol's clip is full at 12.
		Assert.Equal("Pistol", shooting.CurrentGun.displayName);
		Assert.Equal("PISTOL", HeroScene.Info.textObject.text);
		Assert.Equal(12, HeroScene.ClipAmmo.Count);
		Tap(enemy.transform.position);
		Assert.Equal(11, HeroScene.ClipAmmo.Count);
		Assert.Equal(3f, enemy.HealthPoints);
	}

	// One shot from a clip of clip+1, reserve as given, then the automatic reload after aiming ends.
	static void ShootOnceAndAutoReload(PlayerGun gun, int clip, int reserve)
	{
		var hero = HeroScene.Build(new Vector3(-4f, 1.05f, 0f), gun);
		hero.GetComponent<PlayerShooting>().autoReload = true;
		var enemy = HeroScene.Enemy(new Vector3(4f, 1f, 0f), 10);
		Host.Frame();
		// Setting the clip to clip+1 means one shot leaves exactly clip rounds. A negative reserve
		// keeps whatever reserve the gun starts with.
		HeroScene.ClipAmmo.Count = clip + 1;
		if (reserve >= 0) HeroScene.ReserveAmmo.Count = reserve;
		Tap(enemy.transform.position);
		Assert.Equal(clip, HeroScene.ClipAmmo.Count);
		Host.Run(2f);
	}

	[Fact]
	public void J17_ReloadArithmetic_TopsTheClipUpFromTheReserve()
	{
		// The clip holds 30, so after 10 remain it needs 20. With only 5 in reserve it tops up to
		// 15 and the reserve drops to 0. With 50 in reserve it fills to 30 and 30 remain.
		ShootOnceAndAutoReload(HeroScene.Gun("Rifle", 30, 1, false), 10, 5);
		Assert.Equal(15, HeroScene.ClipAmmo.Count);
		Assert.Equal(0, HeroScene.ReserveAmmo.Count);
		Host.Reset();
		ShootOnceAndAutoReload(HeroScene.Gun("Rifle", 30, 1, false), 10, 50);
		Assert.Equal(30, HeroScene.ClipAmmo.Count);
		Assert.Equal(30, HeroScene.ReserveAmmo.Count);
		Host.Reset();
		// An endless reserve fills the clip and stays endless.
		ShootOnceAndAutoReload(HeroScene.Gun("Pistol", 12), 7, -1);
		Assert.Equal(12, HeroScene.ClipAmmo.Count);
		Assert.True(HeroScene.ReserveAmmo.Infinity);
	}

	[Fact]
	public void J17_FlashParts_AGunLackingOneStillFiresAndHits()
	{
		// No flash effect, no light animation, no Animation on the gun.
		for (int part = 0; part < 3; part++)
		{
			// The reset comes first in each pass, so every gun variant is built in a fresh scene
			// and its error log starts empty.
			Host.Reset();
			var gun = HeroScene.Gun("Pistol", 12);
			if (part == 0) gun.muzzleFlashEffect = null;
			if (part == 1) gun.muzzleFlashLightAnimation = null;
			if (part == 2) Object.DestroyImmediate(gun.animation);
			HeroScene.Build(new Vector3(-4f, 1.05f, 0f), gun);
			var enemy = HeroScene.Enemy(new Vector3(4f, 1f, 0f), 10);
			Host.Frame();
			Tap(enemy.transform.position);
			Tap(enemy.transform.position);
			// Two hits of 1 take the enemy from 10 to 8, whichever flash part is missing.
			Assert.Equal(8f, enemy.HealthPoints);
			Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error"));
		}
	}

	[Fact]
	public void J17_WarmUp_HeldAutomaticGunFiresFasterOnceWarmAndSpendsOneRoundPerVolley()
	{
		var gun = HeroScene.Gun("Minigun", 100);
		gun.automatic = true;
		gun.rateOfFire = 10f;
		gun.warmUpTime = 1f;
		gun.burstNumber = 3;
		HeroScene.Build(new Vector3(-4f, 1.05f, 0f), gun);
		var enemy = HeroScene.Enemy(new Vector3(4f, 1f, 0f), 1000);
		Host.Frame();
		Touch(enemy.transform.position, TouchPhase.Began);
		// This is 60 frames at one 60th of a second, one cold second inside the 1 s warm-up. At 10
		// rounds a second, the warm-up shows as only 6 to 9 rounds spent.
		for (int i = 1; i < 60; i++) Touch(enemy.transform.position, TouchPhase.Stationary);
		int coldShots = 100 - HeroScene.ClipAmmo.Count;
		Assert.InRange(coldShots, 6, 9);
		for (int i = 0; i < 60; i++) Touch(enemy.transform.position, TouchPhase.Stationary);
		// The second, warm second spends close to the full rate of 10.
		Assert.InRange(100 - HeroScene.ClipAmmo.Count - coldShots, 9, 11);
		// Each round spent fires a volley of burstNumber 3 shots. All of them hit for 1 damage, so
		// the health loss equals totalShots.
		Assert.Equal(3 * (100 - HeroScene.ClipAmmo.Count), HeroScene.Accuracy.totalShots.Count);
		Assert.Equal(1000f - HeroScene.Accuracy.totalShots.Count, enemy.HealthPoints);
	}
}
