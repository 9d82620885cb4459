/*
 * Checks which clips the hero's model plays across landings, jumps, zone changes, footsteps and
 * cover. Clips are named by their set's prefix plus the animation name, such as "Runroll" followed
 * by "Animation". Tap aims a one-finger touch at a world point through the camera. Touches puts
 * several fingers down and up together.
 */
using UnityEngine;
using Xunit;

/// <summary>J21: the hero's animation sets, blocking clips, footsteps and the action button's label.</summary>
public class J21_HeroAnimationTests : GameTest
{
	GameObject hero;
	Animation model;

	void Build(Vector3 at)
	{
		hero = HeroScene.Build(at);
		model = HeroScene.Model;
	}

	/// <summary>
	/// Each call gives a touch at a screen position with one 60th of a second as its delta.
	/// </summary>
	static Touch At(TouchPhase phase, float x, float y)
	{
		return new Touch { position = new Vector2(x, y), phase = phase, deltaTime = 1f / 60f };
	}

	static void Tap(Vector3 world)
	{
		Vector3 p = HeroScene.Camera.WorldToScreenPoint(world);
		Host.SetTouches(At(TouchPhase.Began, p.x, p.y));
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Ended, p.x, p.y));
		Host.Frame();
		Host.SetTouches();
	}

	/// <summary>
	/// All fingers sit at height 600. They begin in one frame, end in the next, and are cleared so
	/// the following input starts fresh.
	/// </summary>
	static void Touches(float x, params float[] more)
	{
		var began = new Touch[1 + more.Length];
		var ended = new Touch[began.Length];
		for (int i = 0; i < began.Length; i++)
		{
			float tx = i == 0 ? x : more[i - 1];
			began[i] = At(TouchPhase.Began, tx, 600f);
			ended[i] = At(TouchPhase.Ended, tx, 600f);
		}
		Host.SetTouches(began);
		Host.Frame();
		Host.SetTouches(ended);
		Host.Frame();
		Host.SetTouches();
	}

	static GameObject Zone(string name, Vector3 at)
	{
		var go = HeroScene.Make(name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	[Fact]
	public void J21_PlayerAnimation_BlockingRollPausesTheGunAndJumpReturnsToIdle()
	{
		Build(new Vector3(0f, 1.1f, 0f));
		// Starting at y 5 turns the first landing into a hard one, which plays the roll.
		hero.transform.position = new Vector3(0f, 5f, 0f);
		// The camera frames the stretch the hero drops, rolls, runs and jumps along.
		HeroScene.Camera.transform.position = new Vector3(8f, 1f, -15f);
		var animation = hero.GetComponent<PlayerAnimation>();
		var enemy = HeroScene.Enemy(new Vector3(16f, 1f, 0f));
		// The hard landing rolls: a blocking clip, and the gun does not fire under it.
		Host.Run(1f);
		Assert.True(model.IsPlaying("RunrollAnimation"));
		Assert.True(animation.Blocking);
		int rounds = HeroScene.ClipAmmo.Count;
		Tap(enemy.transform.position);
		// The roll is blocking, so a tap on the enemy spends no round. After the roll the same tap
		// spends one.
		Assert.Equal(rounds, HeroScene.ClipAmmo.Count);
		Host.Run(1.1f);
		Assert.True(model.IsPlaying("RunidleAnimation"));
		Assert.False(animation.Blocking);
		Tap(enemy.transform.position);
		Assert.Equal(rounds - 1, HeroScene.ClipAmmo.Count);
		// Two fingers far apart at once make the jump.
		Touches(100f, 900f);
		Host.Run(0.3f);
		Assert.True(model.IsPlaying("RunjumpAnimation"));
		Host.Run(0.7f);
		Assert.Equal(PlayerAnimation.PlayerAnimationType.Idle, animation.CurrentAnimation);
		Assert.True(model.IsPlaying("RunidleAnimation"));
	}

	[Fact]
	public void J21_PlayerAnimation_DefaultSetOnAnObjectWokenAfterTheHero()
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		hero = HeroScene.Hero(new Vector3(0f, 5f, 0f));
		var bike = HeroScene.Set(HeroScene.Make("Bike"), HeroScene.Model, "Bike");
		hero.GetComponent<PlayerAnimation>().defaultAnimations = bike;
		hero.active = true;
		// The bike set wakes after the hero, yet the hero's landing still uses its Bike clips.
		bike.gameObject.active = true;
		Host.Run(1f);
		Assert.True(HeroScene.Model.IsPlaying("BikerollAnimation"));
		Assert.True(hero.GetComponent<PlayerAnimation>().Blocking);
	}

	[Fact]
	public void J21_PlayerAnimationChanger_ZoneSwapsTheSet()
	{
		Build(new Vector3(0f, 1.1f, 0f));
		var zone = Zone("BikeZone", new Vector3(2f, 1f, 0f));
		var changer = zone.AddComponent<PlayerAnimationChanger>();
		HeroScene.Set(zone, model, "Bike");
		// Forcing Idle makes the Bike set's idle clip start as soon as the hero enters the zone.
		changer.forceImediateChange = PlayerAnimation.PlayerAnimationType.Idle;
		zone.active = true;
		Host.Run(1f);
		Assert.True(model.IsPlaying("BikeidleAnimation"));
		Assert.False(model.IsPlaying("RunidleAnimation"));
	}

	[Fact]
	public void J21_Footsteps_SoundOnTheFootTimes()
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		hero = HeroScene.Hero(new Vector3(0f, 1.1f, 0f));
		var steps = hero.AddComponent<Footsteps>();
		// Footsteps are tied to the Run set's idle clip on the Model child. The sound plays at the
		// left and right foot times, and four steps fall within 2.1 s.
		steps.footstepAnimations = new[] { HeroScene.Model["RunidleAnimation"].clip };
		steps.leftFootTime = 0.25f;
		steps.rightFootTime = 0.75f;
		steps.footStepSounds = new[] { new AudioClip("Step", 0.1f) };
		steps.animationNodeName = "Model";
		hero.active = true;
		Host.Run(2.1f);
		Assert.Equal(4, hero.audio.oneShots.FindAll(c => c.name == "Step").Count);
	}

	[Fact]
	public void J21_ActionButtonText_JumpWhileRunningRunInCover()
	{
		Build(new Vector3(0f, 1.1f, 0f));
		var zone = Zone("Cover", new Vector3(2f, 1f, 0f));
		var cover = zone.AddComponent<Cover>();
		cover.coverAnimations = HeroScene.Set(zone, model, "Cover");
		zone.active = true;
		// While the cover holds a zone the action button reads Run. Removing that zone turns it
		// back to Jump.
		cover.AddZone();
		Host.Run(1f);
		Assert.Equal("Run", HeroScene.ActionText.text);
		cover.RemoveZone();
		Host.Run(0.1f);
		Assert.Equal("Jump", HeroScene.ActionText.text);
	}
}
