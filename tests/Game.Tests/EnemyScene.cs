/*
 * Builds the scene that enemy tests need, in one of two forms: a light world with a dynamic bin, a
 * tagged main camera and a UI manager that carries an info message, or the hero scene from
 * HeroScene. Both forms end in Extras, which adds the focus node, the slow-time and pause
 * components, and the body and hat counters. Subclasses then put enemies together with Zone, Set,
 * Hero, Charlie and the prefab helpers, and drive them with MoveHero and Shoot. Objects come from
 * Inactive and are switched on only after their components are wired, through SetActiveRecursively
 * or by setting active.
 */
using UnityEngine;

/// <summary>The level pieces enemies look up (bin, cameras, counters, slow time), a light hero and Charlie as its prefab holds him.</summary>
public abstract class EnemyScene : GameTest
{
	protected GameObject bin, hero, prefabs;
	protected StatCounter bodies, hats;
	protected Health heroHealth;

	/// <summary>The light world; or, withHero, the hero scene (hero running from the origin) and what enemies add to it.</summary>
	protected EnemyScene(bool withHero = false)
	{
		// Every object made by Prefab and BulletPrefab is parented here, and nothing in this class
		// activates this root.
		prefabs = Inactive("Prefabs");
		if (withHero)
		{
			hero = HeroScene.Build(new Vector3(0, 1.05f, 0));
			heroHealth = hero.GetComponent<Health>();
			bin = HeroScene.Bin;
			// The hero scene's AimNode gets the same CharlieAimNode tag that Hero gives its own
			// aim node, so both kinds of hero carry that tag.
			hero.transform.FindChildRecursive("AimNode").tag = "CharlieAimNode";
			Extras(HeroScene.Camera.gameObject, HeroScene.Ui);
			// Returning here skips the light camera and UI, because HeroScene supplies them and
			// Extras is attached to those instead.
			return;
		}
		bin = Inactive("DynamicBin", null, "DynamicBin");
		var cam = Inactive("Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0, 0, -20);
		cam.AddComponent<Camera>();
		Inactive("CameraMovement", cam.transform, "CameraMovement").AddComponent<Animation>();
		var ui = Inactive("UIManagers", null, "UIManager");
		var info = Inactive("InfoMessage", ui.transform);
		info.AddComponent<Animation>();
		var slide = info.AddComponent<SlideOnOff>();
		slide.slideOn = new AnimationClip("MessageOn", 0.5f);
		slide.slideOff = new AnimationClip("MessageOff", 0.5f);
		// The clips are set on SlideOnOff and also registered on the Animation under their own
		// names, so both hold the same clip objects.
		info.animation.AddClip(slide.slideOn, "MessageOn");
		info.animation.AddClip(slide.slideOff, "MessageOff");
		var message = info.AddComponent<InfoMessage>();
		message.slideOnOff = slide;
		message.backgroundRenderer = info.AddComponent<MeshRenderer>();
		message.textObject = Text("Text", info.transform, "");
		message.cachedMessages = new[] { Text("Action", info.transform, "ACTION") };
		// Children built under bin, cam and ui are switched on together, only once the info
		// message is fully wired.
		foreach (var go in new[] { bin, cam, ui }) go.SetActiveRecursively(true);
		Extras(cam, ui);
	}

	/// <summary>The camera's focus node, slow time on the UI manager, the body and hat counters.</summary>
	void Extras(GameObject cam, GameObject ui)
	{
		var focus = Inactive("TempFocus", cam.transform, "TempFocus");
		focus.AddComponent<TempFocus>();
		// The check stops a second PauseGameControl from being added when the UI passed in already
		// has one.
		if (ui.GetComponent<PauseGameControl>() == null) ui.AddComponent<PauseGameControl>();
		ui.AddComponent<SlowTimeController>();
		ui.AddComponent<DeltaRealtimeUpdater>();
		bodies = Inactive("Bodies", ui.transform, "BodyCounter").AddComponent<StatCounter>();
		hats = Inactive("Hats", ui.transform, "HatCounter").AddComponent<StatCounter>();
		// The chained assignment switches on both counters and the focus node only after their
		// components are in place.
		bodies.gameObject.active = hats.gameObject.active = focus.active = true;
	}

	static TextMesh Text(string name, Transform parent, string text)
	{
		var go = Inactive(name, parent);
		go.AddComponent<MeshRenderer>();
		var mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>A zone whose trigger (on a layer bullets pass through) spans width around x.</summary>
	protected GameObject Zone(float x = 0, float width = 2)
	{
		var zone = Inactive("CharlieZone");
		var trigger = Inactive("Trigger", zone.transform);
		trigger.transform.position = new Vector3(x, 0, 0);
		// Bullets sit on the CharlieBullet layer and ignore the trigger layer and each other, so
		// shots pass through the zone's trigger and through other bullets.
		trigger.layer = LayerMask.NameToLayer("CharlieTrigger");
		int bullets = LayerMask.NameToLayer("CharlieBullet");
		Physics.IgnoreLayerCollision(trigger.layer, bullets);
		Physics.IgnoreLayerCollision(bullets, bullets);
		var box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The box is width wide in x around the trigger's x, so Zone(3, 2) covers x from 2 to 4,
		// and the defaults cover -1 to 1.
		box.size = new Vector3(width, 2, 2);
		trigger.AddComponent<CharlieTrigger>();
		zone.AddComponent<CharlieZone>();
		return zone;
	}

	protected Transform Set(GameObject zone, string name)
	{
		var set = Inactive(name, zone.transform);
		set.AddComponent<CharlieSet>();
		return set.transform;
	}

	/// <summary>The hero walks into (or out of) the zone's trigger.</summary>
	protected void MoveHero(float x)
	{
		hero.transform.position = new Vector3(x, 0, 0);
		// One frame runs after the move so the trigger can react to the hero's new position.
		Host.Frame();
	}

	/// <summary>The hero: a Player-tagged shootable body and the node enemies aim at.</summary>
	protected void Hero(int health = 5)
	{
		hero = Inactive("Hero", null, "Player");
		// The body is kinematic, so the hero moves only when its position is set.
		hero.AddComponent<Rigidbody>().isKinematic = true;
		hero.AddComponent<BoxCollider>();
		hero.AddComponent<Shootable>();
		heroHealth = hero.AddComponent<Health>();
		heroHealth.startingHealth = heroHealth.maxHealth = health;
		heroHealth.deathOption = Health.DeathOptions.Nothing;
		hero.transform.position = new Vector3(-5, 0, 0);
		// The hero stands at x = -5, outside the default zone that spans -1 to 1, until MoveHero
		// brings it in.
		Inactive("AimNode", hero.transform, "CharlieAimNode");
		hero.SetActiveRecursively(true);
	}

	protected static AnimationClip Clip(string name, float length, params float[] prepareShots)
	{
		var clip = new AnimationClip(name, length);
		// Each time given adds one PrepareShot event, so Clip("PopOut", 1f, 0.3f, 0.7f) calls
		// PrepareShot twice during its one second.
		foreach (float t in prepareShots) clip.AddEvent(new AnimationEvent { functionName = "PrepareShot", time = t });
		return clip;
	}

	protected GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		// Prefab uses new GameObject instead of Inactive and relies only on being parented under
		// prefabs.
		go.transform.parent = prefabs.transform;
		return go;
	}

	protected GameObject BulletPrefab(string name)
	{
		var b = Prefab(name);
		b.layer = LayerMask.NameToLayer("CharlieBullet");
		var body = b.AddComponent<Rigidbody>();
		body.useGravity = false;
		b.AddComponent<SphereCollider>().radius = 0.2f;
		b.AddComponent<Shootable>();
		var bullet = b.AddComponent<CharlieBullet>();
		bullet.speed = 10;
		// The hit effect is its own empty prefab, named after the bullet, such as BulletHit.
		bullet.collisionEffect = Prefab(name + "Hit");
		return b;
	}

	/// <summary>Charlie: health, his clips with the PrepareShot event, shooting from the pool, death, a hat.</summary>
	protected GameObject Charlie(string name, Transform parent, Vector3 position, float[] prepareShots)
	{
		var c = Inactive(name, parent, "Charlie");
		c.transform.position = position;
		c.AddComponent<BoxCollider>();
		c.AddComponent<Shootable>();
		var health = c.AddComponent<Health>();
		health.deathOption = Health.DeathOptions.Nothing;
		c.AddComponent<Animation>();
		var anim = c.AddComponent<CharlieAnimation>();
		anim.spawnAnimation = Clip("Spawn", 0.5f);
		anim.shootAnimation = Clip("PopOut", 1f, prepareShots);
		anim.idleAnimation = Clip("Idle", 1f);
		anim.minWait = anim.maxWait = 0.5f;
		// BulletSpawn sits one unit along negative x from Charlie's origin.
		Inactive("BulletSpawn", c.transform).transform.localPosition = new Vector3(-1, 0, 0);
		var shooting = c.AddComponent<CharlieShooting>();
		shooting.dangerEffectSpawn = Inactive("DangerSpawn", c.transform).transform;
		shooting.prepareShotIndex = 0;
		// Each call to Charlie makes new Bullet, DangerBullet, Danger and HatAward prefabs, so two
		// Charlies never share one.
		shooting.bulletPrefab = BulletPrefab("Bullet");
		shooting.dangerBulletPrefab = BulletPrefab("DangerBullet");
		shooting.dangerEffect = Prefab("Danger");
		shooting.dangerEffect.AddComponent<FollowXYZ>();
		shooting.dangerEffect.AddComponent<Animation>().clip = new AnimationClip("Warn", 1f);
		shooting.dangerEffect.AddComponent<AnimationSetup>();
		var death = c.AddComponent<CharlieDeath>();
		death.layerChangeObjects = new[] { c };
		// deathLayer holds a bit mask, not a layer index, so a DeadCharlie layer of 9 would give
		// 512.
		death.deathLayer = 1 << LayerMask.NameToLayer("DeadCharlie");
		var hat = Inactive("Hat", c.transform);
		hat.AddComponent<BoxCollider>();
		var hatShot = hat.AddComponent<CharlieHatShot>();
		hatShot.charlieRoot = c.transform;
		hatShot.hatShotAwardMessage = Prefab("HatAward");
		c.AddComponent<CharlieHatActivator>().hatNode = hat;
		return c;
	}

	protected static void Shoot(GameObject target, int damage = 1)
	{
		// OnShot is sent straight to the target, with its own position as the hit point, so no
		// bullet or collider is involved.
		target.SendMessage("OnShot", new Shootable.OnShotParameters { point = target.transform.position, direction = Vector3.forward, damage = damage });
	}
}
