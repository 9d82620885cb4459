/*
 * Builds the hero with optional invulnerability blink and armour, then hits it with OnShot
 * messages to check death and protection. The tests cover the game-over and continue flow, a
 * hazard's fake death and respawn, bullets being ignored while invulnerable or in cover, and
 * armour being used up before health. BulletsPass reads whether physics still lets the Player and
 * EnemyBullets layers collide.
 */
using UnityEngine;
using Xunit;

/// <summary>J20 on the hero: game over, a hazard's fake death, cover and invulnerability, armour.</summary>
public class J20_HeroDeathTests : GameTest
{
	/// <summary>
	/// Build sets these, and the tests and Hit use them.
	/// </summary>
	GameObject hero;
	Health health;

	// The hero with what its prefab adds here: a blood pool, a blink while invulnerable, armour.
	void Build(bool blink = false, bool armour = false, string kevlarNode = "Kevlar")
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		hero = HeroScene.Hero(new Vector3(0f, 1.1f, 0f));
		health = hero.GetComponent<Health>();
		health.deathOption = Health.DeathOptions.Nothing;
		health.startingHealth = 3;
		var death = hero.GetComponent<PlayerDeath>();
		death.poolOfBlood = HeroScene.Prefab("Blood");
		death.bloodPoolSpawn = hero.transform;
		if (blink)
		{
			var blinker = HeroScene.Prefab("Blinker");
			HeroScene.Anim(blinker, HeroScene.Clip("Blink", 1.5f));
			blinker.AddComponent<Blinker>();
			var effect = hero.AddComponent<BlinkerParameters>();
			effect.blinker = blinker;
			effect.animationClip = blinker.animation.clip;
			effect.multiBlink = true;
			effect.pooled = false;
			hero.GetComponent<PlayerCoverController>().invulnerabilityEffect = effect;
		}
		if (armour)
		{
			// Health starts at 1 here. The Armour test reads 3 after the first frame, one point
			// each from the helmet and the kevlar.
			health.startingHealth = 1;
			var controller = hero.GetComponent<PlayerArmourController>();
			controller.kevlarMeshNodeName = kevlarNode;
			controller.startingHelmet = HeroScene.Prefab("Helmet");
			controller.startingKevlar = HeroScene.Prefab("Kevlar").AddComponent<PlayerKevlar>();
			controller.defaultKevlar = HeroScene.Prefab("Shirt").AddComponent<PlayerKevlar>();
			hero.transform.FindChildRecursive("Kevlar").renderer.sharedMaterial = new Material((Shader)null);
		}
		hero.active = true;
	}

	// An enemy bullet meeting the hero's collider.
	void Hit(int damage = 1)
	{
		hero.SendMessage("OnShot", new Shootable.OnShotParameters { damage = damage });
	}

	bool BulletsPass()
	{
		// This is true while the physics matrix still lets these two layers collide.
		return !Physics.GetIgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("EnemyBullets"));
	}

	[Fact]
	public void J20_PlayerDeath_GameOverThenContinueScreen()
	{
		Build();
		Host.Run(0.5f);
		// Three damage empties the hero's 3 health. GAME OVER shows half a second later, and the
		// continue screen gets its menu manager only after 3 more seconds.
		Hit(3);
		Host.Run(0.5f);
		// InfoMessage shows every message in capitals.
		Assert.Equal("GAME OVER", HeroScene.Info.textObject.text);
		Assert.Null(HeroScene.ContinueScreen.currentMenuManager);
		Host.Run(3f);
		Assert.NotNull(HeroScene.ContinueScreen.currentMenuManager);
		// By then exactly one object has been put into the bin.
		Assert.Equal(1, HeroScene.Bin.transform.childCount);
	}

	[Fact]
	public void J20_KillPlayerOnContact_FakeDeathRespawnsAtTheSpawnPoint()
	{
		Build();
		var hazard = HeroScene.Make("Spikes");
		hazard.transform.position = new Vector3(3f, 1f, 0f);
		hazard.AddComponent<BoxCollider>().isTrigger = true;
		hazard.AddComponent<KillPlayerOnContact>().deathAnimation = HeroScene.Set(hazard, HeroScene.Model, "Spikes");
		hazard.active = true;
		var movement = hero.GetComponent<PlayerMovement>();
		Host.Run(1.5f);
		// The hazard at x 3 costs one point instead of killing the hero. The death animation plays
		// from the Spikes set.
		Assert.Equal(2f, health.HealthPoints);
		Assert.True(HeroScene.Model.IsPlaying("SpikesdeathAnimation"));
		Host.Run(1f);
		Assert.Equal(PlayerMovement.MovementState.Static, movement.State);
		// After the fake death the hero stands still back at x 0, the spawn point, and then starts
		// running again.
		Assert.InRange(hero.transform.position.x, -0.1f, 0.1f);
		Host.Run(1.5f);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		Assert.True(hero.transform.position.x > 0.5f);
	}

	[Fact]
	public void J20_Cover_KeepsBulletsOffInCoverAndWhileInvulnerable()
	{
		Build(true);
		Host.Run(0.2f);
		Hit();
		// The first hit starts invulnerability, which turns bullet collisions off. The second hit
		// during it does no damage, so health is 2.
		Assert.False(BulletsPass());
		Hit();
		Assert.Equal(2f, health.HealthPoints);
		Host.Run(1.6f);
		// The blink clip lasts 1.5 s. After 1.6 s invulnerability has ended and bullets collide
		// again.
		Assert.True(BulletsPass());
		var cover = HeroScene.Make("Cover");
		cover.transform.position = hero.transform.position + new Vector3(2f, 0f, 0f);
		cover.AddComponent<BoxCollider>().isTrigger = true;
		cover.AddComponent<Cover>().coverAnimations = HeroScene.Set(cover, HeroScene.Model, "Cover");
		cover.active = true;
		Host.Run(1f);
		Assert.Equal(PlayerMovement.MovementState.Cover, hero.GetComponent<PlayerMovement>().State);
		// Reaching cover also turns bullet collisions off.
		Assert.False(BulletsPass());
	}

	[Fact]
	public void J20_Armour_HelmetGoesFirstThenKevlar()
	{
		Build(false, true);
		var armour = hero.GetComponent<PlayerArmourController>();
		Host.Frame();
		Assert.Equal(3f, health.HealthPoints);
		Assert.True(armour.FullArmour());
		// The first hit takes the helmet and the second takes the kevlar. Health stays at 1, never
		// touched.
		Hit();
		Assert.False(armour.HasHelmet());
		Assert.True(armour.HasKevlar());
		Assert.False(armour.FullArmour());
		Hit();
		Assert.False(armour.HasArmour());
		Assert.Equal(1f, health.HealthPoints);

		// A hero without the kevlar mesh node loses the kevlar all the same.
		Host.Reset();
		// The kevlar mesh node name does not match any child. A 2-damage hit still strips both
		// pieces without logging an error.
		Build(false, true, "None");
		Host.Frame();
		Hit(2);
		Assert.False(hero.GetComponent<PlayerArmourController>().HasArmour());
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error"));
	}
}
