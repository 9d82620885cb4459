/*
 * Checks that listeners, each naming a target and a method by string, call those methods in list
 * order. AutomaticInvoke fires one invoker per lifecycle event, InvokeOnStart fires once after
 * start, and a UnityEvent hands its argument to every listener. CallLog records each call in one
 * static list, which every test reads. To builds the listener arrays and Invoker attaches an
 * InvokerComponent that holds them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A scene script that listeners point at: it notes each call.</summary>
public class CallLog : MonoBehaviour
{
	/// <summary>
	/// One list is shared by every CallLog instance and every test, so the constructor below
	/// empties it before each test.
	/// </summary>
	public static List<string> calls = new List<string>();
	public void First() { calls.Add("first"); }
	/// <summary>
	/// Private, yet the door test expects "second" from a listener naming it, so lookup by name
	/// reaches non-public methods.
	/// </summary>
	void Second() { calls.Add("second"); }
	public void Third() { calls.Add("third"); }
	/// <summary>
	/// The two Got overloads differ only in parameter type; ParametersSupported below accepts the
	/// enum one and rejects the int one for an enum-typed event.
	/// </summary>
	public void Got(PlayerMovementLike state) { calls.Add("state " + state); }
	public void Got(int value) { calls.Add("int " + value); }
}

/// <summary>
/// Two-value enum used as the event parameter; a value is logged by its name, so Run shows up as
/// "state Run".
/// </summary>
public enum PlayerMovementLike { Cover, Run }

public class J13_EventWiringTests : GameTest
{
	/// <summary>
	/// xUnit creates a fresh class instance per test, so the static log starts empty in each test.
	/// </summary>
	public J13_EventWiringTests() { CallLog.calls.Clear(); }

	/// <summary>
	/// One listener per method name, same target, in the given order: To(log, "Third", "First",
	/// "Second") gives three listeners, called in that order.
	/// </summary>
	static Invoker.Listener[] To(Object target, params string[] methods)
	{
		var listeners = new Invoker.Listener[methods.Length];
		for (int i = 0; i < methods.Length; i++) listeners[i] = new Invoker.Listener { target = target, methodName = methods[i] };
		return listeners;
	}

	/// <summary>
	/// The component goes on go, which may be a different object from the one holding log.
	/// </summary>
	static InvokerComponent Invoker(GameObject go, CallLog log, params string[] methods)
	{
		var invoker = go.AddComponent<InvokerComponent>();
		invoker.invoker.listeners = To(log, methods);
		return invoker;
	}

	[Fact]
	public void J13_EventWiring_AutomaticInvokeFiresItsInvokersInOrderOnEachLifecycleEvent()
	{
		var go = Inactive("Door");
		var log = go.AddComponent<CallLog>();
		var auto = go.AddComponent<AutomaticInvoke>();
		// Each lifecycle invoker sits on its own inactive child of the door.
		auto.onAwake = Invoker(Inactive("OnAwake", go.transform), log, "First");
		auto.onEnabled = Invoker(Inactive("OnEnabled", go.transform), log, "Second");
		auto.onStart = Invoker(Inactive("OnStart", go.transform), log, "Third", "First", "Second");
		auto.onDisabled = Invoker(Inactive("OnDisabled", go.transform), log, "Third");

		// Activation alone gives Awake then OnEnable, "first" then "second"; onStart has not fired
		// yet.
		go.active = true;
		Assert.Equal(new[] { "first", "second" }, CallLog.calls);
		Host.Frame();
		Host.Frame();
		// After the frames, onStart has added "third", "first", "second" and disabling adds
		// "third": six entries in all.
		go.active = false;
		Assert.Equal(new[] { "first", "second", "third", "first", "second", "third" }, CallLog.calls);
	}

	[Fact]
	public void J13_EventWiring_InvokeOnStartFiresOnceAtStart()
	{
		var go = Inactive("Intro");
		var log = go.AddComponent<CallLog>();
		go.AddComponent<InvokeOnStart>().startInvoker = Invoker(go, log, "Second", "First");
		go.active = true;
		// Activation fires nothing here; after half a second the start invoker has called its
		// listeners in list order, "second" then "first".
		Assert.Empty(CallLog.calls);
		Host.Run(0.5f);
		Assert.Equal(new[] { "second", "first" }, CallLog.calls);
	}

	[Fact]
	public void J13_EventWiring_UnityEventPassesItsParameterToEachListenerInOrder()
	{
		var a = Inactive("A").AddComponent<CallLog>();
		var b = Inactive("B").AddComponent<CallLog>();
		var stateChanged = new UnityEvent("State Changed Event", true, typeof(PlayerMovementLike));
		// To(...)[0] takes the single listener built for each target, so a's Got is called before
		// b's.
		stateChanged.invoker.listeners = new[] { To(a, "Got")[0], To(b, "Got")[0] };
		Assert.True(stateChanged.ParametersSupported(typeof(CallLog).GetMethod("Got", new[] { typeof(PlayerMovementLike) }).GetParameters()));
		Assert.False(stateChanged.ParametersSupported(typeof(CallLog).GetMethod("Got", new[] { typeof(int) }).GetParameters()));

		stateChanged.Fire(PlayerMovementLike.Run);
		// The object initializer fills the nested invoker's listeners, and the int parameter type
		// picks Got(int) on b, logging "int 7".
		new UnityEvent(typeof(int)) { invoker = { listeners = To(b, "Got") } }.Fire(7);
		Assert.Equal(new[] { "state Run", "state Run", "int 7" }, CallLog.calls);
	}
}
