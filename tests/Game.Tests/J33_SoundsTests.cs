/*
 * Drives scene scripts through a test host and checks which sounds and animations they start, and
 * when. Each test builds objects with Inactive, adds and sets up components, then sets active, so
 * every component has its settings before it first runs. Host.Run advances simulated seconds and
 * Host.Frame advances one frame. The first test moves a hero into a trigger zone and then a solid
 * bamboo, timing each assert to when the hero arrives. The second puts a statue in a camera's view
 * and checks its clips and sounds against the waits and intervals it sets.
 */
using UnityEngine;
using Xunit;

/// <summary>A light hero: runs at its speed each physics step, as the hero's movement does.</summary>
public class HeroRunner : MonoBehaviour
{
	public Vector3 speed;
	/// <summary>
	/// The velocity is overwritten every physics step, so the hero keeps 5 units a second in x, and
	/// the arrival times below follow from distance alone.
	/// </summary>
	void FixedUpdate() { rigidbody.velocity = speed; }
}

/// <summary>J33: sounds on their events, random idle animations, the bamboo that bends.</summary>
public class J33_SoundsTests : GameTest
{
	static AudioSource Speaker(GameObject go)
	{
		var source = go.AddComponent<AudioSource>();
		// With playOnAwake off, activating the object plays nothing, so oneShots records only what
		// the components under test play.
		source.playOnAwake = false;
		return source;
	}

	static Animation Clips(GameObject go, params AnimationClip[] clips)
	{
		var anim = go.AddComponent<Animation>();
		// Each clip is registered under its own name, which is the name IsPlaying("Bend") and the
		// like look up.
		foreach (var c in clips) anim.AddClip(c, c.name);
		return anim;
	}

