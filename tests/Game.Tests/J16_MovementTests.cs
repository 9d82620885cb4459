/*
 * Drives the hero through simulated frames to check running, cover, jumping, landing and trigger
 * zones. HeroScene builds the objects, Host.SetTouches queues the touches for the next frame, and
 * Host.Frame or Host.Run advances time. Each test asserts on the movement state, the body's
 * velocity, the position and the current animation at chosen moments. Host.Reset clears the scene
 * so that one test can build a second level.
 */
using UnityEngine;
using Xunit;

public class J16_MovementTests : GameTest
{
	/// <summary>
	/// Each call gives a new touch in its Began phase at height 600 with one 60th of a second as
	/// its delta. The fingerId keeps two touches in the same frame apart.
	/// </summary>
	static Touch Finger(int id, float x)
	{
		return new Touch { fingerId = id, position = new Vector2(x, 600f), phase = TouchPhase.Began, deltaTime = 1f / 60f };
	}

	// Two fingers put down together for a frame, then lifted.
	static void TwoFingerTap()
	{
		// Both touches go into one frame, so the input sees two fingers at once. The empty set on
		// the next frame lifts them, so a later tap starts fresh.
		Host.SetTouches(Finger(0, 100f), Finger(1, 200f));
		Host.Frame();
		Host.SetTouches();
		Host.Frame();
	}

	/// <summary>
	/// The box is a trigger, so the hero passes through it and gets overlap events instead of a
	/// collision.
	/// </summary>
	static GameObject Trigger(string name, Vector3 position, Vector3 size, Transform parent = null)
	{
		var go = HeroScene.Make(name, parent);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return go;
	}

	[Fact]
	public void J16_Movement_RunsToCoverRunsOnWhenZoneClearedJumpsAndRollsOnHardLanding()
	{
		var hero = HeroScene.Build(new Vector3(0f, 1.05f, 0f));
		var movement = hero.GetComponent<PlayerMovement>();
		var body = hero.rigidbody;

		// A cover at x 6 held by a zone with one Charlie; clearing it opens an elevator.
		var cover = Trigger("Cover", new Vector3(6f, 1f, 0f), new Vector3(0.5f, 2f, 2f)).AddComponent<Cover>();
		cover.coverAnimations = HeroScene.Set(cover.gameObject, HeroScene.Model, "Cover");
		var elevator = HeroScene.Make("Elevator").AddComponent<Elevator>();
		elevator.delay = 0.5f;
		var door = HeroScene.Anim(HeroScene.Make("Door", elevator.transform), HeroScene.Clip("DoorOpen"));
		elevator.doorAnimations = new[] { door };
		cover.onCoverDisabled = HeroScene.Make("OnCoverDisabled").AddComponent<InvokerComponent>();
		cover.onCoverDisabled.invoker.listeners = new[] { new Invoker.Listener { target = elevator, methodName = "OpenElevator" } };
		var zone = HeroScene.Make("Zone").AddComponent<CharlieZone>();
		zone.relateCoverObjects = new[] { cover };
		var set = HeroScene.Make("Set", zone.transform);
		set.AddComponent<CharlieSet>();
		var charlie = HeroScene.Make("Charlie", set.transform, "Charlie").AddComponent<Health>();
		// The four objects are activated only after all their references are wired. Their children
		// (the door, the set and the Charlie) wake together with them.
		foreach (var go in new[] { cover.gameObject, elevator.gameObject, cover.onCoverDisabled.gameObject, zone.gameObject })
			go.SetActiveRecursively(true);

		Host.Run(0.5f);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		// This is the speed after half a second. The next check compares against it to show the
		// speed curve still rising.
		float runSpeed = body.velocity.x;
		Host.Run(0.5f);
		Assert.True(body.velocity.x > runSpeed, "speeds up on the speed curve");
		Host.Run(2f);
		// By three seconds the hero has reached the cover trigger at x 6 and stopped there, which
		// the near-zero x velocity confirms.
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);
		Assert.InRange(body.velocity.x, -0.01f, 0.01f);
		Assert.Equal("Run", HeroScene.ActionText.text);
		float coverX = hero.transform.position.x;

		// A two-finger tap in cover makes no jump.
		TwoFingerTap();
		Host.Run(0.2f);
		Assert.InRange(hero.transform.position.y, 1f, 1.1f);

		// One point of damage kills the zone's only Charlie, which clears the zone. The cover's
		// invoker then calls OpenElevator. After 0.1 s and then 0.5 s, 0.6 s have passed, which is
		// past the elevator's 0.5 s delay, so the door is playing.
		charlie.SendMessage("DamageHealth", new Health.OnDamagedParameters { damage = 1 });
		Host.Run(0.1f);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		Assert.Equal("Jump", HeroScene.ActionText.text);
		Host.Run(0.5f);
		Assert.True(door.isPlaying);
		Assert.True(hero.transform.position.x > coverX);

