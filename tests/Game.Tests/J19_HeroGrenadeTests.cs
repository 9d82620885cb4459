/*
 * Two hero weapon tests. In the first, a grenade picked up in cover is aimed by holding a touch,
 * its trajectory line ends at the aim point, and on release it explodes, hurting an enemy in range
 * but not one behind an ExplosionBlocker wall. In the second, a rocket from a ballistic gun
 * explodes on reaching an enemy. ExplosionPrefab gives both the same explosion, At turns a world
 * point into a touch, and Tap sends Began then Ended.
 */
using UnityEngine;
using Xunit;

/// <summary>J19 on the hero: a grenade thrown from cover, a rocket from a ballistic gun.</summary>
public class J19_HeroGrenadeTests : GameTest
{
	/// <summary>
	/// Explosion radius 4, definite radius 1 and damage 2 on the Enemy and Default layers, so a hit
	/// enemy at 5 health drops to 3.
	/// </summary>
	static GameObject ExplosionPrefab()
	{
		var go = HeroScene.Prefab("Explosion");
		var explosion = go.AddComponent<Explosion>();
		explosion.explosionRadius = 4f;
		explosion.definateExplosionRadius = 1f;
		explosion.damage = 2;
		explosion.hitLayers = LayerMask.GetMask("Enemy", "Default");
		return go;
	}

	static Touch At(TouchPhase phase, Vector3 world)
	{
		Vector3 p = HeroScene.Camera.WorldToScreenPoint(world);
		return new Touch { position = new Vector2(p.x, p.y), phase = phase, deltaTime = 1f / 60f };
	}

