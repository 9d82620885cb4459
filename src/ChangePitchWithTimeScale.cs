/*
 * Bends the audio source's pitch toward the time scale, holds it while paused and restores it on
 * disable; factor 0.5 at time scale 0.5 gives 0.75 of the original.
 */
using UnityEngine;

public class ChangePitchWithTimeScale : MonoBehaviour
{
	PauseGameControl pauseController;
	public float timeScaleEffectFactor = 1.0f;
	private float originalPitch = 1.0f;
	
	void Awake()
	{
		originalPitch = audio.pitch;
		pauseController = GameObject.FindWithTag("UIManager").GetComponent<PauseGameControl>();
	}
	
	void Update()
	{
		if (pauseController.Paused)
		{
			return;
		}
		
		audio.pitch = (1.0f - timeScaleEffectFactor) * originalPitch + originalPitch * Time.timeScale * timeScaleEffectFactor;
	}
	
	void OnDisable()
	{
		audio.pitch = originalPitch;	
	}
}
