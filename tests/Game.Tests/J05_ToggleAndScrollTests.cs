/*
 * Drives two touch widgets through the shared UI scene and the tap and drag helpers of
 * J05_TouchUITests. A UIToggle moves its active state object to the UI layer and the others to the
 * ToggledOff layer. It fires the old state's deactivated event and the new state's activated
 * event, then plays the new state's clip. A UIDragScroll list follows the finger and is clamped
 * between zero and its upper limit.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static J05_TouchUITests;

/// <summary>J05: a toggle and a scrolling list driven by touch, in the UI scene of J05_TouchUITests.</summary>
public class J05_ToggleAndScrollTests : GameTest
{
	[Fact]
	public void J05_TouchUI_ToggleCyclesItsStatesByLayer()
	{
		var counter = UIScene().AddComponent<TapCounter>();
		int ui = LayerMask.NameToLayer("UI"), off = LayerMask.NameToLayer("ToggledOff");
		var go = Element("SoundToggle", 0f);
		var toggle = go.AddComponent<UIToggle>();
		toggle.toggleStates = new UIToggle.ToggleState[2];
		for (int i = 0; i < 2; i++)
		{
			var state = toggle.toggleStates[i] = new UIToggle.ToggleState();
			state.toggleStateObject = Inactive("State" + i, go.transform);
			state.toggleStateObject.layer = ui;
			state.toggleStateObject.active = true;
			// A mask with only the ToggledOff layer's bit set.
			state.deactivatedLayerMask = 1 << off;
			state.toggleStateActiveSound = new AudioClip("state" + i, 0.1f);
			(state.onActivatedEvent = state.toggleStateObject.AddComponent<InvokerComponent>()).invoker.listeners = new[] { Listen(counter, "Tapped") };
			(state.onDeactivatedEvent = state.toggleStateObject.AddComponent<InvokerComponent>()).invoker.listeners = new[] { Listen(counter, "Canceled") };
		}
		go.active = true;
		Host.Frame();
		Assert.Equal(new[] { ui, off }, toggle.toggleStates.Select(t => t.toggleStateObject.layer));
		Tap();
		Assert.Equal(new[] { off, ui }, toggle.toggleStates.Select(t => t.toggleStateObject.layer));
		// Setup fired neither event, so one tap gives exactly one activation (state 1) and one
		// deactivation (state 0).
		Assert.Equal(new[] { 1, 1 }, new[] { counter.taps, counter.cancels });
		Assert.Equal("state1", go.audio.oneShots.Single().name);
		Tap();
		// A second tap wraps from the last state back to index 0.
		Assert.Equal(0, toggle.CurrentToggleStateIndex);
		Assert.Equal(new[] { ui, off }, toggle.toggleStates.Select(t => t.toggleStateObject.layer));
	}

	[Fact]
	public void J05_TouchUI_DragScrollsWithinItsLimits()
	{
		UIScene();
		var go = Element("List", 0f, 20f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		var scroll = go.AddComponent<UIDragScroll>();
		scroll.upperScrollLimit = new Vector3(0f, 2f, 0f);
		// With inerita off the list stops as soon as the finger lifts, so each drag's end position
		// can be checked directly.
		scroll.inerita = false;
		go.active = true;
		Host.Frame();
		Drag(384f, 434f);
		Assert.InRange(go.transform.position.y, 0.5f, 1f);
		// A 350 px drag would pass the upper limit, so the list stops at 2; the 650 px drag the
		// other way stops at 0.
		Drag(384f, 734f);
		Assert.Equal(2f, go.transform.position.y, 3);
		Drag(734f, 84f);
		Assert.Equal(0f, go.transform.position.y, 3);
	}

	[Fact]
	public void J05_TouchUI_DragSlidesOnAndALaterTapDoesNotFling()
	{
		UIScene();
		var go = Element("List", 0f, 60f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<UIDragScroll>().upperScrollLimit = new Vector3(0f, 40f, 0f);
		go.active = true;
		Host.Frame();
		Drag(384f, 434f, 0f);
		Host.SetTouches();
		Host.Run(4f, 1f / 30f);
		float y = go.transform.position.y;
		Assert.InRange(y, 1f, 39f);
		// The tap comes after the slide has settled and must leave the position as it was.
		Tap();
		Host.SetTouches();
		Host.Run(1f, 1f / 30f);
		Assert.Equal(y, go.transform.position.y, 3);
	}
}
