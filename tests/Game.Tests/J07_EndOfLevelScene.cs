/*
 * Builds, on every scene load, a scene with a persistent data root, a camera, a HUD, a hero, UI
 * managers with a score tally menu, and a chopper, so end-of-level tests start from a playable
 * level. StartLevel registers Build as Host.SceneLoaded and loads scene 2. Each later load,
 * including retries, runs Build again and reassigns the protected fields, so they always point at
 * the latest scene's objects. Build creates each object inactive, wires all its components, and
 * only then activates it, so every reference is in place when the components wake.
 */
using UnityEngine;

/// <summary>A level scene as J07's tests need it, rebuilt on each load: the hero, the chopper, the HUD, the tally.</summary>
public abstract class EndOfLevelScene : GameTest
{
	/// <summary>
	/// Build reads this when it wires ChopperReached.showTallyScreen, so a subclass must change it
	/// before StartLevel, or before the next load, for it to take effect.
	/// </summary>
	protected bool showTally = true;
	/// <summary>
	/// Build reassigns these on each load, so a copy taken before a reload still refers to the
	/// previous scene's objects.
	/// </summary>
	protected Timer timer;
	protected ComboCounter combo;
	protected StatCounter score;
	protected ScoreTally tally;
	protected GameObject ui, hero, model, chopper;

	/// <summary>
	/// Searched by tag on every access, so it finds the root from the latest Build.
	/// </summary>
	protected static PersistantLevelDataManager Progress { get { return GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>(); } }

	// A part of an object being built: active itself, woken when the object is activated.
	protected static GameObject Part(string name, Transform parent, string tag = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// With no tag given, the object keeps its default tag.
		if (tag != null) go.tag = tag;
		return go;
	}

	/// <summary>
	/// The clip is registered on the Animation under the same name it carries, and also returned,
	/// so callers can store it in a field and play it by name.
	/// </summary>
	static AnimationClip Clip(Animation animation, string name, float length)
	{
		var clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}

	static StatCounter Counter(string name, Transform parent) { return Part(name, parent).AddComponent<TextMesh>().gameObject.AddComponent<StatCounter>(); }

	static TextMesh Text(string name, Transform parent) { return Part(name, parent).AddComponent<TextMesh>(); }

	static SlideOnOff Slide(GameObject go)
	{
		var slide = go.AddComponent<SlideOnOff>();
		slide.slideOn = Clip(go.AddComponent<Animation>(), "SlideOn", 0.3f);
		// Reuses the Animation that the line above added, so these two lines must stay in this
		// order.
		slide.slideOff = Clip(go.animation, "SlideOff", 0.3f);
		return slide;
	}

	// Digit places of ten meshes each.
	static FastDigits Digits(string name, Transform parent, int places)
	{
		// With places = 4 this makes children name0 to name3, each with ten children named 0 to 9,
		// which is 44 text meshes in all.
		var digits = Part(name, parent).AddComponent<FastDigits>();
		digits.digits = new FastDigit[places];
		for (int p = 0; p < places; p++)
		{
			var place = digits.digits[p] = Part(name + p, digits.transform).AddComponent<FastDigit>();
			place.digits = new TextMesh[10];
			for (int n = 0; n < 10; n++)
				place.digits[n] = Part(n.ToString(), place.transform).AddComponent<MeshRenderer>().gameObject.AddComponent<TextMesh>();
		}
		return digits;
	}

	static UIMenu Menu(string name, Transform parent, float onLength)
	{
		var menu = Part(name, parent).AddComponent<UIMenu>();
		// The menu has exactly one transition, whose On clip is later given the tally event in
		// Build.
		var on = new UIMenu.UIMenuTransition();
		on.animation = Clip(menu.gameObject.AddComponent<Animation>(), name + "On", onLength);
		menu.transitions = new[] { on };
		return menu;
	}

