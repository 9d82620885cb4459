/*
 * Plays each level's ambient clip as a crossfade: on every level load the first instance asks
 * PersistantLevelDataManager for that level's data, then fades the volume to zero, swaps in the
 * new clip, plays it and fades back up. Fading only advances while Activated is true. Later copies
 * return early in Awake and never get a level data manager, so they ignore level loads.
 */
using UnityEngine;

public class AmbientSoundController : MonoBehaviour
{
	public float fadeSpeed = 1.0f;

	enum FadeState
	{
		None,
		FadeOut,
		FadeIn
	}
			
	private float volume;
	private AudioClip nextClip;
	private bool activated = false;
	private PersistantLevelDataManager levelDataManager;
	private FadeState fadeState = FadeState.None;
	private LevelData currentLevelData;
	
	private static AmbientSoundController ambientSoundControllerInstance = null;
	
	public bool Activated
	{
		get
		{
			return activated;
		}
		set
		{
			activated = value;
			// Deactivating stops sound at once; the FadeOut state means that reactivating ramps
			// down, reassigns nextClip, restarts playback and fades in.
			if (!activated)
			{
				audio.Stop();
				fadeState = FadeState.FadeOut;
			}
		}
	}
	
	void Awake()
	{
		if(ambientSoundControllerInstance != null)
			return;
			
		levelDataManager = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistantLevelDataManager>();
		ambientSoundControllerInstance = this;
		
		// call the delegate when a level finished loading
		OnLevelWasLoaded(Application.loadedLevel);
	}
	
	void OnLevelWasLoaded(int levelIndex)
	{
		if(ambientSoundControllerInstance != this || levelDataManager == null)
			return;
			
		currentLevelData = levelDataManager.GetLevelData(levelIndex);
				
		if(currentLevelData == null)
		{
			// We did not load a level. Fade out if we are playing an ambient sound
			nextClip = null;
			fadeState = FadeState.FadeOut;
			return;
		}
		
		// Fade out
		nextClip = currentLevelData.ambientSound;
		fadeState = FadeState.FadeOut;
	}
	
	void Update ()
	{	
		if(!activated || fadeState == FadeState.None)
			return;
		
		// fade code
		switch(fadeState)
		{
			case FadeState.FadeIn:
				// With fadeSpeed 1 a full fade takes one second; 2 takes half a second.
				volume += Time.deltaTime * fadeSpeed;
				if(volume >= 1)
				{
					volume = 1;
					fadeState = FadeState.None;
				}
				break;
			case FadeState.FadeOut:
				volume -= Time.deltaTime * fadeSpeed;
				if(volume <= 0)
				{
					volume = 0;
					fadeState = FadeState.FadeIn;
					
					audio.clip = nextClip;
					if(activated) 
						audio.Play();
				}
				break;
		}
	
		audio.volume = volume;
	}
}
