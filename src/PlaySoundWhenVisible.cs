/*
 * Plays this object's own AudioSource clip once each time its renderer becomes visible.
 */
using UnityEngine;

public class PlaySoundWhenVisible : MonoBehaviour {
	
	void OnBecameVisible() {
		if (audio != null) {
			audio.PlayOneShot(audio.clip);
		}
	}
}
