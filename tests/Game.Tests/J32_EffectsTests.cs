/*
 * Covers effect helpers driven by Host. Blinkers are taken from a pool and blink through an
 * animation curve. EffectsChoreograph spawns a pooled particle prefab at timed points. A
 * RayCastShadow blob lies under a thrown body, alongside SleepOnStart and RenderQueueSorter, and
 * EmitOnce clamps burst speeds. Prefab parents templates under "Prefabs", and Bin activates the
 * "DynamicBin" object that spawned and recycled effects go into.
 */
using UnityEngine;
using Xunit;

/// <summary>J32: blinks, particle bursts in a choreographed sequence, pooling, the blob shadow.</summary>
public class J32_EffectsTests : GameTest
{
	static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		go.transform.parent = Inactive("Prefabs").transform;
		return go;
	}

	static GameObject Bin()
	{
		var bin = Inactive("Bin", null, "DynamicBin");
		bin.active = true;
		return bin;
	}

	/// <summary>
	/// A renderer on a new child. The decal child of the mesh shows whether blinking reaches
	/// children.
	/// </summary>
	static Renderer Body(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<MeshRenderer>();
	}

	[Fact]
	public void J32_Effects_BlinkTogglesTargetsThroughCurveAndBlinkerGoesBackToPool()
	{
		Bin();
		var clip = new AnimationClip("Blink", 1f);
		// targetsEnabled is 0 at 0 s, 1 at 0.25 s, 0 at 0.5 s and 1 from 0.75 s on. The samples at
		// 0.1, 0.3, 0.5 and 1.1 s read off, on, off and on.
		clip.SetCurve("", typeof(Blinker), "targetsEnabled", new AnimationCurve(
			new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, 1f), new Keyframe(1f, 1f)));
		var blinker = Prefab("Blinker");
		blinker.AddComponent<Animation>().AddClip(clip, "Blink");
		blinker.AddComponent<Blinker>().blinkChildren = false;

		var crate = Inactive("Crate");
		var target = Body("Mesh", crate.transform);
		var child = Body("Decal", target.transform);
		var blink = crate.AddComponent<BlinkerParameters>();
		blink.animationClip = clip;
		blink.blinker = blinker;
		blink.targets = new[] { target };
		blink.startBlinkWhen = BlinkerParameters.BlinkEvent.OnShot;
		blink.multiBlink = true;
		crate.active = true;
		Host.Frame();

		// DamageHealth sent without parameters serves as the shot event that OnShot blinking waits
		// for.
		crate.SendMessage("DamageHealth");
		Host.Run(0.1f);
		Assert.False(target.enabled);
		// blinkChildren is false, so the decal under the target stays enabled while the target
		// blinks.
		Assert.True(child.enabled);
		Host.Run(0.2f);
		Assert.True(target.enabled);
		Host.Run(0.2f);
		Assert.False(target.enabled);
		Host.Run(0.6f);
		Assert.True(target.enabled);
		Blinker used = Object.FindObjectOfType(typeof(Blinker)) as Blinker;
		// Once the clip has ended, no active Blinker remains in the scene: the blinker has gone
		// back to the pool.
		Assert.Null(used);

		// A second blink takes the same blinker back out of the pool.
		crate.SendMessage("DamageHealth");
		Host.Run(0.1f);
		Assert.False(target.enabled);
		used = (Blinker)Object.FindObjectOfType(typeof(Blinker));
		// The second blink reuses the pooled object, so the bin holds one child, the same one that
		// is blinking.
		Assert.Equal(1, GameObject.FindWithTag("DynamicBin").transform.childCount);
		Assert.Same(used.gameObject, GameObject.FindWithTag("DynamicBin").transform.GetChild(0).gameObject);
	}

	[Fact]
	public void J32_Effects_ChoreographBurstsEffectsInTurnAndPoolRecyclesThem()
	{
		var bin = Bin();
		var spark = Prefab("Spark");
		var emitter = spark.AddComponent<ParticleEmitter>();
		emitter.minEmission = 5f;
		emitter.maxEmission = 10f;
		// Each burst emits 5 to 10 particles that live 0.5 s.
		emitter.minEnergy = emitter.maxEnergy = 0.5f;
		spark.AddComponent<EmitOnce>().emitOnEnable = false;
		spark.AddComponent<RecycleAfter>();
		spark.AddComponent<AudioSource>();

		var show = Inactive("Show");
		var a = new GameObject("A").transform;
		a.position = new Vector3(1f, 0f, 0f);
		var b = new GameObject("B").transform;
		b.position = new Vector3(5f, 0f, 0f);
		var choreograph = show.AddComponent<EffectsChoreograph>();
		choreograph.choreographedEffects = new[] {
			new EffectsChoreograph.ChoreographedEffect { spawn = a, delay = 0.2f, effect = spark },
			new EffectsChoreograph.ChoreographedEffect { spawn = b, delay = 1f, effect = spark } };
		show.active = true;

		Host.Run(0.1f);
		Assert.Equal(0, bin.transform.childCount);
		Host.Run(0.2f);
		var fx = bin.transform.GetChild(0).gameObject;
		var particles = fx.GetComponent<ParticleEmitter>();
		Assert.InRange(particles.particleCount, 5, 10);
		Assert.False(particles.emit);
		// At 0.1 s nothing has spawned. By 0.3 s the 0.2 s entry has burst once at A, and the
		// emitter is not left emitting.
		Assert.Equal(a.position, fx.transform.position);
		Host.Run(0.5f);
		// By 0.8 s the particles have expired, and RecycleAfter has deactivated the effect.
		Assert.False(fx.activeSelf);
		Assert.Equal(0, particles.particleCount);

		Host.Run(0.5f);
		Assert.True(fx.activeSelf);
		Assert.Equal(1, bin.transform.childCount);
		Assert.Equal(b.position, fx.transform.position);
		Assert.InRange(particles.particleCount, 5, 10);
		// At 1.3 s the 1 s entry reuses that same object at B, and the choreograph disables itself
		// after its last entry.
		Assert.False(choreograph.enabled);
	}

	[Fact]
	public void J32_Effects_BlobShadowLiesOnGroundUnderThrownBody()
	{
		var ground = Inactive("Ground");
		ground.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.active = true;
		var queued = new Material((Shader)null);
		var sorter = Inactive("Sorter");
		sorter.AddComponent<RenderQueueSorter>().queueGroups = new[] { new RenderQueueSorter.QueueGroup { queue = 3100, materials = new[] { queued } } };
		sorter.active = true;

		var body = Inactive("Body");
		var rb = body.AddComponent<Rigidbody>();
		rb.useGravity = false;
		var throwIt = body.AddComponent<InitialVelocity>();
		throwIt.initialLinearVelocity = new Vector3(4f, 0f, 0f);
		new GameObject("Hip").transform.parent = body.transform;
		var shadow = Inactive("Shadow", body.transform);
		var blob = shadow.AddComponent<MeshRenderer>();
		var cast = shadow.AddComponent<RayCastShadow>();
		cast.shadowRenderer = blob;
		// -1 sets every layer bit, so the ray can hit any collider.
		cast.shadowHitLayers = -1;
		var sleeper = Inactive("Log");
		sleeper.AddComponent<Rigidbody>();
		sleeper.AddComponent<SleepOnStart>();
		sleeper.active = true;
		body.transform.position = new Vector3(0f, 2f, 0f);
		body.SetActiveRecursively(true);

		Host.Run(1f);
		Assert.InRange(body.transform.position.x, 3.8f, 4.2f);
		Assert.True(blob.enabled);
		Assert.Equal(body.transform.position.x, shadow.transform.position.x, 2);
		// Thrown at 4 units per second without gravity from height 2, the body is near x 4 after 1
		// s. The shadow lies under it at y 0.1, just above the ground top at y 0.
		Assert.Equal(0.1f, shadow.transform.position.y, 2);
		Host.Run(0.5f);
		// By 1.5 s the body is near x 6, past the ground's edge at x 5, and the blob is hidden.
		Assert.False(blob.enabled);
		Assert.True(sleeper.rigidbody.IsSleeping());
		Assert.False(sleeper.GetComponent<SleepOnStart>().enabled);
		Assert.Equal(3100, queued.renderQueue);
		// The sorter has set the listed material's queue to 3100 and has removed itself.
		Assert.Null(sorter.GetComponent<RenderQueueSorter>());
	}

	// A burst sized for the screen: speeds held within the limits (as lengths), then scaled by camera distance;
	// with no object carrying the emitter's tag, its own emitter is used.
	[Fact]
	public void J32_Effects_ScreenSizedBurstKeepsSpeedsWithinLimits()
	{
		var cam = Inactive("Camera", null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 0f, -2f);
		cam.active = true;
		foreach (float speed in new[] { 1.5f, 2.5f, 4f })
		{
			var fx = Inactive("Dust");
			var emitter = fx.AddComponent<ParticleEmitter>();
			emitter.minEmission = 5f;
			emitter.maxEmission = 6f;
			emitter.localVelocity = new Vector3(0f, speed, 0f);
			var once = fx.AddComponent<EmitOnce>();
			once.emitOnEnable = false;
			once.worldSpaceSize = false;
			once.overrideEmitterVelocity = true;
			once.minSpawnVelocity = 2f;
			once.maxSpawnVelocity = 3f;
			once.emitterTag = "Sparks";
			fx.active = true;
			Host.Frame();
			Assert.Equal(5, emitter.particleCount);
			foreach (Particle p in emitter.particles)
				Assert.Equal(2f * Mathf.Clamp(speed, 2f, 3f), p.velocity.magnitude, 4);
			Assert.Equal(0.1f, emitter.minSize);
		}
	}
}