	// A level scene: the persistent root, camera, HUD, a light hero, the UI managers with the tally, the chopper.
	void Build(int index)
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistantDataSingleton>();
		// There is one LevelData per entry in Host.Scenes, so the scene list must be set before
		// the first load. With five scenes this makes Level0 to Level4, each with medal thresholds
		// 100, 200 and 300.
		for (int i = 0; i < Host.Scenes.Length; i++)
			Part("Level" + i, root.transform).AddComponent<LevelData>().medalAwardValues = new[] { 100, 200, 300 };
		var levels = root.AddComponent<PersistantLevelDataManager>();
		levels.chapterLevelCount = 3;
		levels.chapterNames = new[] { "Jungle" };
		root.AddComponent<ScoreReporter>();
		root.AddComponent<PersistantGameCenterListener>();
		root.AddComponent<PersistRecorder>();
		root.active = true;
		var rig = Inactive("CameraRig");
		Part("Camera", rig.transform, "MainCamera").AddComponent<Camera>();
		rig.active = true;

		var hud = Inactive("HUD");
		timer = Part("Timer", hud.transform, "Timer").AddComponent<Timer>();
		Part("Music", hud.transform, "MusicController").AddComponent<AudioSource>().gameObject.AddComponent<MusicController>();
		var scoreCounter = Part("Score", hud.transform, "ScoreCounter").AddComponent<ScoreCounter>();
		// score is the Total counter, a child of the ScoreCounter object. The tally reads it, and
		// StartLevel finds the ScoreCounter through its parent.
		scoreCounter.scoreCounter = score = Counter("Total", scoreCounter.transform);
		scoreCounter.hudDisplayScoreCounter = Counter("Display", scoreCounter.transform);
		scoreCounter.slideOnOff = Slide(scoreCounter.gameObject);
		combo = Part("Combo", hud.transform, "ComboCounter").AddComponent<ComboCounter>();
		combo.slideOnOff = Slide(combo.gameObject);
		// Reuses the Animation that Slide added on the line above, so Slide must run first.
		combo.animationNode = combo.animation;
		combo.comboHitsGainAnimation = Clip(combo.animation, "Hits", 0.2f);
		combo.comboTimeoutAnimation = Clip(combo.animation, "Timeout", 1f);
		combo.comboCounter = Counter("Hits", combo.transform);
		combo.multiplyCounter = Counter("Multiplier", combo.transform);
		combo.multiplierCount = Digits("MultiplierDigits", combo.transform, 1);
		hud.active = true;

		hero = Inactive("Hero", null, "Player");
		hero.transform.position = new Vector3(-3f, 0f, 0f);
		hero.AddComponent<Rigidbody>().useGravity = false;
		hero.AddComponent<BoxCollider>();
		var set = hero.AddComponent<Animation>().gameObject.AddComponent<PlayerAnimationSet>();
		set.idleAnimation = Clip(hero.animation, "Idle", 1f);
		set.specialAnimation = Clip(hero.animation, "Special", 1f);
		hero.AddComponent<PlayerAnimation>().defaultAnimations = set;
		hero.GetComponent<PlayerAnimation>().animationNode = hero.animation;
		var shooting = hero.AddComponent<PlayerShooting>();
		shooting.activated = shooting.useStartingGun = false;
		shooting.recoilAnimationNode = hero.animation;
		shooting.aimRotationAnimation = Clip(hero.animation, "Yaw", 1f);
		shooting.aimRotationPitchAnimation = Clip(hero.animation, "Pitch", 1f);
		Part("Hip", hero.transform).AddComponent<MeshRenderer>();
		Part("Wrist_Right", hero.transform);
		model = Part("Model", hero.transform, "HeroModel");
		hero.active = true;