	static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger)
	{
		var go = Inactive(name);
		go.transform.position = at;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	[Fact]
	public void J33_Sounds_HeroRunsThroughTriggerSoundsAndBendsBamboo()
	{
		var hero = Box("Hero", Vector3.zero, Vector3.one, false);
		hero.tag = "Player";
		var body = hero.AddComponent<Rigidbody>();
		body.useGravity = false;
		hero.active = true;
		var radio = Inactive("Radio", null, "Radio");
		var radioAudio = Speaker(radio);
		radio.active = true;

		var rustle = new AudioClip("Rustle", 1f);
		var thud = new AudioClip("Thud", 0.5f);
		var zone = Box("Bushes", new Vector3(3f, 0f, 0f), new Vector3(1f, 2f, 2f), true);
		var enter = zone.AddComponent<PlaySoundOnEnter>();
		enter.sound = rustle;
		enter.audioTag = "Radio";
		var zoneAudio = Speaker(zone);
		zone.AddComponent<ImpactSound>().impactSound = thud;
		zone.active = true;

		var bend = new AnimationClip("Bend", 0.5f);
		var release = new AnimationClip("Release", 0.5f);
		var bamboo = Box("Bamboo", new Vector3(8f, 0f, 0f), new Vector3(1f, 4f, 1f), false);
		var flex = bamboo.AddComponent<BambooFlex>();
		flex.animationNode = Clips(bamboo, bend, release);
		flex.collisionEnterAnimation = bend;
		flex.CollisionExitAnimation = release;
		var creak = bamboo.AddComponent<PlaySoundOnEnter>();
		creak.sound = thud;
		creak.audioTag = "Wind";
		var bambooAudio = Speaker(bamboo);
		bamboo.active = true;

		hero.AddComponent<HeroRunner>().speed = new Vector3(5f, 0f, 0f);
		// The hero's 1-unit box has its front at 0.5 + 5t and reaches the bushes' near face at 2.5
		// when t = 0.4, so nothing has sounded after 0.3 seconds and it has entered by 0.6.
		Host.Run(0.3f);
		Assert.Empty(radioAudio.oneShots);
		Host.Run(0.3f);
		Assert.Equal(new[] { rustle }, radioAudio.oneShots);
		// The bushes are a trigger, so the hero passes through them; the rustle lands on the
		// Radio-tagged speaker and the thud on the zone's own.
		Assert.Equal(new[] { thud }, zoneAudio.oneShots);
		Assert.False(flex.animationNode.isPlaying);

		// By 1.5 seconds the front has reached 7.5, the bamboo's near face, at t = 1.4, so the
		// bend has begun and its 0.5 seconds have not yet run out.
		Host.Run(0.9f);
		Assert.True(flex.animationNode.IsPlaying("Bend"));
		Assert.Equal(new[] { rustle }, radioAudio.oneShots);
		// With nothing tagged as its tag, the stem sounds from its own speaker.
		Assert.Equal(new[] { thud }, bambooAudio.oneShots);
		// Stopped against the stem, the hero lets it go once the bend has played.
		Host.Run(0.7f);
		// At 2.2 seconds the bend, begun at about 1.4, is over and Release plays in its place.
		Assert.True(flex.animationNode.IsPlaying("Release"));
		Assert.False(flex.animationNode.IsPlaying("Bend"));
	}

	[Fact]
	public void J33_Sounds_IdleStatuePlaysClipsAfterWaitsAndSoundsOnEvents()
	{
		var cam = Inactive("Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.active = true;

		var wave = new AnimationClip("Wave", 0.5f);
		var look = new AnimationClip("Look", 0.5f);
		var hello = new AudioClip("Hello", 0.3f);
		var ouch = new AudioClip("Ouch", 0.3f);
		var hum = new AudioClip("Hum", 0.2f);

		var statue = Inactive("Statue", null, "Statue");
		var idle = statue.AddComponent<PlayAnimationsRandomly>();
		Clips(statue, wave, look);
		// Equal min and max waits fix the idle wait at exactly 1 second, so the random timing is
		// predictable.
		idle.minWait = idle.MaxWait = 1f;
		idle.randomAnimations = new[] { wave };
		idle.mainRenderer = statue.AddComponent<MeshRenderer>();
		var start = statue.AddComponent<PlayRandomAnimation>();
		start.targetTag = "Statue";
		start.startAnimations = new[] { look };
		statue.active = true;

		var voice = Inactive("Voice", statue.transform);
		var audio = Speaker(voice);
		audio.clip = hello;
		voice.AddComponent<PlaySoundWhenVisible>();
		var pitch = voice.AddComponent<RandomPitch>();
		pitch.minPitch = 0.5f;
		pitch.maxPitch = 0.7f;
		var hurt = voice.AddComponent<PlaySingleRandomSound>();
		hurt.hitSounds = new[] { ouch };
		var chatter = voice.AddComponent<PlaySoundsRandomly>();
		chatter.minWait = chatter.MaxWait = 2f;
		chatter.randomSounds = new[] { hum };
		var timed = voice.AddComponent<PlaySound>();
		timed.clip = hello;
		timed.intervals = new[] { 0.5f };
		statue.AddComponent<SendOnVisibleMessages>().target = voice;
		voice.active = true;

		Host.Frame();
		// One frame is enough for the start animation Look, the first Hello, and a pitch drawn
		// between 0.5 and 0.7.
		Assert.True(statue.animation.IsPlaying("Look"));
		Assert.Equal(new[] { hello }, audio.oneShots);
		Assert.InRange(audio.pitch, 0.5f, 0.7f);
		Host.Run(0.6f);
		// At 0.6 seconds the 0.5-second interval has given a second Hello, but the 1-second idle
		// wait has not run out.
		Assert.Equal(new[] { hello, hello }, audio.oneShots);
		Assert.False(statue.animation.IsPlaying("Wave"));
		Host.Run(0.5f);
		// At 1.1 seconds the idle wait is over and Wave, the only random animation, plays.
		Assert.True(statue.animation.IsPlaying("Wave"));

		voice.SendMessage("DamageHealth");
		// The single hit sound replaces the speaker's clip and starts playing at once.
		Assert.Equal(ouch, audio.clip);
		Assert.True(audio.isPlaying);
		Host.Run(1f);
		// By 2.1 seconds the fixed 2-second chatter wait has passed, so Hum is the latest
		// one-shot.
		Assert.Equal(hum, audio.oneShots[audio.oneShots.Count - 1]);
	}
}
