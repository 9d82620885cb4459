using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Counts the calls a button's listener receives.</summary>
public class TapCounter : MonoBehaviour
{
	public int taps, cancels, downs, ups;
	public void Tapped() { taps++; }
	public void Canceled() { cancels++; }
	public void Down() { downs++; }
	public void Up() { ups++; }
}

/// <summary>J05: a touch reaches a UIButton through InputManager, UIElementManager and UIElement.</summary>
public class J05_TouchUITests : GameTest
{
	TapCounter counter;

	internal static Invoker.Listener Listen(MonoBehaviour target, string method)
	{
		var listener = new Invoker.Listener();
		listener.target = target;
		listener.methodName = method;
		return listener;
	}

	void BuildScene() { counter = UIScene().AddComponent<TapCounter>(); }

	// The UI manager object with its UIElementManager, and the camera that draws the UI layer.
	internal static GameObject UIScene()
	{
		var ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<UIElementManager>();
		ui.AddComponent<DeltaRealtimeUpdater>();
		ui.active = true;
		var cam = Inactive("UICamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		var camera = cam.AddComponent<Camera>();
		camera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		camera.depth = 1;
		cam.active = true;
		return ui;
	}

	// An element at z in front of the UI camera, filling the middle of the screen (built inactive).
	internal static GameObject Element(string name, float z, float size = 4f)
	{
		var go = Inactive(name);
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.position = new Vector3(0f, 0f, z);
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.1f);
		go.AddComponent<UIElement>();
		go.AddComponent<AudioSource>();
		return go;
	}

	UIButton Button(string name, float z, bool startDisabled = false)
	{
		var go = Element(name, z);
		go.GetComponent<UIElement>().startDisabled = startDisabled;
		var button = go.AddComponent<UIButton>();
		button.onUpEvent.listeners = new[] { Listen(counter, "Up") };
		button.onTappedEvent.listeners = new[] { Listen(counter, "Tapped") };
		button.onCanceledEvent.listeners = new[] { Listen(counter, "Canceled") };
		button.onDownEvent.listeners = new[] { Listen(counter, "Down") };
		go.active = true;
		return button;
	}

	static Touch At(TouchPhase phase, float x = 512f, float y = 384f)
	{
		var touch = new Touch();
		touch.position = new Vector2(x, y);
		touch.phase = phase;
		touch.deltaTime = 1f / 60f;
		return touch;
	}

	internal static void Tap() { Drag(384f, 384f, 0f); }

	// Pressed at y, moved to toY (unless the same), released there, then given time to settle; at the
	// device's 30 frames a second, so each frame has a physics step to carry a rigidbody's move.
	internal static void Drag(float y, float toY, float settle = 0.1f)
	{
		Host.SetTouches(At(TouchPhase.Began, 512f, y));
		Host.Frame(1f / 30f);
		if (toY != y)
		{
			Host.SetTouches(At(TouchPhase.Moved, 512f, toY));
			Host.Frame(1f / 30f);
		}
		Host.SetTouches(At(TouchPhase.Ended, 512f, toY));
		Host.Frame(1f / 30f);
		Host.Run(settle, 1f / 30f);
	}

	[Fact]
	public void J05_TouchUI_TapFiresButtonAndDisabledGetsNothing()
	{
		BuildScene();
		var button = Button("Fire", 0f);
		Host.Frame();
		Tap();
		Assert.Equal(1, counter.taps);
		// The button used the touch, so gameplay reading it this frame sees it processed.
		Assert.True(InputManager.inputData[0].processed);
		Host.SetTouches();
		Host.Frame();
		Assert.Empty(InputManager.inputData);

		var element = button.GetComponent<UIElement>();
		element.Disable();
		Assert.Equal(LayerMask.NameToLayer("Disabled"), button.gameObject.layer);
		Tap();
		Assert.Equal(1, counter.taps);
		Assert.False(InputManager.inputData[0].processed);

		element.Enable();
		Tap();
		Assert.Equal(2, counter.taps);
	}

	[Fact]
	public void J05_TouchUI_DisabledFrontElementLetsTouchThroughAndSlideOffCancels()
	{
		BuildScene();
		var front = Button("Front", -1f, true);
		var backButton = Button("Back", 0f);
		Host.Frame();
		Tap();
		Assert.Equal(UIElement.UIElementState.Disabled, front.GetComponent<UIElement>().State);
		Assert.Equal(1, counter.taps);

		// Pressed on the button, then slid off it: cancelled, no tap.
		Host.SetTouches(At(TouchPhase.Began));
		Host.Frame();
		Assert.Equal(UIElement.UIElementState.Active, backButton.GetComponent<UIElement>().State);
		Host.SetTouches(At(TouchPhase.Moved, 20f, 20f));
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Ended, 20f, 20f));
		Host.Frame();
		Assert.Equal(1, counter.cancels);
		Assert.Equal(1, counter.taps);
		Assert.Equal(UIElement.UIElementState.Normal, backButton.GetComponent<UIElement>().State);
	}

	[Fact]
	public void J05_TouchUI_DragGivenUpPassesToElementBeneath()
	{
		BuildScene();
		var front = Button("Front", -1f);
		front.ignoreInputOnMove = true;
		Button("Back", 0f);
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Began));
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Moved, 530f, 384f));
		Host.Frame();
		Host.SetTouches(At(TouchPhase.Ended, 530f, 384f));
		Host.Frame();
		// Front was pressed then gave the drag up; Back took it as a press and was released on: a tap.
		Assert.Equal(2, counter.downs);
		Assert.Equal(1, counter.cancels);
		Assert.Equal(1, counter.taps);
	}

	[Fact]
	public void J05_TouchUI_MouseIsOneTouchWithoutTouchScreen()
	{
		Host.Platform = RuntimePlatform.OSXPlayer;
		BuildScene();
		Button("Fire", 0f);
		Host.SetMouse(new Vector3(512f, 384f, 0f));
		Host.Frame();
		Assert.Empty(InputManager.inputData);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Assert.Equal(TouchPhase.Began, InputManager.inputData[0].phase);
		Host.Frame();
		Assert.Equal(TouchPhase.Stationary, InputManager.inputData[0].phase);
		Host.SetMouseButton(0, false);
		Host.Frame();
		Assert.Equal(TouchPhase.Ended, InputManager.inputData[0].phase);
		Assert.Equal(1, counter.taps);
	}

	[Fact]
	public void J05_TouchUI_ButtonFiresDownAndUpWithItsSounds()
	{
		BuildScene();
		var button = Button("Fire", 0f);
		button.onDownSound = new AudioClip("down", 0.1f);
		button.onUpSound = new AudioClip("up", 0.1f);
		button.onTappedSound = new AudioClip("tapped", 0.1f);
		Host.Frame();
		Tap();
		Assert.Equal(new[] { 1, 1, 1 }, new[] { counter.downs, counter.ups, counter.taps });
		Assert.Equal(new[] { "down", "up", "tapped" }, button.audio.oneShots.Select(c => c.name));
	}

	[Fact]
	public void J05_TouchUI_ActivateUIElementEnablesAfterItsDelay()
	{
		BuildScene();
		var button = Button("Continue", 0f);
		button.gameObject.AddComponent<ActivateUIElement>().delay = 0.5f;
		Host.Run(0.3f);
		Tap();
		Assert.Equal(0, counter.taps);
		Host.Run(0.3f);
		Tap();
		Assert.Equal(1, counter.taps);
	}
}
