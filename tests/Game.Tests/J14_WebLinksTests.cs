using UnityEngine;
using Xunit;

/// <summary>J14: the menu's link buttons open their pages through Application.OpenURL.</summary>
public class J14_WebLinksTests : GameTest
{
	[Fact]
	public void J14_WebLinks_TappedButtonsOpenTheirPagesInOrder()
	{
		var ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<UIElementManager>();
		var links = ui.AddComponent<LaunchWebPages>();
		ui.active = true;
		var cam = Inactive("UICamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		var camera = cam.AddComponent<Camera>();
		camera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		camera.depth = 1;
		cam.active = true;

		// Three buttons side by side, each with a listener on the link launcher.
		string[] methods = { "LaunchFacebookPage", "LaunchTwitterFeed", "LaunchAppStorePage" };
		for (int i = 0; i < methods.Length; i++)
		{
			var go = Inactive(methods[i]);
			go.layer = LayerMask.NameToLayer("UI");
			go.transform.position = new Vector3(-3f + 3f * i, 0f, 0f);
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
			go.AddComponent<UIElement>();
			go.AddComponent<UIButton>().onTappedEvent.listeners = new[] { new Invoker.Listener { target = links, methodName = methods[i] } };
			go.active = true;
		}
		Host.Frame();

		foreach (int i in new[] { 2, 0, 1 })
		{
			Vector3 at = camera.WorldToScreenPoint(new Vector3(-3f + 3f * i, 0f, 0f));
			foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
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
