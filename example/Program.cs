// The start: the host's part of a Unity player for the game's first scene.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.Scenes = new[] { "Splash", "Menu" };
		Host.SceneLoaded = BuildScene;
		BuildScene(0);
		Host.Run(5f);
		Debug.Log("Loaded scene " + Application.loadedLevel + " (" + Application.loadedLevelName + ")");
	}

	static void BuildScene(int index)
	{
		if (index != 0) return;
		var splash = new GameObject("Splash");
		splash.active = false;
		splash.AddComponent<GUITexture>();
		splash.AddComponent<SplashController>();
		splash.active = true;

		var root = new GameObject("PersistantData");
		root.active = false;
		root.tag = "SceneTransferData";
		root.AddComponent<PersistantDataSingleton>();
		root.active = true;
	}
}
