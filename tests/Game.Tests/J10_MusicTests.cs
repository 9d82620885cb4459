/*
 * Checks the music and ambience players that live on the persistent root and take each scene's
 * theme and ambient clip from the LevelData of that index. The tests call Start themselves as
 * setup: it registers three scenes and rebuilds the UI manager on every load through
 * Host.SceneLoaded. It also builds the root inactive so all its parts wake together. After a load
 * the music controller waits, fades out, holds during a pause and then fades in the new theme. It
 * can also mute itself for a one-shot or cut straight to a track.
 */
using UnityEngine;
using Xunit;

/// <summary>J10: the persistent music and ambience players take each loaded level's theme and ambience from its LevelData.</summary>
public class J10_MusicTests : GameTest
{
	/// <summary>
	/// These are kept from setup so the tests can inspect the controllers and the one-shot source.
	/// </summary>
	MusicController music;
	AmbientSoundController ambience;
	AudioSource oneShots;

	static LevelData Level(Transform root, int index, string theme, string ambient)
	{
		var go = Inactive("Level" + index.ToString("D2"), root);
		var data = go.AddComponent<LevelData>();
		data.themeMusicLoop = new AudioClip(theme, 40f);
		data.ambientSound = new AudioClip(ambient, 20f);
		go.active = true;
		return data;
	}

	// Each scene has its UI manager with the pause control and the audio settings.
	static void SceneObjects(int index)
	{
		var ui = Inactive("UIManagers", null, "UIManager");
		ui.AddComponent<PauseGameControl>();
		ui.AddComponent<AudioVolumeControl>();
		ui.active = true;
	}

	// The persistent root as the first scene holds it: level data, the music player and the ambience player.
	void Start()
	{
		Host.Scenes = new[] { "Menu", "Jungle", "River" };
		Host.SceneLoaded = SceneObjects;
		// The first scene is already open, so its UI manager is built by hand; later loads get
		// theirs from SceneLoaded.
		SceneObjects(0);
		var root = Inactive("PersistantData");
		root.AddComponent<PersistantDataSingleton>();
		Level(root.transform, 0, "MenuTheme", "Wind");
		Level(root.transform, 1, "JungleTheme", "Birds");
		Level(root.transform, 2, "RiverTheme", "Water");
		root.AddComponent<PersistantLevelDataManager>();
		var musicGo = Inactive("Music", root.transform, "MusicController");
		musicGo.AddComponent<AudioSource>();
		oneShots = Inactive("OneShot", musicGo.transform).AddComponent<AudioSource>();
		music = musicGo.AddComponent<MusicController>();
		// The one-shot source is a child of the music object, separate from the source the music
		// plays on.
		music.oneShotSoundSource = oneShots;
		music.startLevelFadeOutDelay = 3f;
		music.fadeOutLength = 2f;
		music.fadeInLength = 1f;
		musicGo.active = oneShots.gameObject.active = true;
		var ambientGo = Inactive("Ambience", root.transform, "AmbientConroller");
		ambientGo.AddComponent<AudioSource>();
		ambience = ambientGo.AddComponent<AmbientSoundController>();
		ambientGo.active = true;
		root.active = true;
		Host.Frame();
	}

	/// <summary>
	/// Returns the clip name only while the source plays, so a stopped source reads as null.
	/// </summary>
	string Playing(AudioSource source) { return source.isPlaying ? source.clip.name : null; }
	AudioSource Source { get { return music.musicSource; } }

	[Fact]
	public void J10_Music_NextLevelFadesToItsThemeAndFreezesWhilePaused()
	{
		Start();
		Assert.Equal("MenuTheme", Playing(Source));
		Assert.Equal(1f, Source.volume);
		Application.LoadLevel(1);
		Host.Run(3.5f);
		Assert.Equal("MenuTheme", Playing(Source));
		// The fade-out starts 3 s after the load and lasts 2 s, so at 3.5 s it is a quarter done:
		// 1 - 0.5 / 2 = 0.75.
		Assert.Equal(0.75f, Source.volume, 1);

		// Paused, the fade holds; unpaused it goes on.
		GameObject.FindWithTag("UIManager").SendMessage("Pause");
		Host.Run(2f);
		Assert.Equal(0.75f, Source.volume, 1);
		GameObject.FindWithTag("UIManager").SendMessage("Unpause");
		Host.Run(1.6f);
		Assert.Equal("JungleTheme", Playing(Source));
		Assert.Equal(1f, Source.volume);

		// Reloading the same level keeps its theme playing.
		Application.LoadLevel(1);
		Host.Run(6f);
		Assert.Equal("JungleTheme", Playing(Source));
		Assert.Equal(1f, Source.volume);
	}

	[Fact]
	public void J10_Ambience_WithMusicMutedFadesToTheLevelsAmbience()
	{
		// Music is muted through the pref before setup, so only the ambience is heard.
		PlayerPrefs.SetInt(AudioConstants.playerPrefsMuteMusicID, 1);
		Start();
		Host.Run(1.1f);
		Assert.Null(Playing(Source));
		Assert.Equal("Wind", Playing(ambience.audio));
		Host.Run(1f);
		Assert.Equal(1f, ambience.audio.volume);
		Application.LoadLevel(2);
		Host.Run(0.5f);
		Assert.Equal(0.5f, ambience.audio.volume, 1);
		Host.Run(1f);
		Assert.Equal("Water", Playing(ambience.audio));
		Assert.Equal(0.5f, ambience.audio.volume, 1);
		Assert.Null(Playing(Source));
	}

	[Fact]
	public void J10_Music_OneShotMutesThenResumesWithItsFade()
	{
		Start();
		Host.Run(1f);
		var tune = new AudioClip("LevelEnd", 4f);
		music.StopAndPlayOneShot(tune, 2f);
		// The music is muted, not stopped, so it keeps its place while the one-shot plays.
		Assert.True(Source.mute && Source.isPlaying);
		Assert.Equal("LevelEnd", Playing(oneShots));
		Host.Run(5f);
		Assert.False(Source.mute);
		Assert.Equal("MenuTheme", Playing(Source));
		Assert.Equal(0.5f, Source.volume, 1);
		Host.Run(1.1f);
		Assert.Equal(1f, Source.volume);

		// A cut replaces the track at once, at full volume.
		music.CutToNewTrack(new AudioClip("Boss", 60f), true);
		Assert.Equal("Boss", Playing(Source));
		Assert.Equal(1f, Source.volume);
	}

	[Fact]
	public void J10_Music_GivenTrackFadesInAndANewTrackFadesInAfterTheOldFadesOut()
	{
		Start();
		music.FadeIn(new AudioClip("Boss", 60f));
		Host.Frame();
		Assert.Equal("Boss", Playing(Source));
		music.FadeInNewTrack(new AudioClip("Chase", 60f), true);
		// The old track fades out over 2 s, then Chase fades in over 1 s; at 2.5 s it is half way
		// in, hence 0.5.
		Host.Run(2.5f);
		Assert.Equal("Chase", Playing(Source));
		Assert.Equal(0.5f, Source.volume, 1);
	}
}
