/*
 * Builds a UI manager whose menu manager holds only a continue screen, plus an InfoMessage child
 * with half-second slides, a shared text mesh, three cached messages and a background renderer.
 * The tests drive InfoMessage either through a hero's PlayerDeath or directly. They read
 * visibility from the renderers' enabled flags and time the slides with Host.Run.
 */
using UnityEngine;
using Xunit;

/// <summary>J11: InfoMessage on the UI manager shows, queues and hides its cached messages through SlideOnOff.</summary>
public class J11_MessagesTests : GameTest
{
	InfoMessage info;
	UIMenu continueScreen;

	// Slide clips of half a second; the slide-on holds its last pose until the slide-off.
	public static SlideOnOff Slides(GameObject go)
	{
		var animation = go.AddComponent<Animation>();
		var slides = go.AddComponent<SlideOnOff>();
		slides.slideOn = new AnimationClip(go.name + "On", 0.5f);
		slides.slideOn.wrapMode = WrapMode.ClampForever;
		slides.slideOff = new AnimationClip(go.name + "Off", 0.5f);
		animation.AddClip(slides.slideOn, slides.slideOn.name);
		animation.AddClip(slides.slideOff, slides.slideOff.name);
		return slides;
	}

	static TextMesh Text(string name, Transform parent, string text)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// The MeshRenderer is added before the TextMesh so that .renderer exists; the background
		// is an empty text mesh used only for its renderer.
		go.AddComponent<MeshRenderer>();
		var mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	void BuildScene()
	{
		var ui = Inactive("UIManagers", null, "UIManager");
		continueScreen = Inactive("ContinueScreen", ui.transform).AddComponent<UIMenu>();
		ui.AddComponent<UIMenuManager>().menus = new[] { continueScreen };
		var go = Inactive("InfoMessage", ui.transform);
		info = go.AddComponent<InfoMessage>();
		info.slideOnOff = Slides(go);
		info.textObject = Text("Text", go.transform, "");
		// Cached indexes: 0 is GAME OVER, 1 is RELOAD and 2 is AMMO OUT, as read by Shows.
		info.cachedMessages = new[] { Text("GameOver", go.transform, "GAME OVER"), Text("Reload", go.transform, "RELOAD"), Text("Ammo", go.transform, "AMMO OUT") };
		info.backgroundRenderer = Text("Background", go.transform, "").renderer;
		go.active = true;
		ui.active = true;
		Inactive("Bin", null, "DynamicBin").active = true;
		Host.Frame();
	}

	bool Shows(int cached) { return info.cachedMessages[cached].renderer.enabled; }

	[Fact]
	public void J11_Messages_GameOverShowsHoldsThenHidesBeforeTheContinueScreen()
	{
		BuildScene();
		var hero = Inactive("Hero");
		var death = hero.AddComponent<PlayerDeath>();
		death.poolOfBlood = new GameObject("Blood");
		// The blood prefab sits under an inactive Prefabs object.
		death.poolOfBlood.transform.parent = Inactive("Prefabs").transform;
		death.bloodPoolSpawn = hero.transform;
		hero.active = true;

		hero.SendMessage("OnKill", true);
		Assert.True(Shows(0) && info.backgroundRenderer.enabled);
		Assert.False(Shows(1) || info.textObject.renderer.enabled);
		// Timeline: on screen at 0.9 s; at 1.1 s the continue screen is still hidden; by 1.7 s the
		// message has slid off and the continue screen is shown.
		Host.Run(0.9f);
		Assert.True(info.slideOnOff.OnScreen());
		Host.Run(0.2f);
		Assert.False(continueScreen.gameObject.active);
		Host.Run(0.6f);
		Assert.False(info.slideOnOff.OnScreen());
		Assert.True(continueScreen.gameObject.active);
	}

	[Fact]
	public void J11_Messages_QueuedMessageWaitsForTheShownOneToSlideOff()
	{
		BuildScene();
		info.QueueDisplay("Reload", false);
		// The second message waits. Its true argument is expected to turn the background on only
		// when it appears.
		info.QueueDisplay("Ammo Out", true);
		Assert.True(Shows(1) && !Shows(2) && !info.backgroundRenderer.enabled);
		Host.Run(0.9f);
		Assert.True(Shows(1));
		Host.Run(0.2f);
		Assert.True(Shows(2) && !Shows(1) && info.backgroundRenderer.enabled);
		Assert.Equal(0f, info.HideMessage("Reload"));
		// Hidden during its slide-on: the slide-off waits for the slide-on's end.
		Assert.InRange(info.HideMessage("ammo out"), 0.6f, 1f);
		Host.Run(1f);
		Assert.False(info.slideOnOff.OnScreen());

		// An uncached text goes on the shared mesh and is logged.
		info.Display("Hostage rescued", true, false);
		// The shown text is expected in upper case.
		Assert.Equal("HOSTAGE RESCUED", info.textObject.text);
		Assert.True(info.textObject.renderer.enabled && !Shows(2));
		Assert.Contains(Host.Log, l => l.Contains("not cached"));
	}
}
