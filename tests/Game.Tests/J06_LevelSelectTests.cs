/*
 * Builds the menu scene in code and checks level select end to end. Host.SceneLoaded runs Build
 * for each load: it always adds a persistent root with one LevelData per scene, and for scene 1
 * only it adds saved progress, the UI camera, two chapter buttons and the level select panel. The
 * first test taps screen points found by projecting world positions through the UI camera. The
 * second calls the manager's chapter and medal rules directly. Chapters hold three levels starting
 * at index 2, so Jungle is levels 2 to 4 and Desert 5 to 7.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J06: the chapter buttons and the level buttons show the saved progress; tapping an unlocked level loads it.</summary>
public class J06_LevelSelectTests : GameTest
{
	/// <summary>
	/// Created active, unlike Inactive, so it runs as soon as its parent does.
	/// </summary>
	static GameObject Part(string name, Transform parent, int layer = 0)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.layer = layer;
		return go;
	}

	static Invoker.Listener Listen(Object target, string method)
	{
		var listener = new Invoker.Listener();
		listener.target = target;
		listener.methodName = method;
		return listener;
	}

	// The level button prefab: medals on its root, the text and the tappable launcher under its "Position" node.
	static GameObject LevelButtonPrefab(int ui)
	{
		// The prefab sits under its own inactive Prefabs holder, so it never runs in place; ui is
		// the layer index the tappable part goes on.
		var prefab = Part("LevelButtonPrefab", Inactive("Prefabs").transform);
		var medals = prefab.AddComponent<MedalDisplay>();
		medals.medalRenderers = new Renderer[3];
		for (int i = 0; i < 3; i++) medals.medalRenderers[i] = Part("Medal" + i, prefab.transform).AddComponent<MeshRenderer>();
		var position = Part("Position", prefab.transform);
		Part("LevelButtonText", position.transform).AddComponent<TextMesh>();
		var button = Part("LevelButton", position.transform, ui);
		button.AddComponent<BoxCollider>().size = new Vector3(8f, 1.5f, 0.1f);
		button.AddComponent<UIElement>();
		var launcher = button.AddComponent<LevelLauncher>();
		// A tap calls LaunchLevel on the launcher on the same object.
		button.AddComponent<UIButton>().onTappedEvent.listeners = new[] { Listen(launcher, "LaunchLevel") };
		return prefab;
	}

	static TextMesh Text(string name, Transform parent) { return Part(name, parent).AddComponent<TextMesh>(); }

	// The menu scene: the persistent root with level 2 finished at 250 points, the UI camera and managers,
	// two chapter buttons and the level select panel.
	static void Build(int index)
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistantDataSingleton>();
		// One LevelData per scene keeps the children's order in step with scene indices. The
		// thresholds 100, 200 and 300 give three possible medals per level.
		for (int i = 0; i < Host.Scenes.Length; i++)
		{
			var data = Part("Level" + i, root.transform).AddComponent<LevelData>();
			data.medalAwardValues = new[] { 100, 200, 300 };
			data.displayName = Host.Scenes[i];
		}
		var levels = root.AddComponent<PersistantLevelDataManager>();
		levels.chapterLevelCount = 3;
		levels.chapterNames = new[] { "Jungle", "Desert" };
		root.AddComponent<PersistantGameCenterListener>();
		root.active = true;
		// Only the menu scene gets progress and UI. Other loads, including the rules test's
		// Build(0), stop after the root.
		if (index != 1) return;
		// 250 beats the 100 and 200 thresholds, so level 2 earns two medals. As the assertions
		// show, unlocking level 2 leaves level 3 open and level 4 locked.
		levels.SetHighscore(2, 250);
		levels.UnlockLevel(2);

		int ui = LayerMask.NameToLayer("UI");
		var cam = Inactive("UICamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		var camera = cam.AddComponent<Camera>();
		camera.cullingMask = 1 << ui;
		camera.depth = 1;
		cam.active = true;

		// Kept inactive until every reference below is set.
		var managers = Inactive("UIManagers", null, "UIManager");
		managers.AddComponent<UIElementManager>();
		var chapterButtons = new UIButton[2];
		var menus = managers.AddComponent<UIMenuManager>();
		var transition = managers.AddComponent<EndScreenSceneTransition>();
		transition.menuManager = menus;
		transition.missionControl = managers.AddComponent<MissionControl>();
		for (int c = 0; c < 2; c++)
		{
			var chapter = Part("Chapter" + c, managers.transform, ui);
			// Chapter 0 sits at x = -6 and chapter 1 at x = 6, both at y = 3, which the test's tap
			// points project.
			chapter.transform.position = new Vector3(-6f + 12f * c, 3f, 0f);
			chapter.AddComponent<BoxCollider>();
			chapter.AddComponent<UIElement>();
			chapter.AddComponent<ChapterUnlock>().chapterIndex = c;
			var counter = chapter.AddComponent<ChapterMedalCounter>();
			counter.chapterNumber = c;
			counter.chapterName = Text("Name", chapter.transform);
			counter.medalCounter = Text("Medals", chapter.transform);
			chapterButtons[c] = chapter.AddComponent<UIButton>();
		}
		var select = Part("LevelSelect", managers.transform).AddComponent<LevelSelectButtons>();
		select.levelButtonParent = Part("Buttons", select.transform).transform;
		select.levelButtonParent.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		select.scroller = select.levelButtonParent.gameObject.AddComponent<UIDragScroll>();
		select.LevelButtonPrefab = LevelButtonPrefab(ui);
		// Each level button's Position node is offset by this times its index, so button 1 sits at
		// y = -2 and button 2 at y = -4.
		select.levelButtonSpacing = new Vector3(0f, -2f, 0f);
		select.gameObject.AddComponent<LevelDataLoadedListener>();
		// Each chapter button shows its chapter's levels.
		for (int c = 0; c < 2; c++)
		{
			var listener = Listen(select, "DisplayLevelsFromChapter");
			// The chapter index reaches DisplayLevelsFromChapter as its int argument.
			listener.intArgument = c;
			chapterButtons[c].onTappedEvent.listeners = new[] { listener };
		}
		managers.active = true;
	}

	static Transform Button(int i) { return GameObject.Find("Buttons").transform.GetChild(i); }

	/// <summary>
	/// A tap is a Began frame then an Ended frame at one point; touches are cleared afterwards so
	/// the next frame sees none.
	/// </summary>
	static void Tap(float y, float x = 512f)
	{
		foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			var touch = new Touch();
			touch.position = new Vector2(x, y);
			touch.phase = phase;
			Host.SetTouches(touch);
			Host.Frame();
		}
		Host.SetTouches();
	}

	[Fact]
	public void J06_LevelSelect_ShowsProgressAndTapLoadsUnlockedLevel()
	{
		Host.Scenes = new[] { "Splash", "Menu", "Jungle1", "Jungle2", "Jungle3", "Desert1", "Desert2", "Desert3" };
		Host.SceneLoaded = Build;
		Application.LoadLevel(1);
		Host.Frame();
		Host.Frame();
		Host.Frame();
		// Chapter 0 has level 2's 2 medals out of 3 levels × 3 = 9.
		Assert.Equal("2/9", GameObject.Find("Chapter0").GetComponent<ChapterMedalCounter>().medalCounter.text);
		Assert.Equal("Desert", GameObject.Find("Chapter1").GetComponent<ChapterMedalCounter>().chapterName.text);
		Assert.Equal("0/9", GameObject.Find("Chapter1").GetComponent<ChapterMedalCounter>().medalCounter.text);
		Assert.Equal(UIElement.UIElementState.Normal, GameObject.Find("Chapter0").GetComponent<UIElement>().State);
		// Chapter 1 is disabled while its first level, 5, is locked.
		Assert.Equal(UIElement.UIElementState.Disabled, GameObject.Find("Chapter1").GetComponent<UIElement>().State);

		Assert.Equal(3, GameObject.Find("Buttons").transform.childCount);
		Assert.Equal(new Vector3(0f, -2f, 0f), Button(1).Find("Position").localPosition);
		Assert.Equal("Jungle2", Button(1).GetComponentInChildren<TextMesh>().text);
		Assert.Equal(2, System.Array.FindAll(Button(0).GetComponent<MedalDisplay>().medalRenderers, r => r.enabled).Length);
		Assert.Empty(System.Array.FindAll(Button(1).GetComponent<MedalDisplay>().medalRenderers, r => r.enabled));
		// Button 2 launches level 4, the last Jungle level, which is still locked.
		Assert.Equal(4, Button(2).GetComponentInChildren<LevelLauncher>().levelIndex);
		Assert.Equal(UIElement.UIElementState.Disabled, Button(2).GetComponentInChildren<UIElement>().State);

		// The locked chapter's button changes nothing; unlocked and shown again, it lists its levels,
		// and the first chapter's button lists the first chapter's again.
		float chapterY = 384f + 3f / Mathf.Tan(30f * Mathf.Deg2Rad) / 10f * 384f;
		// With the camera 10 units back and a 60° vertical field of view, the visible half-height
		// at the buttons is 10 · tan 30° ≈ 5.77. So y = 3 lands 3/5.77 × 384 ≈ 200 px above the
		// 384 centre. Likewise x = ±6, divided by 5.77 × 1024/768 ≈ 7.70, lands about 399 px
		// either side of 512.
		float chapterX = 6f / (Mathf.Tan(30f * Mathf.Deg2Rad) * 10f * 1024f / 768f) * 512f;
		// Tapping the locked Desert chapter leaves the Jungle levels listed.
		Tap(chapterY, 512f + chapterX);
		Assert.Equal("Jungle1", Button(0).GetComponentInChildren<TextMesh>().text);
		// Unlocking level 4 opens level 5, the first Desert level, and with it chapter 1.
		GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>().UnlockLevel(4);
		var chapter1 = GameObject.Find("Chapter1");
		// Deactivated and reactivated so the chapter button is shown again after the unlock, with
		// a frame to take effect.
		chapter1.active = false;
		chapter1.active = true;
		Host.Frame();
		Tap(chapterY, 512f + chapterX);
		Assert.Equal(new[] { "Desert1", "Desert2", "Desert3" }, new[] { 0, 1, 2 }.Select(i => Button(i).GetComponentInChildren<TextMesh>().text));
		// The third Desert button now launches level 7.
		Assert.Equal(7, Button(2).GetComponentInChildren<LevelLauncher>().levelIndex);
		Assert.Equal(UIElement.UIElementState.Normal, Button(0).GetComponentInChildren<UIElement>().State);
		// Desert2, level 6, is still locked.
		Assert.Equal(UIElement.UIElementState.Disabled, Button(1).GetComponentInChildren<UIElement>().State);
		Tap(chapterY, 512f - chapterX);
		Assert.Equal("Jungle2", Button(1).GetComponentInChildren<TextMesh>().text);
		Assert.Equal(UIElement.UIElementState.Normal, Button(1).GetComponentInChildren<UIElement>().State);
		Assert.Equal(UIElement.UIElementState.Disabled, Button(2).GetComponentInChildren<UIElement>().State);

		// The locked third level ignores a tap; the unlocked second one loads.
		Tap(384f - 4f / Mathf.Tan(30f * Mathf.Deg2Rad) / 10f * 384f);
		// The tap above aims at button 2 at world y = -4, about 4/5.77 × 384 ≈ 266 px below
		// centre. Level 4 is locked, so the menu, scene 1, stays loaded.
		Host.Run(0.5f);
		Assert.Equal(1, Application.loadedLevel);
		// Button 1 at y = -2 lands about 133 px below centre. Level 3, shown as Jungle2, is
		// unlocked and loads within 0.5 s.
		Tap(384f - 2f / Mathf.Tan(30f * Mathf.Deg2Rad) / 10f * 384f);
		Host.Run(0.5f);
		Assert.Equal("Jungle2", Application.loadedLevelName);
	}

	[Fact]
	public void J06_ChapterRules_MedalThresholdsChapterSumsAndIndices()
	{
		Host.Scenes = new[] { "Splash", "Menu", "Jungle1", "Jungle2", "Jungle3", "Desert1", "Desert2", "Desert3" };
		// Build(0) adds only the root, so the rules are checked on the manager without any UI.
		Build(0);
		var m = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>();
		// Chapter 1 covers scene indices 5 to 7.
		Assert.Equal(new[] { 5, 6, 7 }, m.GetChapterLevelIndices(1));
		m.SetHighscore(2, 100);
		m.SetHighscore(3, 101);
		m.SetHighscore(4, 301);
		m.SetHighscore(5, 300);
		// A lower score after 301 leaves level 4's high score at 301, as the medal count and
		// chapter score below show.
		m.SetHighscore(4, 50);
		// A score equal to a threshold does not earn its medal.
		Assert.Equal(new[] { 0, 1, 3, 2 }, new[] { m.GetMedalEarnedCount(2), m.GetMedalEarnedCount(3), m.GetMedalEarnedCount(4), m.GetMedalEarnedCount(5) });
		// Chapter 0 sums 0 + 1 + 3 = 4 medals; chapter 1 has only level 5's 2.
		Assert.Equal(4, m.GetChapterMedalEarnedCount(0));
		Assert.Equal(2, m.GetChapterMedalEarnedCount(1));
		Assert.Equal(9, m.GetChapterMaxMedals(1));
		// Takes a level index and sums its chapter's high scores. Level 3 in chapter 0 gives 100 +
		// 101 + 301 = 502; level 7 in chapter 1 gives level 5's 300.
		Assert.Equal(502, m.GetChapterScore(3));
		Assert.Equal(300, m.GetChapterScore(7));
		// Level 4 ends Jungle, while level 5 starts Desert.
		Assert.True(m.IsLastLevelOfChapter(4));
		Assert.False(m.IsLastLevelOfChapter(5));
		Assert.Equal("Desert", m.GetChapterNameByLevelIndex(7));
		Assert.Equal("Jungle", m.GetHeadingTopText(4));
		// The last level of a chapter gets COMPLETE; other levels, like 3, get ACCOMPLISHED.
		Assert.Equal("COMPLETE", m.GetHeadingBottomText(4));
		Assert.Equal("ACCOMPLISHED", m.GetHeadingBottomText(3));
		Assert.False(m.ChapterUnlocked(1));
		// Opens level 5 and with it chapter 1, but level 6 stays locked.
		m.UnlockLevel(4);
		Assert.True(m.ChapterUnlocked(1));
		Assert.False(m.LevelUnlocked(6));
	}
}
