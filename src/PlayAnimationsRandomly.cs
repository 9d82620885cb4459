/*
 * Plays a random clip from randomAnimations on this object's Animation at random intervals,
 * optionally only while mainRenderer is visible, until an OnKill message disables it. Each wait is
 * drawn between minWait and MaxWait and counted from the end of the current clip.
 */
using UnityEngine;

public class PlayAnimationsRandomly : MonoBehaviour {

	public float initialAdditionalWait;
	public float minWait;
	public float MaxWait;
	public AnimationClip[] randomAnimations;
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
		float animationTime = 0;
		if (animation.clip != null) {
			animationTime = animation.clip.length;	
		}
		// At time 10 with a 1.5 s clip and waits of 2 to 4, the next play falls between 13.5 and
		// 15.5.
		nextPlayTime = Time.time + Random.Range(minWait, MaxWait) + animationTime;
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time >= nextPlayTime) {
			PlayAnimation();
		}
	}
	
	void PlayAnimation() {
		
		if (playOnlyWhenVisible && mainRenderer != null && !mainRenderer.isVisible) {
			// Returning without rescheduling leaves the time past due, so Update retries every
			// frame until the renderer is seen.
			return;
		}
		
		if (animation != null && randomAnimations != null && randomAnimations.Length > 0) {
			int index = Mathf.Min(randomAnimations.Length -1, Random.Range(0,randomAnimations.Length));
			
			// Setting clip makes the next PickNextPlayTime add this clip's length, so the wait
			// starts after it finishes.
			animation.clip = randomAnimations[index];
			
			animation.Play(randomAnimations[index].name);
			
		}
		
		PickNextPlayTime();
	}
	
	void OnEnable() {
		// Re-enabling restarts the wait from now.
		PickNextPlayTime();
		
		animation.Play();
		
		//Hack since if not we get a flash of the animation from where it was before
		if (animation.clip != null) {
			animation[animation.clip.name].normalizedTime = 1;
		}
		// Sampling at the clip's end and then stopping leaves the object posed on its last frame.
		animation.Sample();
		animation.Stop();
	}
	
	void OnKill() {
		if (stopOnKilled) {
			enabled = false;
		}
	}
}
