/*
 * Builds, in code, the scene a hero test plays in. World lays out the tagged managers, camera, HUD
 * counters and UI that the hero's scripts look up. Hero assembles the hero with its guns,
 * animation sets and movement listeners, and Build joins the two over a ground strip. Make creates
 * objects inactive and records the parentless ones in roots, so World can switch them all on at
 * once after every reference is wired and each Awake sees a complete scene. The public static
 * fields keep handles to HUD pieces for assertions, and World must run before Hero, which reads
 * ActionText.
 */
using System.Collections.Generic;
using UnityEngine;

// The hero as the game's hero prefab holds it, and the scene objects its scripts look up by tag.
public static class HeroScene
{
	public static GameObject Bin, Ui;
	public static Camera Camera;
	public static InfoMessage Info;
	public static UIMenu ContinueScreen;
	public static ComboCounter Combo;
	public static AccuracyCounter Accuracy;
	public static StatCounter ClipAmmo, ReserveAmmo;
	public static TextMesh ActionText;

	/// <summary>
	/// Parentless objects go into roots, which World activates at its end; an object made outside
	/// World, such as the hero or the prefab holder, is activated only by its caller if at all.
	/// </summary>
	public static GameObject Make(string name, Transform parent = null, string tag = null)
	{
		var go = new GameObject(name) { active = false };
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent; else roots.Add(go);
		return go;
	}

	/// <summary>
	/// World clears this first, so its activation loop reaches only roots made during that call.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	public static AnimationClip Clip(string name, float length = 1f) { return new AnimationClip(name, length); }

	/// <summary>
	/// Reuses an Animation already on the object, so repeated calls add clips to one component
	/// under their own names.
	/// </summary>
	public static Animation Anim(GameObject go, params AnimationClip[] clips)
	{
		var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		// The first clip added becomes the default clip unless one is already set.
		foreach (var c in clips) { anim.AddClip(c, c.name); if (anim.clip == null) anim.clip = c; }
		return anim;
	}

	static SlideOnOff Slide(GameObject go)
	{
		var slide = go.AddComponent<SlideOnOff>();
		slide.slideOn = Clip(go.name + "On", 0.25f);
		slide.slideOff = Clip(go.name + "Off", 0.25f);
		// Both slide clips last 0.25 s, and playAutomatically is off so neither plays when the
		// object is activated.
		Anim(go, slide.slideOn, slide.slideOff).playAutomatically = false;
		return slide;
	}