	static void Tap(Vector3 world)
	{
		Host.SetTouches(At(TouchPhase.Began, world));
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Ended, world));
		Host.Frame();
		// Touches are cleared but no extra frame runs, unlike the pickup tests' Tap.
		Host.SetTouches();
	}

	[Fact]
	public void J19_Grenades_PickedUpInCoverAimedAndThrownAlongTheArc()
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		var hero = HeroScene.Hero(new Vector3(0f, 1.1f, 0f));
		var shell = hero.GetComponent<PlayersGrenade>().grenade;
		shell.flightTime = 1f;
		shell.shell = HeroScene.Prefab("Grenade");
		shell.shell.AddComponent<Rigidbody>();
		shell.shell.AddComponent<SphereCollider>().radius = 0.1f;
		var grenade = shell.shell.AddComponent<Grenade>();
		grenade.fuseTime = 1f;
		grenade.explosionEffect = ExplosionPrefab();
		shell.trajectoryLine = HeroScene.Prefab("Line");
		// Four dots as children; the assertion reads child 3, the last one.
		for (int i = 0; i < 4; i++) HeroScene.Make("Dot", shell.trajectoryLine.transform).AddComponent<MeshRenderer>();
		shell.trajectoryLine.AddComponent<TrajectoryLine>();
		hero.GetComponent<PlayersGrenade>().ShootableLayers = LayerMask.GetMask("Default");
		hero.active = true;
		var cover = HeroScene.Make("Cover");
		cover.transform.position = new Vector3(3f, 1f, 0f);
		cover.AddComponent<BoxCollider>().isTrigger = true;
		cover.AddComponent<Cover>().coverAnimations = HeroScene.Set(cover, HeroScene.Model, "Cover");
		cover.active = true;
		var wall = HeroScene.Make("Wall");
		var target = new Vector3(11f, 0f, 0f);
		var land = new Vector3(9.9f, 0f, -1.5f);
		// Wall at (9.9, 1, -3.5), between land and the hidden enemy at (9.9, 1, -4.5); the other
		// enemy is at (9.9, 1, 1.5).
		wall.transform.position = land + new Vector3(0f, 1f, -2f);
		wall.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
		wall.AddComponent<ExplosionBlocker>();
		wall.active = true;
		// Both enemies are about 3.16 units from land (1 up, 3 across), inside radius 4, so only
		// the wall tells them apart.
		var inRange = HeroScene.Enemy(land + new Vector3(0f, 1f, 3f));
		var hidden = HeroScene.Enemy(land + new Vector3(0f, 1f, -3f));
		var pickup = HeroScene.Make("GrenadePickup");
		pickup.transform.position = new Vector3(6f, 1f, 0f);
		pickup.AddComponent<BoxCollider>();
		pickup.AddComponent<Shootable>().pickUpItem = pickup.AddComponent<PickupGrenade>();
		pickup.active = true;
		// Two seconds for the hero to run into the cover at x 3.
		Host.Run(2f);
		Assert.Equal(PlayerMovement.MovementState.Cover, hero.GetComponent<PlayerMovement>().State);

		Tap(pickup.transform.position);
		Assert.True(hero.GetComponent<PlayersGrenade>().IsHoldingGrenade());
		Host.Run(0.5f);
		Host.SetTouches(At(TouchPhase.Began, target));
		Host.Frame();
		// A Stationary frame while held updates the aim, checked before release.
		Host.SetTouches(At(TouchPhase.Stationary, target));
		Host.Frame();
		var line = hero.GetComponentInChildren<TrajectoryLine>();
		// The touch ray meets the ground at its near side; the last dot of the arc lies there.
		Assert.InRange(Vector3.Distance(shell.worldTarget, land), 0f, 0.2f);
		Assert.InRange(Vector3.Distance(line.transform.GetChild(3).position, land), 0f, 0.2f);
		// Releasing the touch throws the grenade, so it is no longer held.
		Host.SetTouches(At(TouchPhase.Ended, target));
		Host.Frame();
		Host.SetTouches();
		Assert.False(hero.GetComponent<PlayersGrenade>().IsHoldingGrenade());
		Host.Run(1.1f);
		// The exposed enemy loses 2 of 5 health; the hidden one keeps 5.
		Assert.Equal(3f, inRange.HealthPoints);
		Assert.Equal(5f, hidden.HealthPoints);
	}

	[Fact]
	public void J19_Rockets_BallisticGunRocketExplodesOnContact()
	{
		var launcher = HeroScene.Gun("Launcher");
		launcher.projectileType = PlayerGun.ProjectileType.Ballistic;
		launcher.projectile = HeroScene.Prefab("Rocket");
		launcher.projectile.AddComponent<Rigidbody>().useGravity = false;
		launcher.projectile.AddComponent<SphereCollider>().radius = 0.1f;
		var rocket = launcher.projectile.AddComponent<Rocket>();
		rocket.speed = 20f;
		rocket.explosionEffect = ExplosionPrefab();
		// The project's collision matrix: the launch layer passes through the hero and the ground.
		int launch = LayerMask.NameToLayer("RocketLaunch");
		Physics.IgnoreLayerCollision(launch, LayerMask.NameToLayer("Player"));
		// Layer 0 is Unity's Default layer.
		Physics.IgnoreLayerCollision(launch, 0);
		// Layer index to one-bit mask.
		rocket.rocketLaunchLayer = 1 << launch;
		rocket.rocketFullCollisionLayer = LayerMask.GetMask("Rocket");
		rocket.CrazynessAmplitudeX = rocket.CrazynessAmplitudeY = 0f;
		var hero = HeroScene.Build(new Vector3(0f, 1.1f, 0f), launcher);
		var enemy = HeroScene.Enemy(new Vector3(10f, 1f, 0f));
		Host.Frame();
		Tap(enemy.transform.position);
		// Straight after the tap the rocket is still in flight: 10 units at speed 20 take about
		// 0.5 s, which the 0.6 s run covers.
		Assert.Equal(5f, enemy.HealthPoints);
		Host.Run(0.6f);
		Assert.Equal(3f, enemy.HealthPoints);
	}
}
