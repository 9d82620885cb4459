using UnityEngine;

/// <summary>The hero as the game's hero prefab holds it, and the scene objects its scripts look up by tag.</summary>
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

	public static GameObject Make(string name, Transform parent = null, string tag = null)
	{
		var go = new GameObject(name);
		go.active = false;
		if (parent != null) go.transform.parent = parent;
		if (tag != null) go.tag = tag;
		if (parent == null) roots.Add(go);
		return go;
	}

	static readonly System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();

	public static AnimationClip Clip(string name, float length = 1f) { return new AnimationClip(name, length); }

	public static Animation Anim(GameObject go, params AnimationClip[] clips)
	{
		var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (var c in clips) { anim.AddClip(c, c.name); if (anim.clip == null) anim.clip = c; }
		return anim;
	}

	static SlideOnOff Slide(GameObject go)
	{
		var slide = go.AddComponent<SlideOnOff>();
		slide.slideOn = Clip(go.name + "On", 0.25f);
		slide.slideOff = Clip(go.name + "Off", 0.25f);
		Anim(go, slide.slideOn, slide.slideOff);
		return slide;
	}

	static TextMesh Text(string name, Transform parent, string tag = null)
	{
		var go = Make(name, parent, tag);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	public static StatCounter Counter(string name, Transform parent = null, string tag = null)
	{
		return Text(name, parent, tag).gameObject.AddComponent<StatCounter>();
	}

	/// <summary>Everything but the hero: transfer data, timer, bin, cameras, UI manager, HUD counters, action button.</summary>
	public static void World()
	{
		roots.Clear();
		Make("SceneTransferData", null, "SceneTransferData").AddComponent<PersistantCheckpoint>();
		Make("Timer", null, "Timer").AddComponent<Timer>();
		Bin = Make("DynamicBin", null, "DynamicBin");
		var cam = Make("Main Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0f, 1f, -15f);
		Camera = cam.AddComponent<Camera>();
		Make("CameraFollow", null, "CameraFollowPlayer").AddComponent<FollowXYZ>();
		var move = Make("CameraMovement", null, "CameraMovement");
		Anim(move);
		move.AddComponent<AnimationPlayer>();

		Ui = Make("UIManagers", null, "UIManager");
		Ui.AddComponent<UIElementManager>();
		var menus = Ui.AddComponent<UIMenuManager>();
		ContinueScreen = Make("ContinueScreen", Ui.transform).AddComponent<UIMenu>();
		ContinueScreen.transitions = new UIMenu.UIMenuTransition[0];
		menus.menus = new[] { ContinueScreen };
		var info = Make("InfoMessage", Ui.transform);
		Info = info.AddComponent<InfoMessage>();
		Info.textObject = Text("Text", info.transform);
		Info.cachedMessages = new TextMesh[0];
		Info.backgroundRenderer = Make("Background", info.transform).AddComponent<MeshRenderer>();
		Info.slideOnOff = Slide(info);

		var score = Make("Score", null, "ScoreCounter");
		var scoreCounter = score.AddComponent<ScoreCounter>();
		scoreCounter.scoreCounter = Counter("Total", score.transform);
		scoreCounter.hudDisplayScoreCounter = Counter("Display", score.transform);
		scoreCounter.slideOnOff = Slide(score);

		var combo = Make("Combo", null, "ComboCounter");
		Combo = combo.AddComponent<ComboCounter>();
		Combo.comboCounter = Counter("Hits", combo.transform);
		Combo.multiplyCounter = Counter("Multiplier", combo.transform);
		var digit = Make("Digit", combo.transform).AddComponent<FastDigit>();
		digit.digits = new TextMesh[0];
		Combo.multiplierCount = digit.gameObject.AddComponent<FastDigits>();
		Combo.multiplierCount.digits = new[] { digit };
		Combo.slideOnOff = Slide(combo);
		Combo.animationNode = Anim(combo, Combo.comboHitsGainAnimation = Clip("HitsGain"), Combo.comboMultiGainAnimation = Clip("MultiGain"),
			Combo.comboTimeoutAnimation = Clip("Timeout", 3f), Combo.killComboAnimation = Clip("KillCombo"));

		var accuracy = Make("Accuracy", null, "AccuracyCounter");
		Accuracy = accuracy.AddComponent<AccuracyCounter>();
		Accuracy.totalShots = Counter("Shots", accuracy.transform);
		Accuracy.totalHits = Counter("Hits", accuracy.transform);
		ClipAmmo = Counter("Clip", null, "AmmoClipCounter");
		ReserveAmmo = Counter("Reserve", null, "AmmoReserveCounter");
		ActionText = Text("ActionButton", Ui.transform);
		ActionText.gameObject.AddComponent<ActionButtonText>();

		foreach (var go in roots) go.SetActiveRecursively(true);
		roots.Clear();
	}

	static GameObject prefabs;

	/// <summary>A prefab (kept under an inactive holder) that pooled instances are cloned from.</summary>
	public static GameObject Prefab(string name)
	{
		if (prefabs == null) prefabs = Make("Prefabs");
		var go = new GameObject(name);
		go.transform.parent = prefabs.transform;
		return go;
	}

	/// <summary>A gun prefab: PlayerGun with its flash clip, muzzle locator and light effect.</summary>
	public static PlayerGun Gun(string name, int roundsPerClip = 30, int clipsLeft = 0, bool infinite = true)
	{
		var go = Prefab(name);
		go.AddComponent<AudioSource>();
		var flash = Clip(name + "Flash", 0.1f);
		Anim(go, flash);
		new GameObject("MuzzleFlash_Locator").transform.parent = go.transform;
		var gun = go.AddComponent<PlayerGun>();
		gun.displayName = name;
		gun.roundsPerClip = roundsPerClip;
		gun.clipsLeft = clipsLeft;
		gun.infinateAmmo = infinite;
		gun.spread = 0f;
		gun.muzzleFlashLightAnimation = flash;
		gun.muzzleFlashEffect = Prefab("Light");
		Anim(gun.muzzleFlashEffect, Clip("Light", 0.1f));
		return gun;
	}

	/// <summary>An animation set whose clips are added to the hero's model under their names.</summary>
	public static PlayerAnimationSet Set(GameObject on, Animation model, string prefix)
	{
		var set = on.AddComponent<PlayerAnimationSet>();
		Anim(model.gameObject, set.idleAnimation = Clip(prefix + "Idle"), set.throwAnimation = Clip(prefix + "Throw"),
			set.aimAnimation = Clip(prefix + "Aim"), set.reloadAnimation = Clip(prefix + "Reload"), set.deathAnimation = Clip(prefix + "Death"),
			set.respawnAnimation = Clip(prefix + "Respawn"), set.jumpAnimation = Clip(prefix + "Jump"), set.climbAnimation = Clip(prefix + "Climb"),
			set.rollAnimation = Clip(prefix + "Roll", 0.5f), set.newWeaponAnimation = Clip(prefix + "NewWeapon"),
			set.coverBored = Clip(prefix + "Bored", 2f), set.jumpShoot = Clip(prefix + "JumpShoot"), set.specialAnimation = Clip(prefix + "Special"));
		model[set.idleAnimation.name].wrapMode = WrapMode.Loop;
		return set;
	}

	public static Animation Model;

	/// <summary>The hero at position on the "Player" layer, with startingGun (and defaultGun for when ammo runs out); built inactive.</summary>
	public static GameObject Hero(Vector3 position, PlayerGun startingGun = null, PlayerGun defaultGun = null)
	{
		var hero = Make("Hero", null, "Player");
		hero.layer = LayerMask.NameToLayer("Player");
		hero.transform.position = position;
		hero.AddComponent<Rigidbody>();
		hero.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		hero.AddComponent<AudioSource>();
		var model = new GameObject("Model");
		model.transform.parent = hero.transform;
		Model = Anim(model);
		foreach (var node in new[] { "Hip", "Wrist_Right", "Wrist_Left", "Kevlar", "Head", "AimNode" })
			new GameObject(node).transform.parent = model.transform;
		hero.transform.FindChildRecursive("Hip").gameObject.AddComponent<MeshRenderer>();
		hero.transform.FindChildRecursive("Kevlar").gameObject.AddComponent<SkinnedMeshRenderer>();
		var recoil = new GameObject("Recoil");
		recoil.transform.parent = hero.transform;

		var runSet = Set(hero, Model, "Run");
		var health = hero.AddComponent<Health>();
		health.startingHealth = health.maxHealth = 3;
		var animation = hero.AddComponent<PlayerAnimation>();
		animation.animationNode = Model;
		animation.defaultAnimations = runSet;
		animation.blockingAnimationTypes = new[] { PlayerAnimation.PlayerAnimationType.Roll };

		var movement = hero.AddComponent<PlayerMovement>();
		movement.speedCurve = AnimationCurve.Linear(0f, 2f, 1f, 6f);
		movement.stopCurve = AnimationCurve.Linear(0f, 3f, 0.3f, 0f);
		movement.jumpVelocity = 6f;
		movement.jumpBlockingAnimations = new AnimationClip[0];
		movement.runAnimations = runSet;
		movement.charlieAimNode = hero.transform.FindChildRecursive("AimNode");
		movement.cameraDefaultPosition = Clip("CameraDefault");

		var shooting = hero.AddComponent<PlayerShooting>();
		shooting.startingGun = (startingGun ?? Gun("Pistol")).gameObject;
		shooting.defaultGun = (defaultGun ?? startingGun ?? Gun("Pistol")).gameObject;
		shooting.playerShootableLayers = LayerMask.GetMask("Default", "Enemy");
		shooting.charlieLayers = LayerMask.GetMask("Enemy");
		shooting.dangerBulletLayers = 0;
		shooting.blockingAnimation = new AnimationClip[0];
		shooting.recoilAnimationNode = Anim(recoil, shooting.aimRotationAnimation = Clip("AimYaw"),
			shooting.aimRotationPitchAnimation = Clip("AimPitch"), shooting.recoilDetailAnimation = Clip("Recoil", 0.2f));

		var grenade = hero.AddComponent<PlayersGrenade>();
		grenade.grenade = new BallisticShellParameters();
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
		movement.stateChanged.invoker.listeners = System.Array.ConvertAll(listeners,
			t => new Invoker.Listener { target = t, methodName = "OnPlayerMovementStateChange" });
		return hero;
	}

	/// <summary>World, a ground strip along x under the hero, and the hero on it, activated.</summary>
	public static GameObject Build(Vector3 position, PlayerGun startingGun = null, PlayerGun defaultGun = null)
	{
		World();
		Ground(new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 10f));
		var hero = Hero(position, startingGun, defaultGun);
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

	/// <summary>A shootable enemy box on the "Enemy" layer with its Health; activated.</summary>
	public static Health Enemy(Vector3 position, int health = 5)
	{
		var go = Make("Enemy");
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		var h = go.AddComponent<Health>();
		h.startingHealth = h.maxHealth = health;
		var shootable = go.AddComponent<Shootable>();
		shootable.countInCombo = shootable.countTowardsAccuracy = true;
		go.active = true;
		return h;
	}
}
