/*
 * Tests UIMenuManager's menu stack against four menus whose transitions are one-clip animations of
 * set lengths, so a test can tell when each menu should show or hide by running Host time past
 * those lengths. BuildScene builds the menus under an inactive UI root, gives Options the backdrop
 * and a ShowMenu that pushes Options, then activates the root and runs one frame so the default
 * menu comes up. Each test drives transitions and checks which menu objects are active.
 */
using UnityEngine;
using Xunit;

/// <summary>J04: the menu stack of UIMenuManager and its UIMenus' on and off transitions.</summary>
public class J04_MenusTests : GameTest
{
	UIMenuManager manager;
	UIMenu main, options, pause, back;

	static AnimationClip Clip(string name, float length)
	{
		var clip = new AnimationClip();
		clip.name = name;
		// One curve keyed from 0 to length, so the clip lasts that many seconds.
		clip.SetCurve("", typeof(Transform), "localPosition.x", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, 1f)));
		return clip;
	}

	// A menu under the UI manager, its Animation holding a clip per (type, direction, length) given.
	UIMenu Menu(string name, Transform parent, params object[] clips)
	{
		var go = Inactive(name, parent);
		var animation = go.AddComponent<Animation>();
		var menu = go.AddComponent<UIMenu>();
		// The params come in threes: transition type, direction, then length.
		menu.transitions = new UIMenu.UIMenuTransition[clips.Length / 3];
		for (int i = 0; i < clips.Length; i += 3)
		{
			var t = new UIMenu.UIMenuTransition();
			// Unboxing needs exact types, so each length must be passed as a float literal (0.5f);
			// a double would throw InvalidCastException.
			t.transitionType = (UIMenuManager.TransitionType)clips[i];
			t.direction = (UIMenu.UIMenuTransition.Direction)clips[i + 1];
			// The step index i makes each clip name unique within the menu.
			t.animation = Clip(name + i, (float)clips[i + 2]);
			animation.AddClip(t.animation, t.animation.name);
			menu.transitions[i / 3] = t;
		}
		// Activated only after the transitions are filled in, so the menu's Awake runs with them
		// in place.
		go.active = true;
		return menu;
	}

	const UIMenuManager.TransitionType F = UIMenuManager.TransitionType.Forward, B = UIMenuManager.TransitionType.Back;
	const UIMenu.UIMenuTransition.Direction On = UIMenu.UIMenuTransition.Direction.On, Off = UIMenu.UIMenuTransition.Direction.Off;

	void BuildScene()
	{
		var ui = Inactive("UIManagers", null, "UIManager");
		// Main: forward on 0.5, forward off 0.3, back on 0.7. Pause has no transitions at all.
		main = Menu("Main", ui.transform, F, On, 0.5f, F, Off, 0.3f, B, On, 0.7f);
		options = Menu("Options", ui.transform, F, On, 0.6f, F, Off, 0.4f, B, Off, 0.1f);
		pause = Menu("Pause", ui.transform);
		back = Menu("Backdrop", ui.transform, F, On, 0.2f, F, Off, 0.2f, B, Off, 0.25f);
		options.menuBackground = back;
		// Added while the root is inactive, so the manager's Awake sees its menus and default once
		// the root is activated.
		manager = ui.AddComponent<UIMenuManager>();
		manager.menus = new[] { main, options, pause, back };
		manager.defaultMenu = main;
		var show = ui.AddComponent<ShowMenu>();
		show.options.menuName = "Options";
		show.options.stackOption = UIMenuManager.StackOptions.Push;
		ui.AddComponent<DeltaRealtimeUpdater>();
		ui.active = true;
		Host.Frame();
	}

	/// <summary>
	/// An active GameObject counts as shown.
	/// </summary>
	static bool Shown(UIMenu menu) { return menu.gameObject.active; }

	[Fact]
	public void J04_Menus_PushPopAndClear()
	{
		BuildScene();
		Assert.True(Shown(main));
		Assert.False(Shown(options) || Shown(pause) || Shown(back));
		Assert.Same(manager, main.currentMenuManager);

		// A button's ShowMenu pushes Options (and its backdrop) over Main, which plays off and hides.
		manager.GetComponent<ShowMenu>().Show();
		Assert.True(manager.Transitioning);
		Assert.True(Shown(options) && Shown(back) && Shown(main));
		// 0.35 passes Main's 0.3 forward off; the next 0.3 passes Options' 0.6 forward on.
		Host.Run(0.35f);
		Assert.False(Shown(main));
		Host.Run(0.3f);
		Assert.False(manager.Transitioning);

		// Back pops to Main: Options off 0.1, Main back-on 0.7, backdrop back-off 0.25.
		Assert.Equal(0.7f, manager.PopTransitionMenu(B), 4);
		Assert.True(Shown(main));
		Host.Run(0.3f);
		Assert.False(Shown(options) || Shown(back));

		// Clear empties the stack, so popping Pause leaves nothing shown.
		Assert.Equal(0.3f, manager.TransitionToMenu("Pause", F, UIMenuManager.StackOptions.Clear), 4);
		Host.Run(0.35f);
		Assert.True(Shown(pause) && !Shown(main));
		// Pause has no clips and nothing is left below it, so 0 is expected.
		Assert.Equal(0f, manager.PopTransitionMenu());
		Assert.False(Shown(pause) || Shown(main) || Shown(options));
	}

	[Fact]
	public void J04_Menus_PopReturnsToPushedMenuAndRepeatedOffIsCancelled()
	{
		BuildScene();
		// Pop replaces Main with Pause; Push then Pop of Options comes back to Pause.
		Assert.Equal(0.3f, manager.TransitionToMenu(pause, F, UIMenuManager.StackOptions.Pop), 4);
		Assert.Equal(0.6f, manager.TransitionToMenu(options, F, UIMenuManager.StackOptions.Push), 4);
		Host.Run(0.5f);
		Assert.False(Shown(main) || Shown(pause));
		manager.PopTransitionMenu(F);
		Host.Run(0.5f);
		Assert.True(Shown(pause) && !Shown(options));

		// A menu shown again while its off transition plays stays shown.
		manager.TransitionToMenu(main, F, UIMenuManager.StackOptions.Push);
		manager.PopTransitionMenu(F);
		manager.TransitionToMenu(main, F, UIMenuManager.StackOptions.Push);
		Host.Run(1f);
		Assert.True(Shown(main));
		Assert.Same(manager, main.currentMenuManager);
	}

	[Fact]
	public void J04_Menus_PopMenuAndClearSwapBackgroundsAtOnce()
	{
		BuildScene();
		manager.ShowMenu("Options", UIMenuManager.StackOptions.Push);
		Assert.True(Shown(options) && Shown(back) && !Shown(main));
		manager.PopMenu();
		Assert.True(Shown(main) && !Shown(options) && !Shown(back));

		// Clear hides the top menu and forgets the rest; keeping it leaves nothing below it.
		manager.ShowMenu(options, UIMenuManager.StackOptions.Push);
		manager.ClearMenuStack(true);
		manager.PopMenu();
		Assert.False(Shown(options) || Shown(back) || Shown(main));
		manager.ShowMenu(pause, UIMenuManager.StackOptions.Push);
		manager.ClearMenuStack();
		Assert.False(Shown(pause));
		manager.ShowMenu(options, UIMenuManager.StackOptions.Push);
		manager.ClearMenuStack();
		Assert.False(Shown(options) || Shown(back));
	}

	[Fact]
	public void J04_Menus_TransitionsRunInRealTimeWhilePaused()
	{
		BuildScene();
		// With game time stopped, the 0.7 run still has to pass Options' 0.6 forward on.
		Time.timeScale = 0f;
		manager.TransitionToMenu("Options", F, UIMenuManager.StackOptions.Push);
		Host.Run(0.7f);
		Assert.False(manager.Transitioning || Shown(main));
		Assert.True(Shown(options));
	}

	[Fact]
	public void J04_Menus_SceneSpecificSetupShowsTheSceneDefault()
	{
		// Activated before the UI is built, and Pause rather than Main is expected to come up.
		var setup = Inactive("SceneSetup");
		setup.AddComponent<SceneSpecificSetup>().defaultMenuName = "Pause";
		setup.active = true;
		BuildScene();
		// 0.5 passes Main's 0.3 forward off.
		Host.Run(0.5f);
		Assert.True(Shown(pause) && !Shown(main));
		manager.PopTransitionMenu();
		Assert.False(Shown(pause) || Shown(main));
	}
}
