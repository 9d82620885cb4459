/*
 * Tests help popups that a pickup spawns under the UI manager's HelpNode after the spawner's
 * delay. PersistentShowOncePopupData on the persistent root keeps the once-only record. Popup
 * sequences and the HelpTapMe marker are tested too. A popup counts as dismissed once it sits on
 * the Disabled layer and its SlideOnOff is off screen. BuildScene must run before the spawners,
 * which find HelpNode by name, and popup templates hang under an inactive Prefabs object so they
 * stay out of play.
 */
using UnityEngine;
using Xunit;

/// <summary>J11: help popups spawned once per name by ShowOncePopupSpawner, chained by PopupSequence; the HelpTapMe marker.</summary>
public class J11_PopupsTests : GameTest
{
	Transform node;
	GameObject root;
	/// <summary>
	/// Index of the Disabled layer, read in BuildScene.
	/// </summary>
	int disabled;

	void BuildScene()
	{
		root = Inactive("PersistantData", null, "SceneTransferData");
		root.AddComponent<PersistentShowOncePopupData>();
		root.active = true;
		var ui = Inactive("UIManagers", null, "UIManager");
		node = Inactive("HelpNode", ui.transform).transform;
		node.gameObject.active = true;
		ui.active = true;
		disabled = LayerMask.NameToLayer("Disabled");
	}

	// A popup prefab on the UI layer: slides on, readable for a second, then dismissed by a touch or by itself.
	GameObject Popup(string name, bool autoDismiss = false)
	{
		var go = new GameObject(name);
		go.transform.parent = Inactive("Prefabs").transform;
		go.layer = LayerMask.NameToLayer("UI");
		var popup = go.AddComponent<HelpPopup>();
		popup.slideOnOff = J11_MessagesTests.Slides(go);
		popup.autoDismiss = autoDismiss;
		popup.autoDismissTime = 1f;
		return go;
	}

	ShowOncePopupSpawner Spawner(GameObject prefab, bool shared = false)
	{
		// The spawner is set up while inactive; SpawnObject waits for a custom event and parents
		// its copy to the spawn node.
		var go = Inactive("Pickup");
		var spawn = go.AddComponent<SpawnObject>();
		spawn.spawnOn = SpawnObject.SpawnOn.CustomEvent;
		spawn.parentToSpawnNode = true;
		var spawner = go.AddComponent<ShowOncePopupSpawner>();
		spawner.spawnObject = spawn;
		spawner.popupPrefab = prefab;
		spawner.showWhen = ShowOncePopupSpawner.ShowEvent.PickedUp;
		spawner.parentTransformName = "HelpNode";
		// Popups appear 0.5 s after the pickup message.
		spawner.delay = 0.5f;
		spawner.sharedSpawn = shared;
		go.active = true;
		return spawner;
	}

	/// <summary>
	/// Sets a single touch in the given phase and runs one frame so the popup sees it.
	/// </summary>
	static void Touch(TouchPhase phase)
	{
		var touch = new Touch();
		touch.phase = phase;
		Host.SetTouches(touch);
		Host.Frame();
	}

	[Fact]
	public void J11_Popups_PickupSpawnsHelpOnceAndAnEarlyTouchDismissesItWhenReadable()
	{
		BuildScene();
		var spawner = Spawner(Popup("PickupHelp"));
		spawner.SendMessage("OnPickedUp");
		// 0.4 s is before the 0.5 s delay and 0.6 s is after it.
		Host.Run(0.4f);
		Assert.Equal(0, node.childCount);
		Host.Run(0.2f);
		var popup = node.GetChild(0).gameObject;
		Assert.True(popup.GetComponent<SlideOnOff>().OnScreen());
		// The touch comes before the popup has been readable for its second, so dismissal waits:
		// the popup is still up 1 s later and gone after 2.
		Touch(TouchPhase.Began);
		Touch(TouchPhase.Ended);
		Host.SetTouches();
		Host.Run(1f);
		Assert.NotEqual(disabled, popup.layer);
		Host.Run(1f);
		Assert.Equal(disabled, popup.layer);
		Assert.False(popup.GetComponent<SlideOnOff>().OnScreen());

		// A second pickup of the same popup spawns nothing new.
		spawner.SendMessage("OnPickedUp");
		Host.Run(1f);
		Assert.Equal(1, node.childCount);
		Assert.Equal(disabled, popup.layer);

		// Saved with the level data, it is not shown again after a restart.
		root.SendMessage("SaveLevelData");
		string saves = Host.DataPath;
		// Host.Reset clears the scene but the data path is put back, so the rebuilt scene reads
		// the saved record.
		Host.Reset();
		Host.DataPath = saves;
		BuildScene();
		Spawner(Popup("PickupHelp")).SendMessage("OnPickedUp");
		Host.Run(1f);
		Assert.Equal(0, node.childCount);
	}

	[Fact]
	public void J11_Popups_ALevelLoadBeforeThePopupSpawnsKeepsItOff()
	{
		BuildScene();
		var prefab = Popup("LoadHelp");
		// With a 1 s spawn delay on the popup, the copy exists at 0.6 s but has not come on screen
		// when the level loads.
		prefab.GetComponent<HelpPopup>().spawnDelay = 1f;
		Spawner(prefab).SendMessage("OnPickedUp");
		Host.Run(0.6f);
		var popup = node.GetChild(0).gameObject;
		// The UI root is kept across the load so the popup can still be inspected.
		Object.DontDestroyOnLoad(node.root.gameObject);
		Host.Scenes = new[] { "Menu", "Level" };
		Application.LoadLevel(1);
		Host.Run(3f);
		Assert.Equal(disabled, popup.layer);
		Assert.False(popup.GetComponent<SlideOnOff>().OnScreen());
	}

