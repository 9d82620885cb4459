/*
 * Build constructs each scene as the game saves it, and Host.SceneLoaded calls it for every load.
 * Every scene therefore brings its own persistent root, and scenes past the splash also bring a UI
 * spawner and a background. The test runs the splash past its wait and then loads twice. It checks
 * that one root, one set of spawned managers and one background remain, and that the new
 * background carries over the old one's follow offset and cloud time. PersistRecorder sits on the
 * root to count the data messages relayed to it.
 */
using UnityEngine;
using Xunit;

/// <summary>Counts the OnRetainData and OnPersistData messages the persistent root relays to its components.</summary>
public class PersistRecorder : MonoBehaviour
{
	public int retained, persisted;
	void OnRetainData() { retained++; }
	void OnPersistData() { persisted++; }
}

/// <summary>J01: the splash loads scene 1; one persistent root, one set of managers and one background survive loads.</summary>
public class J01_BootTests : GameTest
{
	// Each scene as it is saved: its own copy of the persistent root, then the splash or the spawner and background.
	static void Build(int index)
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistantDataSingleton>();
		var level = Inactive("Level00", root.transform);
		level.AddComponent<LevelData>();
		level.active = true;
		root.AddComponent<PersistantLevelDataManager>();
		root.AddComponent<PersistRecorder>();
		root.active = true;
		var cam = Inactive("Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.active = true;
		// Scene 0 is the splash and returns before the spawner and background, which only later
		// scenes have.
		if (index == 0)
		{
			var splash = Inactive("Splash");
			splash.AddComponent<GUITexture>().pixelInset = new Rect(0f, 0f, 512f, 256f);
			splash.AddComponent<SplashController>().waitTime = 2f;
			splash.active = true;
			return;
		}
		// The holder stays inactive, so the prefabs under it never run in place; SharedParticles
		// is the only one built without a child.
		var prefabs = Inactive("Prefabs");
		var spawner = Inactive("UISpawner").AddComponent<UISpawner>();
		spawner.uiManager = Prefab("UIManagers", "UIManager", prefabs, true).AddComponent<DontDestroyOnLoad>().gameObject;
		spawner.sharedParticles = Prefab("SharedParticles", "SharedParticles", prefabs, false).AddComponent<DontDestroyOnLoadParticles>().gameObject;
		spawner.preallocatedObjects = Prefab("PreallocatedObjects", "PreallocatedObjects", prefabs, true).AddComponent<DontDestroyOnLoad>().gameObject;
		spawner.gameObject.active = true;

		var background = Inactive("Background");
		// Each scene's background sits 5 units higher per index: scene 1 at y = 5, scene 2 at y =
		// 10.
		background.transform.position = new Vector3(0f, 5f * index, 20f);
		var clouds = new AnimationClip("Clouds", 10f);
		clouds.wrapMode = WrapMode.Loop;
		background.AddComponent<Animation>().clip = clouds;
		var follow = background.AddComponent<FollowXYZ>();
		follow.followObjectTag = "MainCamera";
		var transition = background.AddComponent<BackgroundLevelTransition>();
		transition.cloudsAnimation = clouds;
		transition.cameraFollow = follow;
		background.active = true;
	}

	static GameObject Prefab(string name, string tag, GameObject holder, bool withChild)
	{
		var prefab = new GameObject(name);
		prefab.tag = tag;
		prefab.transform.parent = holder.transform;
		if (withChild) new GameObject("Child").transform.parent = prefab.transform;
		return prefab;
	}

	static int Count(string tag) { return GameObject.FindGameObjectsWithTag(tag).Length; }

	[Fact]
	public void J01_Boot_SplashLoadsScene1AndOneRootSurvives()
	{
		Host.Scenes = new[] { "Splash", "Menu", "Level" };
		Host.SceneLoaded = Build;
		Build(0);
		var root = GameObject.FindWithTag("SceneTransferData");
		// 1.9 s is short of the splash's 2 s wait, so scene 0 is still loaded.
		Host.Run(1.9f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(256f, Object.FindObjectOfType<GUITexture>().pixelInset.x);
		// Another 0.2 s brings the total to 2.1 s, past the wait.
		Host.Run(0.2f);
		Assert.Equal("Menu", Application.loadedLevelName);
		// The root found before the load is the one left; the copy scene 1 built did not survive.
		Assert.Same(root, GameObject.FindWithTag("SceneTransferData"));
		Assert.Equal(1, Count("SceneTransferData"));
		Assert.Equal(1, root.GetComponent<PersistRecorder>().persisted);
		Assert.Single(Object.FindObjectsOfType(typeof(PersistantDataSingleton)));
		var ui = GameObject.FindWithTag("UIManager");
		Host.Run(3f);
		var old = (BackgroundLevelTransition)Object.FindObjectOfType(typeof(BackgroundLevelTransition));
		float cloudTime = old.animationNode["Clouds"].normalizedTime;

		// The next load keeps the managers spawned once and hands the background over.
		Application.LoadLevel(2);
		Host.Frame();
		Host.Frame();
		Assert.Equal(2, root.GetComponent<PersistRecorder>().persisted);
		Assert.Equal(1, Count("SceneTransferData"));
		Assert.Same(ui, GameObject.FindWithTag("UIManager"));
		Assert.Equal(1, Count("UIManager"));
		Assert.Equal(1, Count("SharedParticles"));
		Assert.Equal(1, Count("PreallocatedObjects"));
		var backgrounds = Object.FindObjectsOfType(typeof(BackgroundLevelTransition));
		Assert.Single(backgrounds);
		var current = (BackgroundLevelTransition)backgrounds[0];
		Assert.NotSame(old, current);
		// Scene 1's background at (0, 5, 20) minus the camera at (0, 0, -10) gives (0, 5, 30).
		// Scene 2's own background would give (0, 10, 30), so this offset was taken over from the
		// old background.
		Assert.Equal(new Vector3(0f, 5f, 30f), current.cameraFollow.Offset);
		// The cloud clip continues from where the old background left it, within 0.01 of its
		// normalized time.
		Assert.InRange(current.animationNode["Clouds"].normalizedTime, cloudTime, cloudTime + 0.01f);
	}

}