	static TextMesh Text(string name, Transform parent, string tag = null)
	{
		var go = Make(name, parent, tag);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	/// <summary>
	/// Unlike Make, the child is created active and is not put in roots; it only runs once its
	/// parent is active.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static StatCounter Counter(string name, Transform parent = null, string tag = null)
	{
		return Text(name, parent, tag).gameObject.AddComponent<StatCounter>();
	}

	// Everything but the hero, activated.
	public static void World()
	{
		roots.Clear();
		Make("SceneTransferData", null, "SceneTransferData").AddComponent<PersistantCheckpoint>();
		Make("Timer", null, "Timer").AddComponent<Timer>();
		Bin = Make("DynamicBin", null, "DynamicBin");
		Camera = Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
		Camera.transform.position = new Vector3(0f, 1f, -15f);
		Make("CameraFollow", null, "CameraFollowPlayer").AddComponent<FollowXYZ>();
		// Anim with no clips only gives the object an Animation component for the AnimationPlayer
		// to drive.
		Anim(Make("CameraMovement", null, "CameraMovement")).gameObject.AddComponent<AnimationPlayer>();

		Ui = Make("UIManagers", null, "UIManager");
		Ui.AddComponent<UIElementManager>();
		ContinueScreen = Make("ContinueScreen", Ui.transform).AddComponent<UIMenu>();
		// The ContinueScreen is the one menu this manager is given.
		Ui.AddComponent<UIMenuManager>().menus = new[] { ContinueScreen };
		Info = Make("InfoMessage", Ui.transform).AddComponent<InfoMessage>();
		Info.textObject = Text("Text", Info.transform);
		Info.backgroundRenderer = Make("Background", Info.transform).AddComponent<MeshRenderer>();
		Info.slideOnOff = Slide(Info.gameObject);

		var score = Make("Score", null, "ScoreCounter");
		var total = score.AddComponent<ScoreCounter>();
		total.scoreCounter = Counter("Total", score.transform);
		total.hudDisplayScoreCounter = Counter("Display", score.transform);
		total.slideOnOff = Slide(score);

		var combo = Make("Combo", null, "ComboCounter");
		Combo = combo.AddComponent<ComboCounter>();
		Combo.comboCounter = Counter("Hits", Combo.transform);
		Combo.multiplyCounter = Counter("Multiplier", Combo.transform);
		var digit = Make("Digit", Combo.transform).AddComponent<FastDigit>();
		Combo.multiplierCount = digit.gameObject.AddComponent<FastDigits>();
		Combo.multiplierCount.digits = new[] { digit };
		Combo.slideOnOff = Slide(combo);
		// Timeout lasts 3 s; the other combo clips keep the 1 s default of Clip.
		Combo.animationNode = Anim(combo, Combo.comboHitsGainAnimation = Clip("HitsGain"), Combo.comboMultiGainAnimation = Clip("MultiGain"),
			Combo.comboTimeoutAnimation = Clip("Timeout", 3f), Combo.killComboAnimation = Clip("KillCombo"));

		Accuracy = Make("Accuracy", null, "AccuracyCounter").AddComponent<AccuracyCounter>();
		Accuracy.totalShots = Counter("Shots", Accuracy.transform);
		Accuracy.totalHits = Counter("Hits", Accuracy.transform);
		ClipAmmo = Counter("Clip", null, "AmmoClipCounter");
		ReserveAmmo = Counter("Reserve", null, "AmmoReserveCounter");
		ActionText = Text("ActionButton", Ui.transform);
		ActionText.gameObject.AddComponent<ActionButtonText>();

		// SetActiveRecursively switches on the children made under each root as well.
		foreach (var go in roots) go.SetActiveRecursively(true);
	}

	/// <summary>
	/// Made on first use and kept across calls. Whether it is made before World, which clears
	/// roots, or after World's loop has run, World never activates it, so prefabs stay inactive.
	/// </summary>
	static GameObject prefabs;

	// A prefab, kept under an inactive holder.
	public static GameObject Prefab(string name)
	{
		if (prefabs == null) prefabs = Make("Prefabs");
		return Child(prefabs, name);
	}

	// A gun prefab with its flash clip, muzzle locator and light.
	public static PlayerGun Gun(string name, int roundsPerClip = 30, int clipsLeft = 0, bool infinite = true)
	{
		var go = Prefab(name);
		go.AddComponent<AudioSource>();
		var flash = Clip(name + "Flash", 0.1f);
		Anim(go, flash);
		Child(go, "MuzzleFlash_Locator");
		var gun = go.AddComponent<PlayerGun>();
		gun.displayName = name;
		gun.roundsPerClip = roundsPerClip;
		gun.clipsLeft = clipsLeft;
		gun.infinateAmmo = infinite;
		gun.muzzleFlashLightAnimation = flash;
		gun.muzzleFlashEffect = Prefab("Light");
		Anim(gun.muzzleFlashEffect, Clip("Light", 0.1f));
		return gun;
	}

	// An animation set whose clips are added to the hero's model under their names.
	public static PlayerAnimationSet Set(GameObject on, Animation model, string prefix)
	{
		var set = on.AddComponent<PlayerAnimationSet>();
		// Each public AnimationClip field gets a fresh 1 s clip named prefix plus field name. For
		// example, prefix "Run" and field idleAnimation give "RunidleAnimation", which is also
		// added to the model under that name.
		foreach (var f in typeof(PlayerAnimationSet).GetFields())
			if (f.FieldType == typeof(AnimationClip)) { var c = Clip(prefix + f.Name); f.SetValue(set, c); Anim(model.gameObject, c); }
		// Looked up by the name the loop just registered; only the idle clip loops.
		model[set.idleAnimation.name].wrapMode = WrapMode.Loop;
		return set;
	}

	public static Animation Model;

	// The hero, built inactive; defaultGun is taken when ammo runs out.
	public static GameObject Hero(Vector3 position, PlayerGun startingGun = null, PlayerGun defaultGun = null)
	{
		var hero = Make("Hero", null, "Player");
		hero.layer = LayerMask.NameToLayer("Player");
		hero.transform.position = position;
		hero.AddComponent<Rigidbody>();
		hero.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		hero.AddComponent<AudioSource>();
		Model = Anim(Child(hero, "Model"));
		// Bone nodes the hero's scripts find by name; Hip and Kevlar below also get renderers with
		// materials.
		foreach (var node in new[] { "Wrist_Right", "Wrist_Left", "Head", "AimNode" }) Child(Model.gameObject, node);
		Child(Model.gameObject, "Hip").AddComponent<MeshRenderer>().sharedMaterial = new Material("");
		Child(Model.gameObject, "Kevlar").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material("");

		var runSet = Set(hero, Model, "Run");
		var health = hero.AddComponent<Health>();
		// The hero starts at 1 of a possible 3 health.
		health.startingHealth = 1;
		health.maxHealth = 3;
		var animation = hero.AddComponent<PlayerAnimation>();
		animation.animationNode = Model;
		animation.defaultAnimations = runSet;
		animation.blockingAnimationTypes = new[] { PlayerAnimation.PlayerAnimationType.Roll };

		var movement = hero.AddComponent<PlayerMovement>();
		// Speed rises linearly from 2 at t = 0 to 6 at t = 1; the stop curve falls from 3 to 0
		// over 0.3.
		movement.speedCurve = AnimationCurve.Linear(0f, 2f, 1f, 6f);
		movement.stopCurve = AnimationCurve.Linear(0f, 3f, 0.3f, 0f);
		movement.jumpVelocity = 6f;
		movement.runAnimations = runSet;
		// Searches recursively because AimNode sits under Model, not directly under the hero.
		movement.charlieAimNode = hero.transform.FindChildRecursive("AimNode");
		movement.cameraDefaultPosition = Clip("CameraDefault");

		var shooting = hero.AddComponent<PlayerShooting>();
		shooting.startingGun = (startingGun ?? Gun("Pistol")).gameObject;
		// With neither gun given, the starting and default guns are two separate Pistol prefabs,
		// since each Gun call builds a new one. With only a starting gun, it doubles as the
		// default.
		shooting.defaultGun = (defaultGun ?? startingGun ?? Gun("Pistol")).gameObject;
		shooting.playerShootableLayers = LayerMask.GetMask("Default", "Enemy");
		shooting.charlieLayers = LayerMask.GetMask("Enemy");
		shooting.recoilAnimationNode = Anim(Child(hero, "Recoil"), shooting.aimRotationAnimation = Clip("AimYaw"),
			shooting.aimRotationPitchAnimation = Clip("AimPitch"), shooting.recoilDetailAnimation = Clip("Recoil", 0.2f));

		var grenade = hero.AddComponent<PlayersGrenade>();
		grenade.grenade = new BallisticShellParameters();
		grenade.grenade.shell = Prefab("Grenade");
		grenade.grenade.shell.AddComponent<Rigidbody>();
		grenade.enabled = false;
		var cover = hero.AddComponent<PlayerCoverController>();
		cover.heroLayers = LayerMask.GetMask("Player");
		cover.filterLayers = LayerMask.GetMask("EnemyBullets");
		hero.AddComponent<PlayerKevlar>();
		var armour = hero.AddComponent<PlayerArmourController>();
		armour.kevlarMeshNodeName = "Kevlar";
		armour.helmetAttachNodeName = "Head";
		hero.AddComponent<PlayerRollLanding>().rollImpactForceThreshold = 7f;
		hero.AddComponent<PlayerDeath>();
		hero.AddComponent<Shootable>();

		// PlayerMovement.stateChanged's listeners, as the scene wires them.
		var listeners = new Object[] { health, cover, grenade, ActionText.GetComponent<ActionButtonText>() };
		// Each of the four listeners receives OnPlayerMovementStateChange by name. ActionText
		// comes from World, so World must have run first.
		movement.stateChanged.invoker.listeners = System.Array.ConvertAll(listeners,
			t => new Invoker.Listener { target = t, methodName = "OnPlayerMovementStateChange" });
		return hero;
	}

	// World, a ground strip along x under the hero, and the hero on it, activated.
	public static GameObject Build(Vector3 position, PlayerGun startingGun = null, PlayerGun defaultGun = null)
	{
		World();
		// 400 wide and 1 high, centred at y = -0.5, so its top surface lies at y = 0 from x = -200
		// to 200.
		Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		var hero = Hero(position, startingGun, defaultGun);
		// The hero is not reached by World's activation loop, so it is switched on here.
		hero.active = true;
		return hero;
	}

	public static GameObject Ground(Vector3 center, Vector3 size)
	{
		var go = Make("Ground");
		go.transform.position = center;
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<Ground>();
		go.active = true;
		return go;
	}

	// A shootable enemy box on the "Enemy" layer with its Health; activated.
	public static Health Enemy(Vector3 position, int health = 5)
	{
		var go = Make("Enemy");
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		var h = go.AddComponent<Health>();
		// Starting and maximum health are equal, so the enemy starts full.
		h.startingHealth = h.maxHealth = health;
		var shootable = go.AddComponent<Shootable>();
		// Hits on this enemy feed both the combo and the accuracy counters.
		shootable.countInCombo = shootable.countTowardsAccuracy = true;
		go.active = true;
		return h;
	}
}
