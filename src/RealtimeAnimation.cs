/*
 * Drives animation states by writing their time directly instead of letting the engine advance
 * them. Start sets speed to 0 on every state of the Animation, or only on the listed clips.
 * LateUpdate then sets each enabled state's time from either unscaled or game time. Start calls
 * LateUpdate once so the first frame is already posed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealtimeAnimation : MonoBehaviour {
	public bool realTimeAnimation = true;
	public bool globalSync;
	public Animation animationNode;
	public AnimationClip[] specificAnimations;
	private AnimationState[] animationStates;
	private List<AnimationState> animationStateList = new List<AnimationState>( 8 );
	
	private void Start(){
		if( animationNode == null ){
			animationNode = animation;
		}
		
		if( specificAnimations == null || specificAnimations.Length <= 0 ){
			animationStateList.Clear();
			// Only this branch fills animationStates, and the matching branch in LateUpdate reads
			// that array.
			foreach( AnimationState animationState in animationNode ){
				animationStateList.Add( animationState );
				animationState.speed = 0;
			}
			animationStates = animationStateList.ToArray();
		} else {
			for( int i = 0; i < specificAnimations.Length; i++ ){
				AnimationClip animationClip = specificAnimations[i];
				AnimationState animationState = animationNode[animationClip.name];
				
				// Missing or disabled states keep their speed and are left alone.
				if( animationState == null || !animationState.enabled ){
					continue;
				}
				
				animationState.speed = 0;	
			}
		}
		
		LateUpdate();
	}
	
	private void LateUpdate(){
		if( specificAnimations == null || specificAnimations.Length <= 0 ){
			for( int i = 0; i < animationStates.Length; i++ ){
				AnimationState animationState = animationStates[i];
				
				if( !animationState.enabled ){
					continue;
				}
				
				if( realTimeAnimation ){
					// With globalSync, the time is the absolute clock, so every object shows the
					// same phase; at realtimeSinceStartup 12.5, each state sits at 12.5. Otherwise
					// each state advances from its own time by DeltaRealtime.deltaRealtime.
					animationState.time  = globalSync ? Time.realtimeSinceStartup : animationState.time + DeltaRealtime.deltaRealtime;
				} else {
					animationState.time  = globalSync ? Time.time : animationState.time + Time.deltaTime;
				}
			}
		} else {
			for( int i = 0; i < specificAnimations.Length; i++ ){
				AnimationClip animationClip = specificAnimations[i];
				// The state is looked up by clip name every frame, so clips without a state are
				// skipped.
				AnimationState animationState = animationNode[animationClip.name];
				
				if( animationState != null ){
					if( !animationState.enabled ){
						continue;
					}
				
					if( realTimeAnimation ){
						animationState.time  = globalSync ? Time.realtimeSinceStartup : animationState.time + DeltaRealtime.deltaRealtime;
					} else {
						animationState.time  = globalSync ? Time.time : animationState.time + Time.deltaTime;
					}
					
				}
			}
		}
		
	}
		
}
