using UnityEngine;
using System.Collections.Generic;
public class Footsteps: MonoBehaviour {		
	public AnimationClip[] footstepAnimations;
	public float leftFootTime, rightFootTime;
	public string animationNodeName;
	public AudioClip[] footStepSounds;
	public AudioSource audioSource;
	public bool PlayWhenOnScreenOnly = false;
	private bool visible = false;
	public float minPitch = 1f, maxPitch = 1f;
	private List<AnimationState> footStepAnimationStates = new List<AnimationState>();	
	private Animation animationNode;
	
	//when starting up awake, search for the animation node
	void Awake(){
		if(animationNodeName != null && animationNodeName != string.Empty){
			// If no child by this name exists, the lookup fails here in Awake.
			animationNode = transform.FindChildRecursive(animationNodeName).GetComponent<Animation>();
		}		
	}
		
	//get all the animation states of the footstep animations, so that we can take a look at what is going on inside
	void Start(){
		visible = false;
		if(animationNode == null) animationNode = animation;
		if(audioSource == null) audioSource = audio;
		// States are looked up by clip name, so each clip must already be on the animation
		// component.
		for(int i = 0; i < footstepAnimations.Length; i ++){
			footStepAnimationStates.Add(animationNode[footstepAnimations[i].name]);
		}
	}
	
	//visibility flag, only play when visible if the setting is on
	void OnBecameVisible(){
		visible = true;
	}
	//visibility flag, only play when visible if the setting is on
	void OnBecameInvisible(){
		visible = false;
	}
	
	//in late update, after the animation update, check for the current animation state
	void LateUpdate(){
		// Visibility comes from renderer callbacks, so with the option on, an object without a
		// renderer never plays steps.
		if(!visible && PlayWhenOnScreenOnly == true) return;
		for(int i = 0; i < footStepAnimationStates.Count; i++){
			AnimationState anim = footStepAnimationStates[i];
			// Random.Range with ints excludes the upper bound; Min keeps the index inside the
			// array.
			int clipIndex = Mathf.Min(Random.Range(0, footStepSounds.Length), footStepSounds.Length - 1);
			AudioClip clip = footStepSounds[clipIndex];
			// The modulo wraps looping clips into one cycle, so the foot times are measured from
			// the start of each loop.
			float normalizedTime = anim.normalizedTime % 1.0f;
			float timeInSecs = normalizedTime * anim.length;
			//here i check if the very last frame was earlier than the left fot time and the current time already is after the left foot time, if so
			//the left foot is planted on the ground (could be a raycast also), this check has problems if the update frequency is lower than the time was reference
			//takes, so make the update frequency high
			if(timeInSecs - Time.deltaTime < leftFootTime && timeInSecs >= leftFootTime){
				//play the audio clip for the left foot
				audioSource.pitch = Random.Range(minPitch, maxPitch);
				audioSource.PlayOneShot(clip);
			}
			//the same as above for the right foot
			if(timeInSecs - Time.deltaTime < rightFootTime && timeInSecs >= rightFootTime){
				//play the audio clip for the right foot
				audioSource.pitch = Random.Range(minPitch, maxPitch);
				audioSource.PlayOneShot(clip);
			}
		}
	}
}
