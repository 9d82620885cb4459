/*
 * Removes its object after a delay that Start computes once from the enabled conditions: particle
 * energy, audio clip length, remaining animation time and a fixed timeout. Longest mode takes the
 * largest candidate. Shortest mode takes the smallest, or 0 when no condition applied. Awake
 * captures the animation states so CalculateDelay can read their times. Recycle returns the object
 * through ObjectPoolManager when pooled, and otherwise deactivates it.
 */
using UnityEngine;

public class RecycleAfter : MonoBehaviour {
	public RecycleWhen recycleWhen;
	public bool onEmitEnergyEnd = true;
	public bool onSoundEnd = true;
	public bool onAnimationEnd = true;
	public bool onTimeout;
	public float timeout;
	public Animation animationComponent;
	public bool pooled = true;
	public AudioSource audioSource;
	public ParticleEmitter emitter;
	private float delay;
	private AnimationState[] animationStates;
	
	public enum RecycleWhen {
		Longest,
		Shortest,
	}

	public float GetDelay(){
		return delay;
	}
	
	private void Awake(){
		if( animationComponent == null ){
			animationComponent = animation;
		}
		if( animationComponent == null ){
			animationComponent = GetComponentInChildren<Animation>();
		}
		// nothing to do
		if( animationComponent == null ){
			return;
		}

		// The array is sized by clip count and filled by enumerating the component's states.
		animationStates = new AnimationState[animationComponent.GetClipCount()];
		int i = 0;
		foreach( AnimationState animationState in animationComponent ){
			animationStates[i] = animationState;
			i++;
		}
	}
	
	private void CalculateDelay(){
		float longestDelay = 0;
		bool anyConditions = false;
		// Starting at float.MaxValue lets the first candidate replace it.
		float shortestDelay = float.MaxValue;
		
		if( emitter == null ){
			emitter = particleEmitter;
		}
		if( emitter == null ){
			emitter = GetComponentInChildren<ParticleEmitter>();
		}
		
		if( onEmitEnergyEnd && emitter != null ){
			// Particles live between minEnergy and maxEnergy, so each mode uses the matching
			// bound.
			longestDelay = Mathf.Max( longestDelay, emitter.maxEnergy );
			shortestDelay = Mathf.Min( shortestDelay, emitter.minEnergy );
			anyConditions = true;
		}
		
		if( audioSource == null ){
			audioSource = audio;
		}
		if( audioSource == null ){
			audioSource = GetComponentInChildren<AudioSource>();
		}
		
		// A source without a clip has no sound to wait for.
		if( onSoundEnd && audioSource != null && audioSource.clip != null ){
			longestDelay = Mathf.Max( longestDelay, audioSource.clip.length  );
			shortestDelay = Mathf.Min( shortestDelay, audioSource.clip.length );
			anyConditions = true;
		}
		
		if( onAnimationEnd && animationStates != null && animationStates.Length > 0 ){
			for( int i = 0; i < animationStates.Length; i++ ){
				AnimationState animState = animationStates[i];
				// Don't take into account disabled or non-playing animations
				if( animState.enabled && animState.speed > 0 ){
					// Remaining time
					float delayValue = ( animState.length - animState.time ) / animState.speed;
					longestDelay = Mathf.Max( longestDelay, delayValue );
					shortestDelay = Mathf.Min( shortestDelay, delayValue );
					anyConditions = true;
				}
			}
		}
		
		if( onTimeout ){
			longestDelay = Mathf.Max( longestDelay, timeout );
			shortestDelay = Mathf.Min( shortestDelay, timeout );
			anyConditions = true;
		}
		
		// Always calculate and store the shortest one
		delay = shortestDelay;
		
		// Override for longest mode
		if( recycleWhen == RecycleWhen.Longest ){
			delay = longestDelay;
		// Or just destroy it asap
		} else if( !anyConditions ){
			delay = 0f;
		}
	}
	
	private void Start(){
		CalculateDelay();
		// Clears any Recycle still pending before scheduling the new one.
		CancelInvoke();
		Invoke( "Recycle", delay );
	}
	
	private void Recycle(){
		if( pooled ){
			ObjectPoolManager.DestroyPooled( gameObject );
			return;
		} else {
			gameObject.SetActiveRecursively( false );
		}
	}
	
}
