/*
 * Steps the camera helpers under Host and checks the transforms and clips they produce. The first
 * test places several followers around a HeroRunner-driven hero. The rig follows x and z but not
 * y, a marker follows both the hero and a buddy, and rotation followers copy the hero's turn. It
 * also has an interpolated model, a fixed-up marker and a CameraFollowYZone that lets the rig
 * track height while the hero is inside. The second test plays shake clips at two distances, and
 * the third reads aspect-driven curves after setting Screen size.
 */
using UnityEngine;
using Xunit;

/// <summary>J29: the camera rig follows the hero, shakes on explosions and fits the screen's aspect.</summary>
public class J29_CameraTests : GameTest
{
	/// <summary>
	/// The rigidbody has no gravity, so HeroRunner's speed alone moves the body; the object is
	/// returned already active.
	/// </summary>
	static GameObject Body(string name, string tag, Vector3 at, Vector3 speed)
	{
		var go = Inactive(name, null, tag);
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<HeroRunner>().speed = speed;
		go.active = true;
		return go;
	}

	[Fact]
	public void J29_Camera_RigFollowsHeroOnItsAxesAndHeightInsideZone()
	{
		var hero = Body("Hero", "HeroModel", Vector3.zero, new Vector3(4f, 2f, 0f));
		var buddy = Body("Buddy", "Hostage", new Vector3(0f, 0f, 4f), Vector3.zero);
		var rig = Inactive("CameraRig", null, "CameraFollow");
		rig.transform.position = new Vector3(0f, 3f, -10f);
		var follow = rig.AddComponent<FollowXYZ>();
		follow.followObjectTag = follow.followObjectName = "";
		// With y off, the rig keeps its starting height of 3 except while the height zone hands it
		// the hero's height.
		follow.y = false;
		rig.AddComponent<SetupCamera>();
		var eye = Inactive("Eye", rig.transform);
		var look = eye.AddComponent<LookAtXYZ>();
		look.followObjectTag = "HeroModel";
		look.reverse = true;
		look.LookAtWhenVisible = false;
		rig.SetActiveRecursively(true);

		var pair = Inactive("PairMarker");
		pair.transform.position = new Vector3(0f, 5f, 2f);
		var both = pair.AddComponent<FollowXYZs>();
		both.followObjectTag = both.followObjectName = "";
		// At 0.5 s the buddy is still at x 0, z 4, so the marker sits at the midpoint: half the
		// hero's x, and z 2.
		both.followObjects = new[] { hero, buddy };
		pair.active = true;
		var compass = Inactive("Compass");
		var turn = compass.AddComponent<FollowRotationXYZ>();
		turn.followObject = hero.transform;
		turn.followObjectTag = turn.followObjectName = "";
		compass.active = true;
		// A tag no object carries leaves the name to find the hero.
		var tail = Inactive("Tail");
		var trail = tail.AddComponent<FollowXYZ>();
		var twist = tail.AddComponent<FollowRotationXYZ>();
		trail.followObjectTag = twist.followObjectTag = "Respawn";
		trail.followObjectName = twist.followObjectName = "Hero";
		tail.active = true;
		var model = Inactive("Model", hero.transform);
		model.AddComponent<InterpolateMovement>().rigidbodyNode = hero.rigidbody;
		model.active = true;
		var marker = Inactive("Marker", hero.transform);
		marker.AddComponent<FixedUpVector>();
		marker.active = true;

		var zone = Inactive("HeightZone");
		// The zone spans x 6 to 10. The hero moves at 4 units per second, so it is inside at 2 s
		// (x about 8) and out again by 4 s.
		zone.transform.position = new Vector3(8f, 0f, 0f);
		zone.AddComponent<BoxCollider>().size = new Vector3(4f, 100f, 4f);
		zone.collider.isTrigger = true;
		var yZone = zone.AddComponent<CameraFollowYZone>();
		yZone.heroTag = "HeroModel";
		yZone.followerObjectTag = "CameraFollow";
		yZone.followTillEndOfJump = false;
		zone.active = true;
		// An enemy standing in the zone, then leaving it while the hero is inside, switches nothing.
		Body("Enemy", null, new Vector3(8f, 0f, 0f), new Vector3(0f, 0f, 1.5f));

		Host.Run(0.5f);
		Vector3 h = hero.transform.position;
		// Followed each physics step, at most a step behind.
		Assert.InRange(h.x - rig.transform.position.x, 0f, 0.1f);
		Assert.Equal(-10f, rig.transform.position.z, 1);
		Assert.Equal(3f, rig.transform.position.y);
		Assert.InRange(h.x / 2f - pair.transform.position.x, 0f, 0.1f);
		Assert.Equal(2f, pair.transform.position.z, 3);
		Assert.True(Vector3.Angle(eye.transform.forward, h - eye.transform.position) < 5f);
		// Drawn between physics steps, the model sits back along the hero's velocity.
		Host.Frame(0.005f);
		Assert.True(model.transform.localPosition.x < 0f);

		hero.transform.rotation = Quaternion.Euler(0f, 90f, 30f);
		Host.Run(1.5f);
		h = hero.transform.position;
		// Inside the zone the rig follows the hero's height, plus its offset of 3.
		Assert.InRange(h.y + 3f - rig.transform.position.y, 0f, 0.1f);
		Assert.Equal(90f, compass.transform.rotation.eulerAngles.y, 1);
		Assert.Equal(30f, compass.transform.rotation.eulerAngles.z, 1);
		Assert.Equal(90f, tail.transform.rotation.eulerAngles.y, 1);
		Assert.InRange(h.x - tail.transform.position.x, 0f, 0.1f);
		// The marker stays upright even though the hero it is parented to is rolled 30° about z.
		Assert.True(Vector3.Angle(Vector3.up, marker.transform.up) < 0.01f);
		Object.Destroy(buddy);
		Host.Run(2f);
		// Out of the zone the rig holds its height again.
		float height = rig.transform.position.y;
		Host.Run(0.5f);
		Assert.Equal(height, rig.transform.position.y);
		// The destroyed buddy no longer counts: the marker follows the hero alone.
		Assert.InRange(hero.transform.position.x - pair.transform.position.x, 0f, 0.1f);
		Assert.Equal(0f, pair.transform.position.z, 3);
	}

