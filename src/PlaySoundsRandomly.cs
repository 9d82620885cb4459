/*
 * Plays a random randomSounds clip as a one-shot at random intervals between minWait and MaxWait,
 * optionally only while mainRenderer is visible, until an OnKill message disables it.
 */
using UnityEngine;

public class PlaySoundsRandomly : MonoBehaviour {
	
	public float initialAdditionalWait;
	public float minWait;
	public float MaxWait;
	public AudioClip[] randomSounds;
	public bool playOnlyWhenVisible = true;
	public bool stopOnKilled = true;
	public Renderer mainRenderer;
	
	private float nextPlayTime;

	// Use this for initialization
	void Start () {
		PickNextPlayTime();
		nextPlayTime += initialAdditionalWait;
	}
	
	void PickNextPlayTime() {
		// Clip length is not added, so a short wait can make one-shots overlap.
		nextPlayTime = Time.time + Random.Range(minWait, MaxWait);
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time >= nextPlayTime) {
			PlaySound();
		}
	}
	
	void PlaySound() {
		
		if (playOnlyWhenVisible && mainRenderer != null && !mainRenderer.isVisible) {
			// Skipping the reschedule keeps the play overdue, so it fires on the first frame the
			// renderer is visible.
			return;
		}
		
		if (audio != null && randomSounds != null && randomSounds.Length > 0) {
		
			int index = Mathf.Min(randomSounds.Length -1, Random.Range(0,randomSounds.Length));
			
			audio.PlayOneShot(randomSounds[index]);
		}
		
		PickNextPlayTime();
	}
	
	void OnKill() {
		if (stopOnKilled) {
			enabled = false;
		}
	}
}
