/*
 * Plays a sound when anything enters this object's trigger or collider and can pause it on exit;
 * activated gates all four callbacks.
 */
using UnityEngine;

public class PlaySoundOnEnter : MonoBehaviour {
	
	public AudioSource targetAudio;
	public AudioClip sound;
	public bool stopOnExit;
	public string audioTag="Player";
	public bool playOneShot = true;
	public bool playIfIsPlaying = true;
	public bool activated = true;
	
	void Awake() {
		// The target source is chosen in order: the assigned one, then the source on an object
		// tagged audioTag, then this object's own.
		if (targetAudio == null && audioTag != null) {
			GameObject audioObject = GameObject.FindWithTag(audioTag);
			if (audioObject != null) {
				targetAudio = audioObject.audio;
			}
		}
		
		if (targetAudio == null) {
			targetAudio = audio;
		}
	}
	
	void OnCollisionEnter() {
		if (!activated) {
			return;
		}
		
		// With playIfIsPlaying off, an entry while the source is already sounding is ignored.
		if (!playIfIsPlaying && targetAudio != null && targetAudio.isPlaying) {
			return;
		}
		
		if (targetAudio != null) {
			// A one-shot layers sound over the source; otherwise the source's own clip plays and
			// sound is not used.
			if (playOneShot) {
				targetAudio.PlayOneShot(sound);
			} else {
				targetAudio.Play();
			}
		}
	}
	
	void OnTriggerEnter() {
		if (!activated) {
			return;
		}
		
		if (!playIfIsPlaying && targetAudio != null && targetAudio.isPlaying) {
			return;
		}
		
		if (targetAudio != null) {
			if (playOneShot) {
				targetAudio.PlayOneShot(sound);
			} else {
				targetAudio.Play();
			}
		}
	}
	
	void OnCollisionExit() {
		if (!activated) {
			return;
		}
		
		if (stopOnExit && targetAudio != null) {
			targetAudio.Pause();
		}
	}
	
	void OnTriggerExit() {
		if (!activated) {
			return;
		}
		
		if (stopOnExit && targetAudio != null) {
			targetAudio.Pause();
		}
	}
}
