/*
 * Restores saved mute and volume settings from PlayerPrefs at Start and applies them through
 * AudioListener.volume and the Activated flags of the music and ambient controllers. Muting music
 * activates ambient sound and unmuting swaps them back. Every setter writes its new value to
 * PlayerPrefs, booleans as 1 or 0.
 */
using UnityEngine;

public class AudioVolumeControl : MonoBehaviour
{
	public string musicSourceTag = "MusicController";
	public string ambientSourceTag = "AmbientConroller";

	private MusicController musicSource;
	private AmbientSoundController ambientSource;
	
	private bool muteAllSound = false;
	private bool muteMusic = false;
	private float volume = 1.0f;
	
	void Start()
	{
		// An empty tag skips the lookup, leaving that source unset.
		if(musicSource == null && musicSourceTag != null && musicSourceTag != string.Empty)
			musicSource = GameObject.FindWithTag(musicSourceTag).GetComponent<MusicController>();
		if(ambientSource == null && ambientSourceTag != null && ambientSourceTag != string.Empty)
			ambientSource = GameObject.FindWithTag(ambientSourceTag).GetComponent<AmbientSoundController>();
		
		// The sources are looked up first so restored settings reach the controllers; music mute
		// is applied before global mute and volume.
		if (PlayerPrefs.HasKey(AudioConstants.playerPrefsMuteMusicID))
			MuteMusic(PlayerPrefs.GetInt(AudioConstants.playerPrefsMuteMusicID) == 1);
		if (PlayerPrefs.HasKey(AudioConstants.playerPrefsMuteAllSoundID))
			MuteAllSound(PlayerPrefs.GetInt(AudioConstants.playerPrefsMuteAllSoundID) == 1);
		if (PlayerPrefs.HasKey(AudioConstants.playerPrefsVolumeID))
			SetVolume(PlayerPrefs.GetFloat(AudioConstants.playerPrefsVolumeID));
	}
	
	void ToggleMusicMute()
	{
		MuteMusic(!muteMusic);
	}
		
	void MuteMusic(bool mute)
	{
		if(musicSource != null)
		{
			// Controllers change only when their state differs, so repeating the same mute does
			// not restart a fade.
			if(mute && musicSource.Activated)
			{
				musicSource.Activated = false;
				if(ambientSource != null)
					ambientSource.Activated = true;
			}
			else if(!mute && !musicSource.Activated)
			{
				musicSource.Activated = true;
				if(ambientSource != null)
					ambientSource.Activated = false;
			}
		}
		muteMusic = mute;
		
		int output = 0;
		if (mute)
		{
			output = 1;
		}
		PlayerPrefs.SetInt(AudioConstants.playerPrefsMuteMusicID, output);
	}
	
	void ToggleAllSoundMute()
	{
		MuteAllSound(!muteAllSound);
	}
			
	void MuteAllSound(bool mute)
	{
		muteAllSound = mute;
		if (mute)
		{
			// The stored volume is kept while muted, so unmuting restores it.
			AudioListener.volume = 0.0f;
		}
		else
		{
			AudioListener.volume = volume;
		}
		
		int output = 0;
		if (mute)
		{
			output = 1;
		}
		PlayerPrefs.SetInt(AudioConstants.playerPrefsMuteAllSoundID, output);
	}
	
	void SetVolume(float volume)
	{
		this.volume = volume;
		// While everything is muted the new volume is only stored and saved, not applied.
		if (!muteAllSound)
		{
			AudioListener.volume = volume;
		}
		PlayerPrefs.SetFloat(AudioConstants.playerPrefsVolumeID, volume);
	}
	
	float GetVolume()
	{
		return volume;
	}
	
	bool GetMuteAllSound()
	{
		return muteAllSound;
	}
	
	bool GetMuteMusic()
	{
		return muteMusic;
	}
}
