/*
 * Tests hostages freed by killing their captors. A HostageZone keeps the hero in cover until every
 * captor is dead, then disables the cover, frees the hostage (invincible, Free animation, rescue
 * award, medkit drop, freed sound) and lets the hero run on. A CharlieSet shows a message for a
 * hostage that was shot and frees only the living ones. The constructor builds the hero and three
 * prefabs for each test; Captor and Hostage build the cast, Shoot deals one damage and Count
 * counts active objects by exact name.
 */
using UnityEngine;
using Xunit;

public class J26_HostageTests : GameTest
{
	GameObject hero;
	/// <summary>
	/// Name and length; the test later checks the hostage plays this exact clip.
	/// </summary>
	AudioClip freed = new AudioClip("Freed", 1f);
	GameObject rescuedAward, killedMessage, medkit;

	public J26_HostageTests()
	{
		hero = HeroScene.Build(new Vector3(0f, 1.05f, 0f));
		rescuedAward = HeroScene.Prefab("Rescued");
		killedMessage = HeroScene.Prefab("HostageKilled");
		medkit = HeroScene.Prefab("Medkit");
	}

	static Health Captor(Transform zone)
	{
		var h = HeroScene.Make("Captor", zone, "Charlie").AddComponent<Health>();
		// Health with the death option Nothing, tagged Charlie through Make.
		h.deathOption = Health.DeathOptions.Nothing;
		return h;
	}

	HostageFree Hostage(Transform zone, float x)
	{
		var go = HeroScene.Make("Hostage", zone);
		go.transform.position = new Vector3(x, 1f, 0f);
		go.AddComponent<AudioSource>();
		HeroScene.Anim(go);
		go.AddComponent<CharlieAnimation>().activated = false;
		go.AddComponent<Health>().deathOption = Health.DeathOptions.Nothing;
		var drop = go.AddComponent<DropItem>();
		drop.dropOnRescued = true;
		// On rescue the hostage drops the medkit prefab.
		drop.dropObjects = new[] { medkit };
		var free = go.AddComponent<HostageFree>();
		free.freeAnimation = HeroScene.Clip("Free", 3f);
		free.freedSound = freed;
		free.rescuedAwardMessage = rescuedAward;
		free.killedMessage = killedMessage;
		free.enableParticles = false;
		return free;
	}

	static void Shoot(Component target)
	{
		target.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
	}

	static int Count(string name)
	{
		int n = 0;
		// Only objects active in the hierarchy with exactly this name are counted, which leaves
		// out the inactive prefabs.
		foreach (var go in Object.FindObjectsOfType<Transform>()) if (go.name == name && go.gameObject.activeInHierarchy) n++;
		return n;
	}

	[Fact]
	public void J26_Hostages_KillingTheCaptorsFreesTheHostageAndTheHeroRunsOn()
	{
		var cover = HeroScene.Make("Cover");
		cover.transform.position = new Vector3(3f, 1f, 0f);
		var box = cover.AddComponent<BoxCollider>();
		box.size = new Vector3(0.5f, 2f, 2f);
		box.isTrigger = true;
		cover.AddComponent<Cover>().coverAnimations = HeroScene.Set(cover, HeroScene.Model, "Cover");
		var zone = HeroScene.Make("HostageZone");
		zone.AddComponent<HostageZone>().relatedTriggersToDisable = new[] { cover };
		Health a = Captor(zone.transform), b = Captor(zone.transform);
		var hostage = Hostage(zone.transform, 8f);
		cover.SetActiveRecursively(true);
		zone.SetActiveRecursively(true);
		var movement = hero.GetComponent<PlayerMovement>();
		Host.Run(2f);
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Shoot(a);
		Host.Run(0.5f);
		// One captor still lives, so the hero stays in cover.
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);
		Shoot(b);
		Host.Run(0.5f);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		Assert.False(cover.activeSelf);
		Assert.True(hostage.animation.IsPlaying("Free"));
		Assert.True(hostage.GetComponent<Health>().invincible);
		Assert.Equal(1, Count("Rescued(Clone)"));
		Assert.Equal(1, Count("Medkit(Clone)"));
		// Half a second after the last captor dies the sound has not started; at 2.1 s it plays,
		// and by 3.1 s, past the 3 s Free clip, the hostage is inactive.
		Assert.False(hostage.audio.isPlaying);
		Host.Run(1.6f);
		Assert.True(hostage.audio.isPlaying && hostage.audio.clip == freed);
		Host.Run(1f);
		Assert.False(hostage.gameObject.activeSelf);
		Assert.True(hero.transform.position.x > 4f);
	}

	[Fact]
	public void CharlieSet_AKilledHostageShowsItsMessageAndOnlyTheLivingAreFreed()
	{
		var set = HeroScene.Make("Set");
		set.AddComponent<CharlieSet>();
		var captor = Captor(set.transform);
		HostageFree shot = Hostage(set.transform, 8f), safe = Hostage(set.transform, 9f);
		set.SetActiveRecursively(true);
		Host.Frame();

		Shoot(shot);
		Host.Frame();
		// Shooting a hostage brings up one HostageKilled message.
		Assert.Equal(1, Count("HostageKilled(Clone)"));
		Shoot(captor);
		Host.Frame();
		Assert.True(safe.animation.IsPlaying("Free"));
		// Killing the captor frees only the hostage left alive, with one rescue award.
		Assert.False(shot.animation.IsPlaying("Free"));
		Assert.Equal(1, Count("Rescued(Clone)"));
	}
}
