/*
 * Exercises set-piece scripts under simulated physics: a triggered boulder chase driven by
 * animation curves, SpawnObject in each of its spawn modes, and water that slows and splashes a
 * falling body. Box builds an object with a sized box collider plus the requested component. Body
 * adds an active unit box with a rigidbody and a starting velocity. Spawned copies land in the
 * "DynamicBin" object that the constructor activates, and Spawned counts them there by their
 * "(Clone)" name.
 */
using UnityEngine;
using Xunit;

public class J28_SetPieceTests : GameTest
{
	GameObject bin;

	public J28_SetPieceTests()
	{
		bin = Inactive("Bin", null, "DynamicBin");
		bin.active = true;
	}

	/// <summary>
	/// Passing Transform as T just returns the collider object, since every GameObject already has
	/// one.
	/// </summary>
	static T Box<T>(string name, Vector3 position, Vector3 size, bool trigger) where T : Component
	{
		var go = Inactive(name);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go.AddComponent<T>();
	}

	static Rigidbody Body(string name, Vector3 position, Vector3 velocity)
	{
		var body = Box<Rigidbody>(name, position, Vector3.one, false);
		body.gameObject.active = true;
		body.velocity = velocity;
		return body;
	}

	static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		go.transform.parent = Inactive("Prefabs").transform;
		return go;
	}

	/// <summary>
	/// Several spawners may sit on the same object, each with its own mode, prefab and delay, as
	/// the crate below shows.
	/// </summary>
	static SpawnObject Spawner(GameObject on, SpawnObject.SpawnOn when, GameObject prefab, float delay = 0f)
	{
		var spawn = on.AddComponent<SpawnObject>();
		spawn.spawnOn = when;
		spawn.spawnObject = prefab;
		spawn.delay = delay;
		return spawn;
	}

	int Spawned(string name)
	{
		int n = 0;
		for (int i = 0; i < bin.transform.childCount; i++) if (bin.transform.GetChild(i).name == name + "(Clone)") n++;
		return n;
	}

	[Fact]
	public void SetPiece_TheBoulderChaseStartsOnItsTriggerRollsOnItsCurveAndStopsAtTheCharlieTrigger()
	{
		var chase = Inactive("BoulderChase");
		// The chase clip lets the boulder go: it rolls and falls under physics from half a second on.
		var clip = new AnimationClip("Chase", 1f);
		// Both curves switch between 0.5 s and 0.6 s of the clip: rolling goes from 0 to 1 and
		// isKinematic goes from 1 to 0.
		clip.SetCurve("Boulder", typeof(BoulderRoll), "rolling", AnimationCurve.Linear(0.5f, 0f, 0.6f, 1f));
		clip.SetCurve("Boulder", typeof(Rigidbody), "isKinematic", AnimationCurve.Linear(0.5f, 1f, 0.6f, 0f));
		Box<Transform>("Ground", new Vector3(0f, -1f, 0f), new Vector3(40f, 1f, 5f), false).gameObject.active = true;
		chase.AddComponent<Animation>().clip = clip;
		var piece = chase.AddComponent<BoulderChaseSetPiece>();
		piece.boulder = Inactive("Boulder", chase.transform);
		piece.boulder.transform.localPosition = new Vector3(4f, 0f, 0f);
		piece.boulder.AddComponent<SphereCollider>();
		piece.boulder.AddComponent<Rigidbody>();
		piece.boulder.AddComponent<AudioSource>().clip = new AudioClip("Rumble", 5f);
		var roll = piece.boulder.AddComponent<BoulderRoll>();
		var stop = Box<Transform>("Stop", new Vector3(10f, 0f, 0f), Vector3.one, true).gameObject;
		stop.layer = LayerMask.NameToLayer("CharlieTrigger");
		stop.active = true;
		// The trigger sits at height 20, away from the ground and the boulder. The gravity-free
		// runner starting at x -2 and moving at 5 units per second reaches its box well inside the
		// first 0.6 s.
		var trigger = Box<SetPieceTrigger>("Trigger", new Vector3(0f, 20f, 0f), Vector3.one, true);
		trigger.setPieces = new[] { chase };
		chase.active = true;
		trigger.gameObject.active = true;
		// Activating the chase while a trigger lists it leaves the chase switched off until the
		// trigger is entered.
		Assert.False(chase.activeSelf);

		var runner = Body("Runner", new Vector3(-2f, 20f, 0f), new Vector3(5f, 0f, 0f));
		runner.useGravity = false;
		Host.Run(0.6f);
		Assert.True(chase.activeSelf && chase.animation.IsPlaying("Chase"));
		// The chase has only just started, so its clip time is still below 0.5 s: the boulder is
		// still kinematic and not rolling.
		Assert.True(piece.boulder.rigidbody.isKinematic);
		Assert.False(roll.rolling);
		Host.Run(1f);
		Assert.True(roll.rolling && piece.boulder.audio.isPlaying);
		Assert.Equal(5f, piece.boulder.rigidbody.velocity.x, 2);
		Host.Run(2.5f);
		// Once the boulder has passed the CharlieTrigger box at x 10, both the rolling and the
		// rumble have stopped.
		Assert.False(roll.rolling || piece.boulder.audio.isPlaying);
		Assert.True(piece.boulder.transform.position.x > 10f);
	}

	[Fact]
	public void SpawnObject_SpawnsOnStartTimeoutTriggerCollisionShotAndDeath()
	{
		GameObject a = Prefab("OnStart"), b = Prefab("OnTimeout"), c = Prefab("OnTrigger"), d = Prefab("OnCollision"), e = Prefab("OnShot"),
			f = Prefab("OnDeath"), g = Prefab("OnDeathTimeout");
		var ground = Box<Transform>("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 5f), false).gameObject;
		ground.active = true;
		var gate = Box<Transform>("Gate", new Vector3(0f, 3f, 0f), new Vector3(4f, 0.5f, 4f), true).gameObject;
		Spawner(gate, SpawnObject.SpawnOn.Trigger, c);
		gate.active = true;
		var crate = Inactive("Crate");
		Spawner(crate, SpawnObject.SpawnOn.Start, a);
		Spawner(crate, SpawnObject.SpawnOn.Timeout, b, 0.5f);
		Spawner(crate, SpawnObject.SpawnOn.OnShot, e);
		Spawner(crate, SpawnObject.SpawnOn.Death, f);
		Spawner(crate, SpawnObject.SpawnOn.DeathTimeout, g, 0.5f);
		var health = crate.AddComponent<Health>();
		health.startingHealth = 2;
		health.deathOption = Health.DeathOptions.Destroy;
		health.deathDelayAddition = 1f;
		var listener = Inactive("Listener");
		Spawner(listener, SpawnObject.SpawnOn.Collision, d);
		listener.active = true;
		crate.AddComponent<PassOnCollisionMessage>().listeners = new[] { listener };
		crate.AddComponent<LinkedDestroy>().objectsToDestroy = new[] { listener };
		crate.transform.position = new Vector3(0f, 6f, 0f);
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>();
		crate.active = true;

		// After the first frame only the Start spawner has fired.
		Host.Frame();
		Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { Spawned("OnStart"), Spawned("OnTimeout"), Spawned("OnTrigger"), Spawned("OnCollision") });
		Host.Run(1.5f);
		// By 1.5 s the 0.5 s timeout has fired. The falling crate has also passed the trigger gate
		// at y 3 and hit the ground, and PassOnCollisionMessage handed that collision to the
		// listener's spawner.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Spawned("OnStart"), Spawned("OnTimeout"), Spawned("OnTrigger"), Spawned("OnCollision") });

		crate.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		// With startingHealth 2, the first hit spawns only the shot effect. The second hit spawns
		// another shot effect plus the death effect, and DeathTimeout follows 0.5 s later.
		Assert.Equal(new[] { 1, 0, 0 }, new[] { Spawned("OnShot"), Spawned("OnDeath"), Spawned("OnDeathTimeout") });
		crate.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		Assert.Equal(new[] { 2, 1, 0 }, new[] { Spawned("OnShot"), Spawned("OnDeath"), Spawned("OnDeathTimeout") });
		Host.Run(0.6f);
		Assert.Equal(1, Spawned("OnDeathTimeout"));
		// deathDelayAddition 1 keeps the crate alive 0.6 s after death. By 1.1 s it is destroyed,
		// and LinkedDestroy has taken the listener with it.
		Assert.False(crate == null || listener == null);
		Host.Run(0.5f);
		Assert.True(crate == null && listener == null);
	}

	[Fact]
	public void Water_SlowsAndSplashesABodyFallingIn()
	{
		var water = Box<WaterSplashOnContact>("Water", Vector3.zero, new Vector3(20f, 6f, 5f), true);
		// Height 6 centred at -3 puts the water between y -6 and 0, so the surface is at y 0,
		// where the splash is asserted to appear.
		water.GetComponent<BoxCollider>().center = new Vector3(0f, -3f, 0f);
		water.splashEffect = Prefab("Splash");
		water.rippleEffect = Prefab("Ripple");
		water.gameObject.active = true;
		var body = Body("Crate", new Vector3(0f, 1f, 0f), new Vector3(0f, -8f, 0f));
		Host.Run(0.1f);
		Assert.Equal(3f, body.drag);
		Assert.True(body.velocity.y > -6f);
		Assert.Equal(1, Spawned("Splash"));
		Assert.Equal(0f, bin.transform.GetChild(0).position.y);
		Host.Run(3f);
		// After 3 s the body floats between y -0.5 and 0, just below the surface.
		Assert.InRange(body.position.y, -0.5f, 0f);
		// Bobbing slowly at the surface, it ripples.
		Assert.True(Spawned("Ripple") > 0);
	}
}
