/*
 * Builds a UI manager that holds PauseGameControl, slow time and a menu manager. Its pause menu's
 * AutomaticInvoke calls Pause when the menu is enabled and Unpause when it is disabled, so showing
 * or popping the pause menu drives the control. The tests expect focus loss to freeze scaled time
 * and sound and consume touches, and the pop to restore them. They also expect Pause calls to be
 * counted, with a slowed time scale of 0.2 coming back once every Unpause has arrived.
 */
using UnityEngine;
using Xunit;

/// <summary>J08: PauseGameControl on the UI manager stops scaled time and sound, and gives them back.</summary>
public class J08_PauseTests : GameTest
{
	GameObject ui;
	UIMenu hud, pause;

	/// <summary>
	/// Gives the object one InvokerComponent with a single listener, which calls the named method
	/// on the target.
	/// </summary>
	static InvokerComponent Fires(GameObject go, MonoBehaviour target, string method)
	{
		var invoker = go.AddComponent<InvokerComponent>();
		var listener = new Invoker.Listener();
		listener.target = target;
		listener.methodName = method;
		invoker.invoker.listeners = new[] { listener };
		return invoker;
	}

	// The UI manager as the level holds it: menus (HUD shown, pause menu pausing while it is shown), pause and slow time.
	void BuildScene()
	{
		ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<UIElementManager>();
		var control = ui.AddComponent<PauseGameControl>();
		ui.AddComponent<SlowTimeController>();
		ui.AddComponent<DeltaRealtimeUpdater>();
		hud = Inactive("InGame", ui.transform).AddComponent<UIMenu>();
		var pauseGo = Inactive("Pause", ui.transform);
		pause = pauseGo.AddComponent<UIMenu>();
		var auto = pauseGo.AddComponent<AutomaticInvoke>();
		auto.onEnabled = Fires(pauseGo, control, "Pause");
		auto.onDisabled = Fires(pauseGo, control, "Unpause");
		var manager = ui.AddComponent<UIMenuManager>();
		manager.menus = new[] { hud, pause };
		// The HUD is the default menu, so it is what remains when the pause menu is popped.
		manager.defaultMenu = hud;
		var autoPause = ui.AddComponent<AutoPauseOnFocusLost>();
		autoPause.menuManager = manager;
		autoPause.pauseMenu = pause;
		ui.active = true;
		Host.Frame();
	}

	[Fact]
	public void J08_Pause_FocusLostPushesPauseMenuAndPopGivesTimeBack()
	{
		BuildScene();
		Assert.Equal(1f, Time.timeScale);
		Host.Focus(false);
		Assert.True(pause.gameObject.active);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		float before = Time.time;
		var touch = new Touch();
		touch.position = new Vector2(100f, 100f);
		touch.phase = TouchPhase.Began;
		Host.SetTouches(touch);
		// For 0.5 s at time scale 0, Time.time must not move, and the touch that began during the
		// pause is expected to be marked processed.
		Host.Run(0.5f);
		Assert.Equal(before, Time.time);
		Assert.True(InputManager.inputData[0].processed);

		// Touches are cleared before the pop, so no stale touch reaches the restored HUD.
		Host.SetTouches();
		ui.GetComponent<UIMenuManager>().PopTransitionMenu();
		Assert.True(hud.gameObject.active && !pause.gameObject.active);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Host.Run(0.5f);
		// Half a second at scale 1 must advance Time.time; 0.4 leaves a margin below the full 0.5.
		Assert.True(Time.time > before + 0.4f);
	}

	[Fact]
	public void J08_Pause_CounterNeedsEveryUnpauseAndSlowTimeIsRestored()
	{
		BuildScene();
		ui.SendMessage("SlowTimeDefault");
		Host.Run(0.5f);
		Assert.Equal(0.2f, Time.timeScale, 4);
		ui.SendMessage("Pause");
		// The second Pause passes false, so two Unpauses are needed; one Unpause still leaves the
		// game paused.
		ui.SendMessage("Pause", false);
		Assert.Equal(0f, Time.timeScale);
		ui.SendMessage("Unpause");
		Assert.True(ui.GetComponent<PauseGameControl>().Paused);
		Assert.Equal(0f, Time.timeScale);
		Host.Run(0.2f);
		ui.SendMessage("Unpause");
		Assert.False(ui.GetComponent<PauseGameControl>().Paused);
		// The 0.2 s spent paused does not cancel slow time: once unpaused, the scale returns to
		// 0.2.
		Assert.Equal(0.2f, Time.timeScale, 4);

		// A pause without sound leaves the listener playing.
		ui.SendMessage("Pause", false);
		Assert.False(AudioListener.pause);
	}
}
