/*
 * Runs a level through a checkpoint and retries from it. Play registers a menu and one level,
 * builds the persistent root in the menu scene and loads the level. The level's SceneLoaded hook
 * rebuilds the whole level, including a second root that has to remove itself. The hero runs right
 * at a constant 5 units per second, past a DropOff flag at x = 3 with night lighting and a
 * Transient flag at x = 6 with dusk. A retry through PersistantCheckpoint.UseCheckpoint brings
 * back the checkpoint's position, the time already played and its lighting.
 */
using UnityEngine;
using Xunit;

/// <summary>J12: a checkpoint the hero runs through becomes the level's start when it is retried from there.</summary>
public class J12_CheckpointTests : GameTest
{
	/// <summary>
	/// Two 10 s lighting clips, checked by their names on the DayNight animation.
	/// </summary>
	readonly AnimationClip dusk = new AnimationClip("Dusk", 10f), night = new AnimationClip("Night", 10f);

	// The persistent root as every scene holds it; a second copy removes itself.
	static void Root()
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistantDataSingleton>();
		root.AddComponent<PersistantCheckpoint>();
		root.active = true;
	}

	static Spawn Flag(string name, float x, Spawn.CheckpointType type, AnimationClip lighting)
	{
		// A trigger box on the ground line at x, set up before activation so Spawn wakes with its
		// parameters.
		var go = Inactive(name);
		go.transform.position = new Vector3(x, 0f, 0f);
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		var spawn = go.AddComponent<Spawn>();
		spawn.spawnParameters.checkpointType = type;
		spawn.spawnParameters.usePlayerPosition = false;
		spawn.spawnParameters.dayNightLightingAnimation = lighting;
		go.active = true;
		return spawn;
	}

	// The level: UI with its info message and retry, timer, lighting, start node with the hero, and two flags.
	void Level()
	{
		Root();
		var ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<MissionControl>();
		var info = Inactive("InfoMessage", ui.transform);
		var message = info.AddComponent<InfoMessage>();
		info.AddComponent<Animation>();
		message.slideOnOff = info.AddComponent<SlideOnOff>();
		message.slideOnOff.slideOn = new AnimationClip("SlideOn", 0.5f);
		message.slideOnOff.slideOff = new AnimationClip("SlideOff", 0.5f);
		info.animation.AddClip(message.slideOnOff.slideOn, "SlideOn");
		info.animation.AddClip(message.slideOnOff.slideOff, "SlideOff");
		message.backgroundRenderer = info.AddComponent<MeshRenderer>();
		// The empty text mesh becomes the message's live text; the "CHECKPOINT" mesh is its only
		// cached message.
		foreach (string text in new[] { "", "CHECKPOINT" })
		{
			var mesh = Inactive("Text" + text, info.transform);
			mesh.AddComponent<MeshRenderer>();
			mesh.AddComponent<TextMesh>().text = text;
			if (text == "") message.textObject = mesh.GetComponent<TextMesh>();
			else message.cachedMessages = new[] { mesh.GetComponent<TextMesh>() };
		}
		ui.SetActiveRecursively(true);

		// Tagged Timer so Find<Timer>("Timer") reaches it by tag.
		Inactive("Timer", null, "Timer").AddComponent<Timer>().gameObject.active = true;
		var sky = Inactive("DayNight");
		sky.AddComponent<Animation>().AddClip(dusk, "Dusk");
		sky.animation.AddClip(night, "Night");
		sky.AddComponent<DayNightCycle>().defaultLightingAnimation = dusk;
		sky.active = true;
		// Tagged objects the level looks for, with no components of their own here.
		Inactive("CameraFollow", null, "CameraFollowPlayer").active = true;
		Inactive("CameraMovement", null, "CameraMovement").active = true;
		Inactive("Chopper", null, "DropOffChopper").active = true;

		var start = Inactive("Start");
		var hero = Inactive("Hero", start.transform, "Player");
		hero.AddComponent<Rigidbody>().useGravity = false;
		hero.AddComponent<BoxCollider>();
		var movement = hero.AddComponent<PlayerMovement>();
		movement.charlieAimNode = Inactive("CharlieAimNode", hero.transform).transform;
		// A flat curve gives speed 5 over the whole 0 to 10 range.
		movement.speedCurve = AnimationCurve.Linear(0f, 5f, 10f, 5f);
		start.SetActiveRecursively(true);

		var flag = Flag("Checkpoint", 3f, Spawn.CheckpointType.DropOff, night);
		var checkpoint = flag.gameObject.AddComponent<Checkpoint>();
		checkpoint.animationNode = flag.gameObject.AddComponent<Animation>();
		checkpoint.spawnAnimation = new AnimationClip("FlagUp", 1f);
		checkpoint.animationNode.AddClip(checkpoint.spawnAnimation, "FlagUp");
		flag.gameObject.AddComponent<AudioSource>().clip = new AudioClip("Ding", 1f);
		Flag("Bridge", 6f, Spawn.CheckpointType.Transient, dusk);

		// The retry button's listeners, as the pause menu holds them.
		var retry = Inactive("RetryFromCheckpoint", ui.transform).AddComponent<InvokerComponent>();
		// UseCheckpoint is listed before Retry, so the checkpoint is marked before the level
		// reloads.
		retry.invoker.listeners = new[] {
			new Invoker.Listener { target = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantCheckpoint>(), methodName = "UseCheckpoint" },
			new Invoker.Listener { target = ui.GetComponent<MissionControl>(), methodName = "Retry" } };
		retry.gameObject.active = true;
	}

	static T Find<T>(string tagOrName) where T : Component
	{
		// Looks up by tag first and falls back to the object name when no object has that tag.
		var go = GameObject.FindWithTag(tagOrName) ?? GameObject.Find(tagOrName);
		return go.GetComponentInChildren<T>();
	}

	void Play()
	{
		Host.Scenes = new[] { "Menu", "Jungle01" };
		// Only scene 1 is a level; loading the menu at 0 builds nothing.
		Host.SceneLoaded = i => { if (i == 1) Level(); };
		Root();
		Application.LoadLevel(1);
		Host.Frame();
	}

	[Fact]
	public void J12_Checkpoints_RetryStartsAtTheCheckpointWithTheOldTimeAndLighting()
	{
		Play();
		Host.Run(0.5f);
		var flag = GameObject.Find("Checkpoint");
		// The flag's raise animation and its ding have started by 0.5 s.
		Assert.Equal(1f, flag.animation["FlagUp"].speed);
		Assert.True(flag.audio.isPlaying);
		Host.Run(0.3f);
		Assert.True(GameObject.Find("TextCHECKPOINT").renderer.enabled);
		Assert.True(GameObject.Find("InfoMessage").animation.IsPlaying("SlideOn"));

		Host.Run(1f);
		float played = Find<Timer>("Timer").time;
		// A frame after the retry, the reloaded level's start node sits at the checkpoint and the
		// timer starts from the time already played.
		Find<InvokerComponent>("RetryFromCheckpoint").SendMessage("Fire");
		Host.Frame();
		Assert.Equal(new Vector3(3f, 0f, 0f), GameObject.Find("Start").transform.position);
		Assert.Equal(played, Find<Timer>("Timer").startTime);
		Host.Frame();
		// The lighting switches one frame later; exactly one DayNightCycle and one
		// PersistantCheckpoint remain, so the duplicate root has removed itself.
		Assert.True(Find<DayNightCycle>("DayNight").animation.IsPlaying("Night"));
		Assert.Single(Object.FindObjectsOfType(typeof(DayNightCycle)));
		Assert.Single(Object.FindObjectsOfType(typeof(PersistantCheckpoint)));
	}

	[Fact]
	public void J12_Checkpoints_TransientFlagsMoveOnlyTheLocalRespawnAndACheckpointIsUsedOnce()
	{
		Play();
		Host.Run(1.5f);
		// At 1.5 s the hero has passed x = 6. The transient flag moves only the hero's
		// spawnLocation, while the retry still starts at the DropOff flag's x = 3.
		Assert.Equal(new Vector3(6f, 0f, 0f), Find<PlayerMovement>("Player").spawnLocation);
		Find<InvokerComponent>("RetryFromCheckpoint").SendMessage("Fire");
		Host.Frame();
		Assert.Equal(new Vector3(3f, 0f, 0f), GameObject.Find("Start").transform.position);

		// A plain retry, or one without a flag reached since the last load, starts at the level's own start.
		Find<MissionControl>("UIManager").Retry();
		Host.Frame();
		Assert.Equal(Vector3.zero, GameObject.Find("Start").transform.position);
		Find<InvokerComponent>("RetryFromCheckpoint").SendMessage("Fire");
		Host.Frame();
		Assert.Equal(Vector3.zero, GameObject.Find("Start").transform.position);
		Assert.True(Find<DayNightCycle>("DayNight").animation.IsPlaying("Dusk"));

		// The menu has no timer; its load goes through without an error.
		Application.LoadLevel(0);
		Host.Frame();
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error"));
	}
}