		// On the ground a two-finger tap jumps; in the air it does nothing more; the landing is soft.
		TwoFingerTap();
		Host.Run(0.2f);
		Assert.True(hero.transform.position.y > 1.5f);
		// Gravity is already slowing the climb. The second tap adds no new lift, so the vertical
		// speed after it is lower.
		float rising = body.velocity.y;
		TwoFingerTap();
		Assert.True(body.velocity.y < rising);
		Host.Run(1.5f);
		Assert.InRange(hero.transform.position.y, 1f, 1.1f);
		Assert.NotEqual(PlayerAnimation.PlayerAnimationType.Roll, hero.GetComponent<PlayerAnimation>().CurrentAnimation);

		// Dropped from high up, the hero rolls on landing and cannot shoot until the roll ends.
		hero.transform.position = new Vector3(hero.transform.position.x, 6f, 0f);
		Host.Run(1.2f);
		Assert.Equal(PlayerAnimation.PlayerAnimationType.Roll, hero.GetComponent<PlayerAnimation>().CurrentAnimation);
		Assert.False(hero.GetComponent<PlayerShooting>().enabled);
		Host.Run(1f);
		Assert.True(hero.GetComponent<PlayerShooting>().enabled);
	}

	// Runs the hero off the end of a ledge at x 3, waits, then taps with two fingers: true if it jumped.
	static bool JumpsAfterLeavingLedge(float wait)
	{
		HeroScene.World();
		HeroScene.Ground(new Vector3(-47f, -0.5f, 0f), new Vector3(100f, 1f, 10f));
		var hero = HeroScene.Hero(new Vector3(0f, 1.05f, 0f));
		hero.active = true;
		while (hero.transform.position.x < 3.5f) Host.Frame();
		Host.Run(wait);
		TwoFingerTap();
		Host.Run(0.05f);
		return hero.rigidbody.velocity.y > 0f;
	}

	[Fact]
	public void J16_JumpGrace_OnlyWithinATenthOfASecondOfLeavingTheGround()
	{
		// Without a wait the hero is still inside the grace window. After 0.15 s it is outside it.
		// Host.Reset makes the second run build its scene from nothing.
		Assert.True(JumpsAfterLeavingLedge(0f));
		Host.Reset();
		Assert.False(JumpsAfterLeavingLedge(0.15f));
	}

	[Fact]
	public void J16_Zones_SpeedModifierSlowsAndClimbTriggerLiftsTheHeroOntoItsAttachPoint()
	{
		var hero = HeroScene.Build(new Vector3(0f, 1.05f, 0f));
		// The mud covers x 2.5 to 3.5 and halves the speed of whatever runs through it.
		var slow = Trigger("Mud", new Vector3(3f, 1f, 0f), new Vector3(1f, 4f, 4f)).AddComponent<SpeedModifier>();
		slow.speedModifier = 0.5f;
		slow.gameObject.active = true;
		var climb = Trigger("Ledge", new Vector3(6f, 1f, 0f), new Vector3(1f, 4f, 4f)).AddComponent<ClimbTrigger>();
		climb.attachPoint = HeroScene.Make("Top", climb.transform).transform;
		climb.attachPoint.position = new Vector3(7f, 4f, 0f);
		// This strip is 25 wide and centred at x 19, so it spans x 6.5 to 31.5 and its top is at y
		// 3. That is the floor the climb leaves the hero on.
		HeroScene.Ground(new Vector3(19f, 2.5f, 0f), new Vector3(25f, 1f, 10f));
		// The ledge moves on a kinematic body, so the ground strip it overlaps enters it too.
		climb.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		climb.gameObject.SetActiveRecursively(true);
		Host.Run(0.1f);
		Assert.True(hero.GetComponent<PlayerShooting>().enabled);

		while (hero.transform.position.x < 3f) Host.Frame();
		Host.Run(0.1f);
		// Inside the mud, the velocity equals half the speed curve's value at the current time, to
		// two decimal places.
		Assert.Equal(0.5f * hero.GetComponent<PlayerMovement>().speedCurve.Evaluate(Time.time), hero.rigidbody.velocity.x, 2);

		while (hero.GetComponent<PlayerMovement>().enabled) Host.Frame();
		Assert.False(hero.GetComponent<PlayerShooting>().enabled);
		Assert.Equal(PlayerAnimation.PlayerAnimationType.Climb, hero.GetComponent<PlayerAnimation>().CurrentAnimation);
		Host.Run(1f);
		Assert.True(hero.GetComponent<PlayerMovement>().enabled);
		// After a second, movement is back on and the hero stands at the attach point's height of
		// 4.
		Assert.InRange(hero.transform.position.y, 3.9f, 4.2f);
		Host.Run(1f);
		Assert.True(hero.transform.position.x > 8f);
	}
}
