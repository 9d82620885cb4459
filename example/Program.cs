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

	static GameObject Inactive(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.active = false;
		go.transform.parent = parent;
		return go;
	}

	// Every scene holds the persistent root; the copy in a later scene removes itself.
	static void BuildScene(int index)
	{
		var root = Inactive("PersistantData", null);
		root.tag = "SceneTransferData";
		root.AddComponent<PersistantDataSingleton>();
		for (int i = 0; i < 18; i++)
			Inactive("Level" + i.ToString("D2"), root.transform).AddComponent<LevelData>().gameObject.active = true;
		root.AddComponent<PersistantLevelDataManager>();
		root.AddComponent<ScoreReporter>();
		root.AddComponent<PersistentShowOncePopupData>();
		root.AddComponent<PersistantGameCenterListener>();
		root.AddComponent<PersistantCheckpoint>();
		root.AddComponent<PersistantHeroData>();
		root.active = true;

		if (index == 0)
		{
			var splash = Inactive("Splash", null);
			splash.AddComponent<GUITexture>();
			splash.AddComponent<SplashController>();
			splash.active = true;
		}
		else
		{
			var timer = Inactive("Timer", null);
			timer.tag = "Timer";
			timer.AddComponent<Timer>();
			timer.active = true;
		}
	}
}
