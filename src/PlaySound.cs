/*
 * Plays clip as a one-shot after each delay in intervals, timed from every enable; disabling
 * cancels any plays still pending.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	
	public AudioClip clip;
	public AudioSource audioSource;
	
	public float[] intervals;
	
	void Start() {
		if (audioSource == null) {
			audioSource = audio;
		}
	}
	
	void OnDisable() {
		CancelInvoke();
	}
	
	void OnEnable() {
		foreach (float t in intervals) {
			// Each delay counts from enable, not from the previous one: {0.5, 1} plays at 0.5 s
			// and 1 s.
			Invoke("Play", t);
		}
	}
	
	void PlaySoundPlay() {
		Play();
	}
	
	void Play() {
		if (audioSource != null && clip != null) {
			audioSource.PlayOneShot(clip);
		}
	}
	
	void PlayAudioSourceDefault() {
		audioSource.Play();
	}
}
