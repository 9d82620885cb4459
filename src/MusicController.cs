/*
 * Plays background music from the first MusicController to wake. That instance runs the per-level
 * setup after each scene load, and any later copies do nothing. Volume is fadeScale * musicVolume.
 * Update moves fadeScale toward 0 or 1 each frame, driven by fadeState. A FadeOutIn fades out,
 * cuts to nextTrack and then fades in. Delayed changes are scheduled with Invoke by method name,
 * and most entry points call CancelInvoke first, so a new request replaces any pending one. Fades
 * stop advancing while the game is paused or the controller is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicController : MonoBehaviour 
{
	public AudioClip defaultTrack;
	public AudioSource musicSource;
	public AudioSource oneShotSoundSource;
	public float startLevelFadeOutDelay = 10;
	public float fadeInLength;
	public float fadeOutLength = 5;
	public AudioClip[] ignoreActivatedClips;

	/// <summary>
	/// Clips in this list are still played by CutToNextTrack when activated is false.
	/// </summary>
	List<AudioClip> ignoreActivatedList = new List<AudioClip>(5);
	float internalFadeInLength;
	float internalFadeOutLength;

	/// <summary>
	/// The pending track for the next cut or fade. It is set to null once that track has been
	/// started.
	/// </summary>
	AudioClip nextTrack;
	/// <summary>
	/// A one-off override for the next fade-in length. Every fade-in copies it into
	/// internalFadeInLength and then resets it to fadeInLength. Its starting value is 0, which
	/// gives an instant fade-in.
	/// </summary>
	float nextInternalFadeInLength;
	bool loopNext = true;
	
	LevelData currentLevelData;
	
	float musicVolume = 1;
	float fadeScale = 1;
	
	MusicController.FadeState fadeState;
	PersistantLevelDataManager levelDataManager;
	PauseGameControl pauseController;
	
	bool autoStartDefaultTrack = true;
	
	enum FadeState
	{
		None,
		FadeOut,
		FadeIn,
		FadeOutIn
	}

	public bool Activated
	{
		// Setting the property also clears leaderboardsActivated, and turning it off stops
		// playback at once.
		set{ activated = value; leaderboardsActivated = false; if(!activated){musicSource.Stop();}}
		get{return activated;}
	}
	private bool activated = true;
	private bool leaderboardsActivated = false;

	static MusicController musicControllerInstance = null;
	void Awake()
	{
		if(musicControllerInstance == null)
		{
			if(ignoreActivatedClips != null && ignoreActivatedClips.Length > 0)
			{
				ignoreActivatedList.AddRange(ignoreActivatedClips);
			}

			if(musicSource == null)
			{
				musicSource = audio;
			}
			
			if(defaultTrack != null)
			{
				musicSource.clip = defaultTrack;
				if(activated)
				{
					musicSource.Play();
				}
			}
			
			// Needs an object tagged SceneTransferData that carries a PersistantLevelDataManager.
			// PersistantDataSingleton gives its object that tag.
			levelDataManager = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>();
			
			internalFadeInLength = fadeInLength;
			internalFadeOutLength = fadeOutLength;
			
			musicControllerInstance = this;
			
			// Runs the per-level setup for the scene that is already loaded when this instance
			// wakes.
			OnLevelWasLoaded(Application.loadedLevel);
		}
	}
	
	void OnLevelWasLoaded(int index)
	{
		if(musicControllerInstance == this)
		{
			autoStartDefaultTrack = true;
			leaderboardsActivated = false;
			
			GameObject uiManager = GameObject.FindWithTag("UIManager");
			if(uiManager != null)
			{
				pauseController = uiManager.GetComponent<PauseGameControl>();
			}
			
			// Reloading the same scene keeps the current music. If a clip other than the default
			// is playing, the controller fades to nextTrack after startLevelFadeOutDelay.
			if(currentLevelData != null && currentLevelData.SceneIndex == index)
			{
				autoStartDefaultTrack = true;
				if(defaultTrack != musicSource.clip && musicSource.isPlaying)
				{
					FadeInNewTrackDelayed(nextTrack, startLevelFadeOutDelay, true);
				}
				return;
			}
			
			currentLevelData = levelDataManager.GetLevelData(index);
			if(currentLevelData == null)
			{
				// Without level data there is no default track, so Update never auto-starts one.
				defaultTrack = null;
				autoStartDefaultTrack = false;
				return;
			}
			
			defaultTrack = currentLevelData.themeMusicLoop;
			nextTrack = defaultTrack;
			
			// A musicPlayTime of 0 means the theme is not started here. A positive value also
			// schedules a fade-out: with a delay of 10 and a play time of 30, FadeOut runs at 40
			// s. A negative value plays the theme with no scheduled end.
			if(nextTrack != null && currentLevelData.musicPlayTime != 0.0f)
			{
				if(nextTrack != musicSource.clip && musicSource.isPlaying)
				{
					FadeInNewTrackDelayed(nextTrack, startLevelFadeOutDelay, true);					
				}
				else if(!musicSource.isPlaying)
				{
					CutToNewTrack(nextTrack, true);
				}
				
				if(currentLevelData.musicPlayTime > 0.0f)
				{
					Invoke("FadeOut", startLevelFadeOutDelay + currentLevelData.musicPlayTime);
				}
			}
			else if(musicSource.clip != nextTrack || currentLevelData.fadeOnStartIfDefaultTrackPlaying)
			{
				// The current clip fades out after the delay. Auto-start is disabled so the fade
				// ends in silence instead of restarting the default track.
				Invoke("FadeOut", startLevelFadeOutDelay);
				autoStartDefaultTrack = false;
			}
		}
	}
	
	public void PlayDefaultTrack()
	{
		CutToNewTrack(defaultTrack, true);
	}
	
	public void FadeInDefaultTrackImediate()
	{	
		// Clearing the clip and setting fadeScale to 0 forces FadeInNextTrack into its first
		// branch, so the default track starts from silence.
		fadeScale = 0;
		musicSource.Stop();
		musicSource.clip = null;
		FadeInNewTrack(defaultTrack, true);
	}
	
	public void SetDefaultTrack(AudioClip newTrack)
	{
		defaultTrack = newTrack;
	}
	
	public void FadeInDefaultTrack()
	{
		FadeInNewTrack(defaultTrack, true);
	}
	
	public void StopAndPlayOneShot(AudioClip newTrack, float resumeFadeLength)
	{
		// The music source keeps playing while muted. ResumeTrack only unmutes it and ramps its
		// volume back up from 0.
		musicSource.mute = true;
		CancelInvoke();
		oneShotSoundSource.clip = newTrack;
		oneShotSoundSource.Play();
		nextInternalFadeInLength = resumeFadeLength;
		// CancelInvoke above drops any scheduled fades. The only pending call is the resume after
		// the one-shot's length.
		Invoke("ResumeTrack", newTrack.length);
	}
	
	public void ResumeTrack()
	{
		fadeState = FadeState.FadeIn;
		fadeScale = 0;
		SetMusicVolume();
		musicSource.mute = false;
		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
	}
	
	public void FadeInNewTrackDelayed(AudioClip newTrack, float delay, bool loop)
	{
		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;
		Invoke("FadeInNextTrack", delay);
	}
	
	public void FadeInNewTrack(AudioClip newTrack, bool loop)
	{
		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;
		FadeInNextTrack();
	}
	
	void FadeInNextTrack()
	{
		CancelInvoke();
		// Has three outcomes. If nothing is playing, nextTrack starts at volume 0 and fades in. If
		// a different clip is playing, FadeOutIn lets Update fade it out before cutting. If the
		// same clip is playing, only the loop flag changes.
		if(musicSource.clip == null || !musicSource.isPlaying)
		{
			musicSource.clip = nextTrack;
			musicSource.loop = loopNext;
			if(activated)
			{
				musicSource.Play();
			}
			fadeState = FadeState.FadeIn;
			fadeScale = 0;
			nextTrack = null;
		}
		else if(musicSource.clip != nextTrack)
		{
			fadeState = FadeState.FadeOutIn;
		}
		else if(musicSource.loop != loopNext)
		{
			musicSource.loop = loopNext;
		}
		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
		internalFadeOutLength = fadeOutLength;
	}
	
	public void CutToNewTrack(AudioClip newTrack, bool loop)
	{
		CutToNewTrack(newTrack, loop, false);
	}

	public void CutToNewTrack(AudioClip newTrack, bool loop, bool ignoreIfTrackIsAlreadyPlaying)
	{
		// Skips the restart when the requested clip is already loaded and audible, and the caller
		// asked for that.
		if(newTrack == musicSource.clip && !musicSource.mute && ignoreIfTrackIsAlreadyPlaying)
		{
			return;
		}

		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;
		CutToNextTrack();
	}
	
	void CutToNextTrack()
	{
		// Stops unconditionally, so a null nextTrack leaves the music silent.
		musicSource.Stop();
		if(nextTrack != null)
		{
			musicSource.mute = false;
			musicSource.clip = nextTrack;
			musicSource.loop = loopNext;
			if(activated || ignoreActivatedList.Contains(nextTrack))
			{
				musicSource.Play();
			}
			// A cut ends any fade and jumps straight to full volume.
			fadeScale = 1;
			fadeState = FadeState.None;
			SetMusicVolume();
			nextTrack = null;
		}
	}
	
	public void FadeIn(AudioClip newTrack)
	{
		// The state becomes FadeIn even when newTrack is null. In that case the source stays
		// stopped and fadeScale is left as it was.
		fadeState = FadeState.FadeIn;
		musicSource.Stop();
		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
		if(newTrack != null)
		{
			musicSource.clip = newTrack;
			musicSource.loop = loopNext;
			if(activated)
			{
				musicSource.Play();
			}
			fadeScale = 0;
		}
	}
	
	public void LeaderboardsActivated(bool leaderboardsActive)
	{
		leaderboardsActivated = leaderboardsActive;
	}
	
	public void AutoStartDefaultTrack(bool autoStart)
	{
		autoStartDefaultTrack = autoStart;
	}
	
	public void FadeOut()
	{
		fadeState = FadeState.FadeOut;
		// Clearing nextTrack ends the fade in silence. Update may then fade in the default track
		// if auto-start is on.
		nextTrack = null;
		internalFadeOutLength = fadeOutLength;
	}
	
	public void FadeInDefaultTrackEndOfLoop(float fadeLegnth)
	{
		nextTrack = defaultTrack;
		loopNext = true;
		nextInternalFadeInLength = fadeLegnth;
		float trackEndDelay = 0;
		if(musicSource.clip != null && musicSource.isPlaying)
		{			
			// The delay is the remaining time of the current clip. For example, a 60 s clip at 45
			// s gives 15 s. No CancelInvoke is called here, so earlier scheduled calls still run.
			trackEndDelay = musicSource.clip.length - musicSource.time;
		}
		Invoke("FadeInDefaultTrackImediate", trackEndDelay);
	}
	
	
	public void CutToDefaultTrackEndOfLoop()
	{
		nextTrack = defaultTrack;
		loopNext = true;
		float trackEndDelay = 0;
		if(musicSource.clip != null && musicSource.isPlaying)
		{			
			trackEndDelay = musicSource.clip.length - musicSource.time;
		}
		Invoke("PlayDefaultTrack", trackEndDelay);
	}
	
	public void CutToNewTrackEndOfLoop(AudioClip newTrack, bool loop)
	{
		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;
		float trackEndDelay = 0;
		if(musicSource.clip != null && musicSource.isPlaying && !musicSource.mute)
		{			
			trackEndDelay = musicSource.clip.length - musicSource.time;
		}
		else if(oneShotSoundSource.clip != null && oneShotSoundSource.isPlaying)
		{
			trackEndDelay = oneShotSoundSource.clip.length - oneShotSoundSource.time;
		}
		Invoke("CutToNextTrack", trackEndDelay);
	}
	
	void Update () 
	{
		// The check reads as (pauseController exists and is paused) or not activated.
		if(pauseController && pauseController.Paused || !activated)
		{
			return;
		}
		
		if(fadeState == FadeState.FadeOutIn)
		{
			if(InternalFadeOut())
			{				
				// The FadeIn block below then advances the new track in this same frame.
				CutToNextTrack();
				fadeState = FadeState.FadeIn;
				fadeScale = 0;
			}
			SetMusicVolume();
		}
		if(fadeState == FadeState.FadeOut)
		{
			if(InternalFadeOut())
			{
				fadeState = FadeState.None;
				if(autoStartDefaultTrack && !leaderboardsActivated)
				{
					FadeInDefaultTrack();
				}
			}
			SetMusicVolume();
		}
		if(fadeState == FadeState.FadeIn)
		{
			if(InternalFadeIn())
			{
				fadeState = FadeState.None;
			}
			SetMusicVolume();
		}
		
		// Restarts the default track whenever the source has stopped, for example after a
		// non-looping clip ends or a fade-out clears the clip.
		if(!musicSource.isPlaying && defaultTrack != null && autoStartDefaultTrack && !leaderboardsActivated)
		{
			FadeInDefaultTrack();
		}
	}
	
	void SetMusicVolume()
	{
		musicSource.volume = fadeScale * musicVolume;
	}
	
	private bool InternalFadeIn()
	{
		if(internalFadeInLength > 0)
		{
			// Each frame adds deltaTime / length. With a length of 5 and a deltaTime of 0.02, that
			// is 0.004 per frame, so the fade takes about 250 frames.
			fadeScale = fadeScale + Time.deltaTime / internalFadeInLength;
		}
		else
		{
			fadeScale = 1;
		}
		if(fadeScale >= 1)
		{
			fadeScale = 1;
			return true;
		}
		return false;
	}
	
	private bool InternalFadeOut()
	{
		if(internalFadeOutLength > 0)
		{
			fadeScale = fadeScale - Time.deltaTime / internalFadeOutLength;
		}
		else
		{
			fadeScale = 0;
		}
				
		if(fadeScale <= 0)
		{
			fadeScale = 0;
			// A finished fade-out also unloads the clip. That sends FadeInNextTrack down its
			// start-fresh branch.
			musicSource.Stop();
			musicSource.clip = null;
			return true;
		}
		return false;
	}

}