	[Fact]
	public void J11_Popups_SharedCooldownHoldsBackOtherSpawners()
	{
		BuildScene();
		var first = Spawner(Popup("CoverHelp", true), true);
		var second = Spawner(Popup("GrenadeHelp", true), true);
		first.SendMessage("OnPickedUp");
		Host.Run(1f);
		// The second pickup comes during the first popup's shared cooldown and is dropped, not
		// queued: after 5 s only one popup exists, and a later pickup shows it.
		second.SendMessage("OnPickedUp");
		Host.Run(5f);
		Assert.Equal(1, node.childCount);
		second.SendMessage("OnPickedUp");
		Host.Run(1f);
		Assert.Equal(2, node.childCount);
		// Instantiate appends "(Clone)" to copies, so it is stripped before comparing.
		Assert.Equal("GrenadeHelp", node.GetChild(1).name.Replace("(Clone)", ""));
	}

	[Fact]
	public void J11_Popups_SequenceShowsEachAfterTheLastIsGoneThenFinishes()
	{
		BuildScene();
		var go = Inactive("Tutorial");
		var counter = go.AddComponent<TapCounter>();
		var finished = go.AddComponent<InvokerComponent>();
		var listener = new Invoker.Listener();
		listener.target = counter;
		listener.methodName = "Tapped";
		finished.invoker.listeners = new[] { listener };
		var sequence = go.AddComponent<PopupSequence>();
		sequence.popupSequence = new[] { Popup("Step1", true), Popup("Step2", true) };
		sequence.spawnNodes = new[] { "HelpNode", "HelpNode" };
		// A spawner with no prefab of its own; the sequence supplies the popups.
		sequence.popupSpawner = Spawner(null);
		sequence.onSequenceFinished = finished;
		go.active = true;

		go.SendMessage("StartSequence");
		Host.Frame();
		Assert.Equal(1, node.childCount);
		// Each popup: on 0.5 s, read 1 s, shown 1 s, off 0.5 s.
		Host.Run(2.9f);
		// Just under 3 s after the start the first popup is still alone; 0.2 s later the second is
		// up.
		Assert.Equal(1, node.childCount);
		Host.Run(0.2f);
		Assert.Equal(2, node.childCount);
		Assert.Equal(0, counter.taps);
		Host.Run(3f);
		// The finished event fires once, after the last popup leaves, and the sequence turns
		// itself off.
		Assert.Equal(1, counter.taps);
		Assert.False(sequence.enabled);
	}

	[Fact]
	public void J11_Popups_TapMeMarkerShowsHidesOnDamageAndComesBackAfterTheTimeout()
	{
		var enemy = Inactive("Enemy");
		var tapMe = enemy.AddComponent<HelpTapMe>();
		tapMe.helpAssetPrefab = new GameObject("TapMe");
		tapMe.helpAssetPrefab.transform.parent = Inactive("Prefabs").transform;
		tapMe.showWhen = HelpTapMe.DisplayEvents.Timeout;
		tapMe.hideWhen = HelpTapMe.DisplayEvents.OnDamage;
		tapMe.showTimeout = 1f;
		tapMe.offset = Vector3.up;
		enemy.active = true;
		// After the 1 s timeout the marker appears at the offset from the enemy.
		Host.Run(1.1f);
		var marker = enemy.transform.GetChild(0);
		Assert.Equal(Vector3.up, marker.localPosition);
		Host.Run(0.4f);
		// Damage detaches and deactivates the marker, and the same object comes back 1 s later,
		// not at 0.9 s.
		enemy.SendMessage("OnDamaged");
		Assert.Equal(0, enemy.transform.childCount);
		Assert.False(marker.gameObject.activeSelf);
		Host.Run(0.9f);
		Assert.Equal(0, enemy.transform.childCount);
		Host.Run(0.2f);
		Assert.Same(marker, enemy.transform.GetChild(0));
		Assert.True(marker.gameObject.activeSelf);
	}

	[Fact]
	public void J11_Popups_TapMeMarkerGoesOnKillAndShowsAgainWhenTheEnemySpawnsAgain()
	{
		var enemy = Inactive("Enemy");
		var tapMe = enemy.AddComponent<HelpTapMe>();
		tapMe.helpAssetPrefab = Inactive("TapMe");
		tapMe.showWhen = HelpTapMe.DisplayEvents.OnSpawnTimeout;
		tapMe.hideWhen = HelpTapMe.DisplayEvents.OnKill;
		tapMe.showTimeout = 1f;
		enemy.active = true;
		// Two lives check that each spawn restarts the timeout and each kill removes the marker
		// again.
		for (int life = 0; life < 2; life++)
		{
			enemy.SendMessage("OnSpawn");
			Host.Run(1.1f);
			Assert.Equal(1, enemy.transform.childCount);
			enemy.SendMessage("OnKill");
			Assert.Equal(0, enemy.transform.childCount);
		}
	}
}
