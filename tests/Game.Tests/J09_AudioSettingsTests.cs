/*
 * Builds a persistent root whose single LevelData holds a theme loop and an ambient clip, a music
 * player, an ambience player, an orthographic UI camera and a UI manager with AudioVolumeControl.
 * Two on-screen toggles call that control, and SetVolumeTogglesState lists each toggle. Tap turns
 * a toggle's world position into a screen touch through the camera, so taps reach the toggles the
 * way real input would. The test expects muting music to start the ambience, muting all sound to
 * hold the volume at 0, and both states to return after Host.Reset when the same save folder is
 * reused.
 */
using UnityEngine;
using Xunit;

/// <summary>J09: the options' toggles mute music or all sound through AudioVolumeControl; the next start restores them.</summary>
public class J09_AudioSettingsTests : GameTest
{
	Camera cam;
	GameObject ui;
	MusicController music;
	AmbientSoundController ambience;
	UIToggle musicToggle, soundToggle;

	// The persistent root, the music and ambience players, and the UI manager with the options' two toggles.
	void BuildScene()
	{
		var root = Inactive("PersistantData", null, "SceneTransferData");
		var level = Inactive("Level00", root.transform);
		level.AddComponent<LevelData>().themeMusicLoop = new AudioClip("Theme", 30f);
		// The ambient clip is named Jungle, which the test checks once music is muted.
		level.GetComponent<LevelData>().ambientSound = new AudioClip("Jungle", 20f);
		level.active = true;
		root.AddComponent<PersistantLevelDataManager>();
		root.active = true;
		var musicGo = Inactive("Music", null, "MusicController");
		musicGo.AddComponent<AudioSource>();
		music = musicGo.AddComponent<MusicController>();
		musicGo.active = true;
		var ambientGo = Inactive("Ambience", null, "AmbientConroller");
		ambientGo.AddComponent<AudioSource>();
		ambience = ambientGo.AddComponent<AmbientSoundController>();
		ambientGo.active = true;
		var camGo = Inactive("UICamera");
		// The camera sits 10 units in front of the toggles at z = 0, and its culling mask holds
		// only the UI layer's bit.
		camGo.transform.position = new Vector3(0f, 0f, -10f);
		cam = camGo.AddComponent<Camera>();
		cam.orthographic = true;
		cam.cullingMask = 1 << LayerMask.NameToLayer("UI");
		camGo.active = true;
		ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<UIElementManager>();
		var control = ui.AddComponent<AudioVolumeControl>();
		musicToggle = Toggle("MusicToggle", -3f, control, "ToggleMusicMute");
		// At x = -3 and x = 3 with 2-unit-wide colliders, the toggles span -4 to -2 and 2 to 4, so
		// a tap on one cannot hit the other.
		soundToggle = Toggle("SoundToggle", 3f, control, "ToggleAllSoundMute");
		var states = ui.AddComponent<SetVolumeTogglesState>();
		states.musicMuteToggles = new[] { musicToggle };
		states.soundMuteToggles = new[] { soundToggle };
		ui.active = true;
		Host.Frame();
	}

	// A two-state toggle (0 sound on, 1 muted) whose every activated state calls the control's method.
	UIToggle Toggle(string name, float x, AudioVolumeControl control, string method)
	{
		var go = Inactive(name, ui.transform);
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.position = new Vector3(x, 0f, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
		go.AddComponent<UIElement>();
		var toggle = go.AddComponent<UIToggle>();
		toggle.toggleStates = new UIToggle.ToggleState[2];
		for (int i = 0; i < 2; i++)
		{
			var state = new UIToggle.ToggleState();
			state.toggleStateObject = Inactive(name + i, go.transform);
			// State objects start on the toggle's layer. The test later expects the inactive state
			// on the Disabled layer and the active state on UI.
			state.toggleStateObject.layer = go.layer;
			state.deactivatedLayerMask = 1 << LayerMask.NameToLayer("Disabled");
			state.onActivatedEvent = state.toggleStateObject.AddComponent<InvokerComponent>();
			var listener = new Invoker.Listener();
			listener.target = control;
			listener.methodName = method;
			state.onActivatedEvent.invoker.listeners = new[] { listener };
			// Each state object is activated while its parent is still inactive, so it wakes with
			// the toggle when go is activated.
			state.toggleStateObject.active = true;
			toggle.toggleStates[i] = state;
		}
		go.active = true;
		return toggle;
	}

	/// <summary>
	/// A tap takes three frames: a touch that begins, the same touch ending, and then no touches,
	/// so the next tap starts clean.
	/// </summary>
	void Tap(UIToggle toggle)
	{
		var touch = new Touch();
		touch.position = cam.WorldToScreenPoint(toggle.transform.position);
		touch.phase = TouchPhase.Began;
		Host.SetTouches(touch);
		Host.Frame();
		touch.phase = TouchPhase.Ended;
		Host.SetTouches(touch);
		Host.Frame();
		Host.SetTouches();
		Host.Frame();
	}

	[Fact]
	public void J09_AudioSettings_ToggledMutesSurviveARestart()
	{
		BuildScene();
		Assert.True(music.musicSource.isPlaying && music.Activated && !ambience.Activated);
		Tap(musicToggle);
		Assert.False(music.Activated || music.musicSource.isPlaying);
		Assert.True(ambience.Activated && ambience.audio.isPlaying);
		Assert.Equal("Jungle", ambience.audio.clip.name);
		Tap(soundToggle);
		Assert.Equal(0f, AudioListener.volume);
		// A volume set while all sound is muted must not unmute. After the restart, unmuting is
		// expected to bring back this 0.5.
		ui.SendMessage("SetVolume", 0.5f);
		Assert.Equal(0f, AudioListener.volume);

		// The next start: a fresh engine over the same save folder.
		string saves = Host.DataPath;
		Host.Reset();
		// Only the save folder is kept across the reset, so everything checked afterwards must
		// come from what was saved.
		Host.DataPath = saves;
		BuildScene();
		Assert.False(music.Activated || music.musicSource.isPlaying);
		Assert.True(ambience.Activated);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(1, musicToggle.CurrentToggleStateIndex);
		Assert.Equal(1, soundToggle.CurrentToggleStateIndex);
		Assert.Equal(LayerMask.NameToLayer("UI"), musicToggle.toggleStates[1].toggleStateObject.layer);
		Assert.Equal(LayerMask.NameToLayer("Disabled"), musicToggle.toggleStates[0].toggleStateObject.layer);

		// Unmuting all sound brings back the volume chosen while muted; music back on stops the ambience.
		Tap(soundToggle);
		Assert.Equal(0.5f, AudioListener.volume);
		Tap(musicToggle);
		Assert.True(music.Activated && music.musicSource.isPlaying && !ambience.Activated && !ambience.audio.isPlaying);
		Assert.Equal(0, musicToggle.CurrentToggleStateIndex);
	}
}