	[Fact]
	public void J29_Camera_ExplosionShakesCameraByDistanceAndMovesCameraClips()
	{
		var idle = new AnimationClip("Idle", 1f) { wrapMode = WrapMode.Loop };
		var shake = new AnimationClip("Shake", 0.5f);
		var rig = Inactive("Shaker", null, "CameraShake");
		var anim = rig.AddComponent<Animation>();
		anim.AddClip(idle, "Idle");
		anim.AddClip(shake, "Shake");
		rig.AddComponent<CameraShake>().idle = idle;
		var pose = new AnimationClip("Crouch", 1f);
		var player = rig.AddComponent<AnimationPlayer>();
		player.addClips = true;
		rig.active = true;
		Host.Frame();
		Assert.True(anim.IsPlaying("Idle"));

		var bomb = Inactive("Explosion");
		bomb.transform.position = new Vector3(0f, 0f, 55f);
		bomb.AddComponent<ShakeCameraEffect>().shakeAnimations = new[] { shake };
		bomb.active = true;
		Host.Frame();
		Assert.True(anim.IsPlaying("Shake"));
		Assert.Equal(0.5f, anim["Shake"].weight, 3);
		// The shake from a bomb 55 units away plays at weight 0.5 on layer 1, above the looping
		// idle. The 0.5 s clip is over by 0.6 s.
		Assert.Equal(1, anim["Shake"].layer);
		Host.Run(0.6f);
		Assert.False(anim.IsPlaying("Shake"));

		Object.Instantiate(bomb, new Vector3(0f, 0f, 5f), Quaternion.identity);
		Host.Frame();
		// A copy of the bomb 5 units away shakes at full weight 1.
		Assert.Equal(1f, anim["Shake"].weight, 3);

		rig.SendMessage("PlayAnimation", pose);
		// With addClips on, AnimationPlayer plays "Crouch" even though the clip was never added to
		// the Animation beforehand.
		Assert.True(anim.IsPlaying("Crouch"));
	}

	[Fact]
	public void J29_Camera_AspectSetsFovPositionsRotationsAndVignette()
	{
		// 960/640 gives an aspect of 1.5, the first key of each curve: FOV 50, x 2, y rotation 10
		// and vignette scale 1.
		Screen.width = 960;
		Screen.height = 640;
		var cam = Inactive("Camera", null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<AspectToFOV>().aspectToFOV = AnimationCurve.Linear(1.5f, 50f, 1.78f, 40f);
		var gun = Inactive("GunMount", cam.transform);
		gun.AddComponent<PositionFromAspect>().aspectToX = AnimationCurve.Linear(1.5f, 2f, 1.78f, 3f);
		var tilt = gun.AddComponent<RotationFromAspect>();
		tilt.aspectToY = AnimationCurve.Linear(1.5f, 10f, 1.78f, 20f);
		var vignette = Inactive("Vignette", cam.transform);
		var manager = vignette.AddComponent<VignetteManager>();
		manager.aspectToX = AnimationCurve.Linear(1.5f, 1f, 1.9f, 2f);
		manager.vignetteNormal = Inactive("Normal", vignette.transform);
		manager.vignetteDamage = Inactive("Damage", vignette.transform);
		manager.damageAnimation = new AnimationClip("Hurt", 0.5f);
		manager.returnToNormalAnimation = new AnimationClip("Calm", 0.5f);
		var anim = vignette.AddComponent<Animation>();
		anim.AddClip(manager.damageAnimation, "Hurt");
		anim.AddClip(manager.returnToNormalAnimation, "Calm");
		cam.SetActiveRecursively(true);
		manager.vignetteDamage.active = true;
		Host.Frame();

		Assert.Equal(50f, cam.camera.fov, 3);
		Assert.Equal(2f, gun.transform.localPosition.x, 3);
		Assert.Equal(10f, gun.transform.localRotation.eulerAngles.y, 2);
		Assert.Equal(1f, vignette.transform.localScale.x, 3);
		// The damage vignette is switched off on start even though it was activated just before.
		Assert.False(manager.vignetteDamage.active);

		vignette.SendMessage("StartDamageSquence");
		Host.Frame();
		Assert.True(manager.vignetteDamage.active);
		Assert.True(anim.IsPlaying("Hurt"));
		Host.Run(0.6f);
		// The 0.5 s damage clip ends by 0.6 s, and the normal vignette returns while "Calm" plays.
		Assert.True(manager.vignetteNormal.active);
		Assert.True(anim.IsPlaying("Calm"));

		// A player build fits the camera once; the vignette keeps fitting the screen.
		Screen.width = 1120;
		Host.Frame();
		Assert.Equal(50f, cam.camera.fov, 3);
		// 1120/640 gives 1.75. On the vignette curve from (1.5, 1) to (1.9, 2) that is 1 +
		// 0.25/0.4 = 1.625, while the FOV stays at 50.
		Assert.Equal(1.625f, vignette.transform.localScale.x, 3);
	}
}
