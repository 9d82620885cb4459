/*
 * Plays one random clip from hitSounds at a random pitch on this object's AudioSource, at the
 * moment chosen by playWhen: Start, a DamageHealth message or an OnSpawn message.
 */
using UnityEngine;

public class PlaySingleRandomSound : MonoBehaviour {
	
	public enum PlayWhen {
		Start,
		OnShot,
		OnSpawn
	}
	
	public AudioClip[] hitSounds;
	public float minPitch=1.0f;
	public float maxPitch=1.0f;
	public PlayWhen playWhen = PlayWhen.OnShot;
	
	private void PlayRandomSound () {
		if (audio == null || hitSounds == null || hitSounds.Length == 0) {
			return;
		}
				
		// A sound still playing is not cut off; new triggers are dropped until it finishes.
		if (audio.isPlaying) {
			return;
		}
		
		int index = Mathf.Min(hitSounds.Length - 1, Random.Range(0, hitSounds.Length));
		AudioClip clip = hitSounds[index];
		
		audio.clip = clip;
		
		audio.pitch = Random.Range(minPitch, maxPitch);
		
		audio.Play();
	}
	
	void DamageHealth() {
		if (playWhen == PlayWhen.OnShot) {
			PlayRandomSound();
		}
	}
	
	void OnSpawn() {
		if (playWhen == PlayWhen.OnSpawn) {
			PlayRandomSound();
		}
	}
	
	void Start() {
		if (playWhen == PlayWhen.Start) {
			PlayRandomSound();
		}
	}
}