		ui = Inactive("UIManagers", null, "UIManager");
		var tallyMenu = Menu("Tally", ui.transform, 1f);
		// The event fires 0.5 s into the tally's 1 s slide-on. It reaches ScoreTally because
		// ScoreTally is added to the same object that owns the menu's Animation.
		tallyMenu.transitions[0].animation.AddEvent(new AnimationEvent { functionName = "TallyScore", time = 0.5f });
		var t = tallyMenu.transform;
		tally = tallyMenu.gameObject.AddComponent<ScoreTally>();
		tally.scoreCounter = score;
		var medals = tally.medalDisplay = Part("Medals", t).AddComponent<MedalDisplay>();
		medals.medalRenderers = new Renderer[3];
		medals.emptyMedalRenderers = new Renderer[3];
		for (int i = 0; i < 3; i++)
		{
			medals.medalRenderers[i] = Part("Medal" + i, medals.transform).AddComponent<MeshRenderer>();
			medals.emptyMedalRenderers[i] = Part("Empty" + i, medals.transform).AddComponent<MeshRenderer>();
		}
		tally.headingTop = Text("Top", t); tally.headingBottom = Text("Bottom", t); tally.highscoreGUI = Text("Highscore", t);
		tally.chapterNameGUI = Text("Chapter", t); tally.chapterScoreGUI = Text("ChapterScore", t); tally.chapterRankingGUI = Text("Rank", t);
		tally.totalScoreGUI = Digits("TotalDigits", t, 4);
		// A single BlinkerParameters component is shared by all three blinkers.
		tally.highscoreBlinkerParameters = tally.chapterScoreBlinkerParameters = tally.chapterRankingBlinkerParameters = Part("Blink", t).AddComponent<BlinkerParameters>();
		tally.enableElements = new[] { Part("Next", t).AddComponent<BoxCollider>().gameObject.AddComponent<UIElement>() };
		tally.enableElements[0].startDisabled = true;
		var menus = ui.AddComponent<UIMenuManager>();
		// Index 0 is the tally and index 1 is a level select menu with a 0.5 s slide-on, which is
		// found by its name LevelSelect.
		menus.menus = new[] { tallyMenu, Menu("LevelSelect", ui.transform, 0.5f) };
		ui.AddComponent<ShowMenu>().options.menuName = "Tally";
		var transition = ui.AddComponent<EndScreenSceneTransition>();
		transition.menuManager = menus;
		transition.missionControl = ui.AddComponent<MissionControl>();
		// Matches scene 1 in the list that StartLevel sets.
		transition.missionControl.baseCamp = "BaseCamp";
		ui.active = true;

		chopper = Inactive("Chopper");
		// The hero starts at x = -3 and the chopper at x = 2, 5 units apart.
		chopper.transform.position = new Vector3(2f, 0f, 0f);
		var reached = chopper.AddComponent<ChopperReached>();
		reached.chopperTakeOffAnimation = Clip(chopper.AddComponent<Animation>(), "TakeOff", 2f);
		reached.showTallyScreen = showTally;
		Part("HeroAttatchPoint", chopper.transform).transform.localPosition = new Vector3(0f, 3f, 0f);
		Part("CameraAttachNode", chopper.transform);
		// The trigger sits on a child object, not on the chopper root.
		Part("Trigger", chopper.transform).AddComponent<ChopperTrigger>().gameObject.AddComponent<BoxCollider>().isTrigger = true;
		chopper.active = true;
	}

	// The game at the start of Jungle1 (scene 2), 250 points scored and a 4-hit combo running.
	protected void StartLevel()
	{
		// Index 2 is Jungle1, index 1 is BaseCamp, and index 4 is the last level.
		Host.Scenes = new[] { "Splash", "BaseCamp", "Jungle1", "Jungle2", "Jungle3" };
		Host.SceneLoaded = Build;
		Application.LoadLevel(2);
		Host.Frame();
		// Two frames pass after the load before score and combo are used, because both fields are
		// set by Build.
		Host.Frame();
		score.transform.parent.GetComponent<ScoreCounter>().AddScore(250);
		combo.AddCombo(4);
	}
}
