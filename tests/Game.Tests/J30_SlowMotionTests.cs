/*
 * Checks time scaling with a "UIManager"-tagged object holding PauseGameControl,
 * SlowTimeController and DeltaRealtimeUpdater, which Managers builds at the start of each test.
 * Time scale is driven by a SlowTimeZone the hero runs into, a dramatic CharlieDeath and a
 * DramaticSlowTime set piece. Clips advanced by RealtimeAnimation are compared against real time
 * and scaled time, including while paused. Time.timeScale, fixedDeltaTime and realtimeSinceStartup
 * are global, so each assertion reads them right after the frames that set them.
 */
using UnityEngine;
using Xunit;

/// <summary>J30: slow motion from zones and deaths, not while paused; pitch follows; real-time clips.</summary>
public class J30_SlowMotionTests : GameTest
{
	GameObject ui;

	void Managers()
	{
		ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<PauseGameControl>();
		ui.AddComponent<SlowTimeController>();
		ui.AddComponent<DeltaRealtimeUpdater>();
		ui.active = true;
	}

	/// <summary>
	/// Builds an active object carrying one component of type T, tagged only when a tag is given.
	/// </summary>
	static GameObject With<T>(string name, string tag = null) where T : Component
	{
		var go = Inactive(name, null, tag);
		go.AddComponent<T>();
		go.active = true;
		return go;
	}

	[Fact]
	public void J30_SlowMotion_ZoneBlendsTimeDownAndBackNotWhilePaused()
	{
		Managers();
		var music = Inactive("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<ChangePitchWithTimeScale>();
		music.active = true;
		var zone = Inactive("SlowZone");
		zone.transform.position = new Vector3(3f, 0f, 0f);
		var box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		zone.AddComponent<SlowTimeZone>();
		zone.active = true;
		var hero = Inactive("Hero", null, "Player");
		hero.AddComponent<BoxCollider>();
		hero.AddComponent<Rigidbody>().useGravity = false;
		var run = hero.AddComponent<HeroRunner>();
		run.speed = new Vector3(5f, 0f, 0f);
		hero.active = true;

		// Moving at 5 units per second from x 0, the hero is in the zone at x 3 within the 0.45 s
		// run, so time is already slowing when it stops.
		Host.Run(0.45f);
		run.speed = Vector3.zero;
		Assert.True(Time.timeScale < 1f);
		Host.Run(1.5f);
		Assert.Equal(0.2f, Time.timeScale);
		// At scale 0.2, the fixed step is 0.02 × 0.2 = 0.004; it is back to 0.02 at scale 1.
		Assert.Equal(0.004f, Time.fixedDeltaTime, 5);
		Assert.Equal(0.2f, music.audio.pitch, 3);

		ui.SendMessage("Pause");
		Host.Run(0.5f);
		// Pausing drops the scale to 0 but leaves the music pitch at 0.2, and unpausing restores
		// the slow scale of 0.2 rather than 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0.2f, music.audio.pitch, 3);
		ui.SendMessage("Unpause");
		Assert.Equal(0.2f, Time.timeScale);

		run.speed = new Vector3(5f, 0f, 0f);
		// Running on carries the hero out of the zone, and scale, fixed step and pitch all return
		// to normal.
		Host.Run(2.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
		Assert.Equal(1f, music.audio.pitch, 3);
	}

	// Runs frames for that much real time; the lowest time scale seen.
	static float Lowest(float seconds)
	{
		float lowest = Time.timeScale;
		// The loop stops once within 1 ms of the real-time end. The lowest scale is updated after
		// every frame, starting from the scale before the first frame.
		for (float end = Time.realtimeSinceStartup + seconds; Time.realtimeSinceStartup < end - 0.001f; lowest = Mathf.Min(lowest, Time.timeScale)) Host.Frame();
		return lowest;
	}

	[Fact]
	public void J30_SlowMotion_DramaticDeathAndSetPieceSlowTimeThenSpeedBack()
	{
		Managers();
		With<StatCounter>("Bodies", "BodyCounter");
		With<Camera>("Camera", "MainCamera").transform.position = new Vector3(0f, 0f, -10f);
		With<Animation>("CameraMovement", "CameraMovement");
		var focus = With<TempFocus>("Focus", "TempFocus");
		focus.transform.position = new Vector3(0f, 5f, -10f);
		var enemy = Inactive("Charlie");
		var death = enemy.AddComponent<CharlieDeath>();
		death.rigidbodyNode = enemy.AddComponent<Rigidbody>();
		death.rigidbodyNode.isKinematic = true;
		death.dramaticDeath = true;
		death.dramaticSlowTime = 0.3f;
		death.layerChangeObjects = new GameObject[0];
		death.deactivateScripts = new Behaviour[0];
		enemy.active = true;
		Host.Frame();

		enemy.SendMessage("OnKill");
		// Within half a second of OnKill the scale bottoms out at 0.35, and the TempFocus object
		// has turned.
		Assert.Equal(0.35f, Lowest(0.5f), 4);
		Assert.NotEqual(Quaternion.identity, focus.transform.rotation);
		Host.Run(4f);
		Assert.Equal(1f, Time.timeScale);

		var setPiece = Inactive("SetPiece");
		var drama = setPiece.AddComponent<DramaticSlowTime>();
		drama.focusObjects = new[] { enemy };
		drama.delay = 0.5f;
		setPiece.active = true;
		Assert.Equal(1f, Lowest(0.4f));
		// With delay 0.5, nothing slows in the first 0.4 s, and within the next second the scale
		// reaches 0.35.
		Assert.Equal(0.35f, Lowest(1f), 4);
		Host.Run(4f);
		Assert.Equal(1f, Time.timeScale);
	}

	static GameObject Clip(string name, bool realTime, bool globalSync)
	{
		// The clip is 100 s long with localPosition.x equal to clip time, so an object's x reads
		// how far its clip has been played.
		var clip = new AnimationClip(name, 100f);
		clip.wrapMode = WrapMode.Loop;
		clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, 100f, 100f));
		var go = Inactive(name);
		go.AddComponent<Animation>().clip = clip;
		var realtime = go.AddComponent<RealtimeAnimation>();
		realtime.realTimeAnimation = realTime;
		realtime.globalSync = globalSync;
		go.active = true;
		return go;
	}

