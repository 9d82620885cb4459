/*
 * Builds a touch UI scene with three buttons whose tap listeners call LaunchWebPages' three launch
 * methods, taps them out of order, and checks that Host.OpenedUrls holds one page per tap, in tap
 * order.
 */
using UnityEngine;
using Xunit;

/// <summary>J14: the menu's link buttons open their pages through Application.OpenURL.</summary>
public class J14_WebLinksTests : GameTest
{
	[Fact]
	public void J14_WebLinks_TappedButtonsOpenTheirPagesInOrder()
	{
		var links = J05_TouchUITests.UIScene().AddComponent<LaunchWebPages>();
		var camera = Camera.allCameras[0];

		// Three buttons side by side, each with a listener on the link launcher.
		string[] methods = { "LaunchFacebookPage", "LaunchTwitterFeed", "LaunchAppStorePage" };
		for (int i = 0; i < methods.Length; i++)
		{
			var go = J05_TouchUITests.Element(methods[i], 0f, 2f);
			// For i = 0, 1, 2 the buttons sit at x = -3, 0 and 3.
			go.transform.position = new Vector3(-3f + 3f * i, 0f, 0f);
			go.AddComponent<UIButton>().onTappedEvent.listeners = new[] { J05_TouchUITests.Listen(links, methods[i]) };
			go.active = true;
		}
		Host.Frame();

		// Tap order 2, 0, 1 means app store, then Facebook, then Twitter, the order the asserts
		// expect.
		foreach (int i in new[] { 2, 0, 1 })
		{
			Vector3 at = camera.WorldToScreenPoint(new Vector3(-3f + 3f * i, 0f, 0f));
			foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
				// A tap is one Began frame followed by one Ended frame at the same screen point.
				Host.SetTouches(new Touch { position = at, phase = phase, deltaTime = 1f / 60f });
				Host.Frame();
			}
		}
		Assert.Equal(3, Host.OpenedUrls.Count);
		Assert.StartsWith("http://itunes.apple.com/app/", Host.OpenedUrls[0]);
		Assert.StartsWith("http://www.facebook.com/pages/", Host.OpenedUrls[1]);
		Assert.StartsWith("http://twitter.com/", Host.OpenedUrls[2]);
	}
}