	[Fact]
	public void J30_SlowMotion_RealtimeClipsRunWhilePausedAndPhysicsFollowsFrames()
	{
		Managers();
		var real = Clip("Real", true, false);
		var realSync = Clip("RealSync", true, true);
		var scaled = Clip("Scaled", false, false);
		var scaledSync = Clip("ScaledSync", false, true);
		// The same modes with their clip listed by name.
		var listed = new[] { Clip("RealSyncListed", true, true), Clip("ScaledListed", false, false) };
		foreach (var go in listed)
			go.GetComponent<RealtimeAnimation>().specificAnimations = new[] { go.animation.clip };
		Host.Run(0.5f);
		ui.SendMessage("Pause");
		Host.Run(1f);
		// After 0.5 s of play and 1 s of pause, real-time clips are at 1.5, while scaled clips
		// hold at 0.5. The synced real-time clips match realtimeSinceStartup.
		Assert.Equal(1.5f, real.transform.position.x, 1);
		Assert.Equal(Time.realtimeSinceStartup, realSync.transform.position.x, 1);
		Assert.Equal(0.5f, scaled.transform.position.x, 1);
		Assert.Equal(0.5f, scaledSync.transform.position.x, 1);
		Assert.Equal(Time.realtimeSinceStartup, listed[0].transform.position.x, 1);
		Assert.Equal(0.5f, listed[1].transform.position.x, 1);

		ui.SendMessage("Unpause");
		With<PhysicsUpdate>("Physics");
		// Run with a 1/30 s step. PhysicsUpdate makes the fixed step follow the frame step, and
		// one more second brings real clips to about 2.5 and scaled ones to about 1.5.
		Host.Run(1f, 1f / 30f);
		Assert.InRange(real.transform.position.x, 2.4f, 2.55f);
		Assert.InRange(scaled.transform.position.x, 1.4f, 1.55f);
		Assert.InRange(listed[1].transform.position.x, 1.4f, 1.55f);
		Assert.Equal(Time.time, scaledSync.transform.position.x, 1);
		Assert.Equal(1f / 30f, Time.fixedDeltaTime, 4);
	}
}
