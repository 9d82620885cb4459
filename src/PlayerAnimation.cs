/*
 * Maps each PlayerAnimationType to a clip name on animationNode and plays or cross-fades it,
 * scheduling an automatic cross-fade back to Idle when the clip's remaining time runs out. Names
 * come from a PlayerAnimationSet in Start or from OnChangePlayerAnimations. Every play, cross-fade
 * or time change first cancels the pending Idle invoke and then reschedules it from the new
 * remaining time. Switching into or out of a type listed in blockingAnimationTypes sends
 * OnBlockingAnimationStart or OnBlockingAnimationEnd on this GameObject.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour {

	public Animation animationNode;
	public PlayerAnimationSet defaultAnimations;
	public float defaultFadeLength = 0.2f;
	public PlayerAnimationType[] blockingAnimationTypes;

	private bool blocking;
	private PlayerAnimationType currentAnimation;
	/// <summary>
	/// Both arrays are indexed by (int)PlayerAnimationType, with one slot per type below Count.
	/// </summary>
	private bool[] blockingAnimations = new bool[(int)PlayerAnimationType.Count];
	private string[] animations = new string[(int)PlayerAnimationType.Count];

	public enum PlayerAnimationType {
		Idle=0,
		Throw,
		Aim,
		Reload,
		Death,
		Respawn,
		Jump,
		Climb,
		Roll,
		NewWeapon,
		CoverBored,
		Special,
		JumpShoot,
		/// <summary>
		/// Count is the number of real types and sizes the lookup arrays; None comes after it, has
		/// no slot and serves as the no-type value.
		/// </summary>
		Count,
		None,
	}
	
	public bool Blocking {
		get {
			return blocking;
		}
	}
	
	public PlayerAnimationType CurrentAnimation {
		get {
			return currentAnimation;
		}
	}
	
	void Awake () {
		
		for (int i = 0; i < blockingAnimations.Length; ++i) {
			blockingAnimations[i] = false;
		}
		
		// Each entry must be a type below Count, or the index falls outside the array.
		for (int i = 0; i < blockingAnimationTypes.Length; ++i) {
			blockingAnimations[(int)blockingAnimationTypes[i]] = true;
		}
	}
	
	void Start () {
		
		if (defaultAnimations != null) {
			// Copied in Start, once the set's own Awake has built its names; a set with empty
			// entries leaves those slots null.
			SetStateAnimations(defaultAnimations);
		}
	}
	
	
	/// <summary>
	/// Callers cancel any pending CrossFadeIdleAnimation first, so each new schedule replaces the
	/// earlier one.
	/// </summary>
	void InvokePlayIdleAnimation(float delay) {
		Invoke("CrossFadeIdleAnimation", delay);
	}
	
	/// <summary>
	/// If the state is playing, the Idle return is re-timed to the new speed: a 2 s clip at time 1
	/// set to speed 0.5 leaves 1 / 0.5 = 2 s.
	/// </summary>
	public void SetAnimationSpeed(PlayerAnimationType type, float speed) {
		
		string animationName = animations[(int)type];
		
		if (animationNode[animationName] == null) {
			return;
		}
		
		if (IsInvoking("CrossFadeIdleAnimation")) {
			CancelInvoke("CrossFadeIdleAnimation");
		}
		

		animationNode[animationName].speed = speed;
		
		if (animationNode[animationName].enabled){
			float playTimeLeft = GetAnimationPlayTimeLeft(animationName);
			if (playTimeLeft >= 0) {
				InvokePlayIdleAnimation(playTimeLeft);
			}
		}
	}
	
	/// <summary>
	/// Like SetAnimationSpeed, this cancels the Idle return and re-times it from the moved
	/// position.
	/// </summary>
	public void SetAnimationTime(PlayerAnimationType type, float time) {
		
		string animationName = animations[(int)type];
		
		if (animationNode[animationName] == null) {
			return;
		}
		
		if (IsInvoking("CrossFadeIdleAnimation")) {
			CancelInvoke("CrossFadeIdleAnimation");
		}
		
		animationNode[animationName].time = time;
		
		if (animationNode[animationName].enabled){
			float playTimeLeft = GetAnimationPlayTimeLeft(animationName);
			if (playTimeLeft >= 0) {
				InvokePlayIdleAnimation(playTimeLeft);
			}
		}
	}
	
	public void SetAnimationNormailzedTime(PlayerAnimationType type, float normalizedTime) {
		
		string animationName = animations[(int)type];
		
		if (animationNode[animationName] == null) {
			return;
		}
		
		if (IsInvoking("CrossFadeIdleAnimation")) {
			CancelInvoke("CrossFadeIdleAnimation");
		}
		
		animationNode[animationName].normalizedTime = normalizedTime;
		
		if (animationNode[animationName].enabled){
			float playTimeLeft = GetAnimationPlayTimeLeft(animationName);
			if (playTimeLeft >= 0) {
				InvokePlayIdleAnimation(playTimeLeft);
			}
		}
	}
	
	/// <summary>
	/// Target of every scheduled Invoke; Idle keeps the current clip's time and never schedules
	/// another return.
	/// </summary>
	void CrossFadeIdleAnimation() {
		CrossFadeAnimation(PlayerAnimationType.Idle, true);
	}
	
	public float GetAnimationPlayTimeLeft(PlayerAnimationType type) {
		return GetAnimationPlayTimeLeft(animations[(int)type]);
	}
	
	/// <summary>
	/// Returns the seconds left in the state's current pass at its present speed, or -1 for zero or
	/// negative speed so callers skip scheduling. Time wraps by length for looping states: length
	/// 2, time 5, speed 2 gives (2 - 1) / 2 = 0.5 s.
	/// </summary>
	float GetAnimationPlayTimeLeft(string animationName) {
		float speed = animationNode[animationName].speed;
		if (speed > 0) {
			float length = animationNode[animationName].length;
			float currentTime = animationNode[animationName].time % length;
			float playTimeLeft = (length - currentTime);
			playTimeLeft /= speed;
	
			return playTimeLeft;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Plays the mapped clip at once and returns the delay after which Idle is scheduled, or 0 if
	/// nothing was scheduled or the name has no state.
	/// </summary>
	public float PlayAnimationInternal(PlayerAnimationType type, bool retainIdleTime, bool invokeIdle) {
		
		string animationName = animations[(int)type];
		
		if (animationNode[animationName] == null) {
			return 0;
		}
		
		if (IsInvoking("CrossFadeIdleAnimation")) {
			CancelInvoke("CrossFadeIdleAnimation");
		}
		
		float playTimeLeft = 0;
		float time = 0;
		if (retainIdleTime) {
			// retainIdleTime copies the time of whatever clip animationNode currently treats as
			// its default, carrying that phase into the new state.
			time = animationNode[animationNode.clip.name].time;
		}
		
		// If the requested clip is already the default, a looping or ping-pong state is queued
		// behind its current pass and one length is added to the wait; otherwise only its time is
		// moved.
		if (animationNode[animationName].clip == animationNode.clip) {
			
			float offsetLeft = 0;
			if (animationNode[animationName].wrapMode == WrapMode.Loop || animationNode[animationName].wrapMode == WrapMode.PingPong) {
				animationNode.PlayQueued(animationName);
				offsetLeft += animationNode[animationName].length;
			} else {
				animationNode[animationName].time = time;
			}
			
			//Invoke idle
			if (invokeIdle) {
				playTimeLeft = GetAnimationPlayTimeLeft(animationName);
				if (playTimeLeft >= 0) {
					playTimeLeft += offsetLeft;
					// Idle is scheduled one fade length early and clamped at zero: length 2, time
					// 0.5, fade 0.2 gives 1.5 - 0.2 = 1.3 s, or 3.3 s when queued behind a looping
					// pass.
					playTimeLeft -= defaultFadeLength;
					playTimeLeft = Mathf.Max(0, playTimeLeft);
					InvokePlayIdleAnimation(playTimeLeft);
				}
			}
		} else {
			animationNode.Stop(animationName);
			animationNode.Play(animationName);
			// The new state becomes the default clip, which later retainIdleTime reads and the
			// same-clip check compares against.
			animationNode.clip = animationNode[animationName].clip;
			animationNode[animationName].time = time;
			
			//Invoke idle
			if (invokeIdle) {
				playTimeLeft = GetAnimationPlayTimeLeft(animationName);
				if (playTimeLeft >= 0) {
					playTimeLeft -= defaultFadeLength;
					playTimeLeft = Mathf.Max(0, playTimeLeft);
					InvokePlayIdleAnimation(playTimeLeft);
				}
			}
		}
		
		// The messages fire only when the blocking state changes, so repeated blocking plays send
		// a single start.
		if (blockingAnimations[(int)type] && !blocking) {
			SendMessage("OnBlockingAnimationStart");
			blocking = true;
		} else if (!blockingAnimations[(int)type] && blocking) {
			blocking = false;
			SendMessage("OnBlockingAnimationEnd");
		}
		
		return playTimeLeft;
	}
	
	/// <summary>
	/// Cross-fading counterpart of PlayAnimationInternal with the same return value and blocking
	/// messages; queueMode is used only when a looping state is already playing.
	/// </summary>
	float CrossFadeAnimationInternal(PlayerAnimationType type, bool retainIdleTime, float fadeLength, QueueMode queueMode, PlayMode playMode, bool invokeIdle) {
		
		string animationName = animations[(int)type];
		
		if (animationNode[animationName] == null) {
			return 0;
		}
		
		if (IsInvoking("CrossFadeIdleAnimation")) {
			CancelInvoke("CrossFadeIdleAnimation");
		}
		
		float playTimeLeft = 0;
		float time = 0;
		if (retainIdleTime) {
			time = animationNode[animationNode.clip.name].time;
		}
		
		// An already enabled state is either queued to cross-fade after its current pass (looping
		// or ping-pong, Idle one length minus the fade later) or restarted at time.
		if (animationNode[animationName].enabled) {
			
			float offsetLeft = -defaultFadeLength;
			if (animationNode[animationName].wrapMode == WrapMode.Loop || animationNode[animationName].wrapMode == WrapMode.PingPong) {
				animationNode.CrossFadeQueued(animationName, fadeLength, queueMode, playMode);
				offsetLeft += animationNode[animationName].length;
				animationNode.clip = animationNode[animationName].clip;
			} else {
				animationNode.Stop(animationName);
				animationNode.Play(animationName);
				animationNode[animationName].time = time;
				animationNode.clip = animationNode[animationName].clip;
			}
			
			//Invoke idle
			if (invokeIdle) {
				playTimeLeft = GetAnimationPlayTimeLeft(animationName);
				if (playTimeLeft >= 0) {
					playTimeLeft += offsetLeft;
					InvokePlayIdleAnimation(playTimeLeft);
				}
			}
		} else {
			// In this branch the returned value is the full remaining time, while Idle is invoked
			// one fade length earlier.
			animationNode.CrossFade(animationName, fadeLength, playMode);
			animationNode.clip = animationNode[animationName].clip;
			animationNode[animationName].time = time;
			if (invokeIdle) {
				//Invoke idle
				playTimeLeft = GetAnimationPlayTimeLeft(animationName);
				if (playTimeLeft >= 0) {
					InvokePlayIdleAnimation(playTimeLeft - defaultFadeLength);
				}
			}
		}
		
		if (blockingAnimations[(int)type] && !blocking) {
			SendMessage("OnBlockingAnimationStart");
			blocking = true;
		} else if (!blockingAnimations[(int)type] && blocking) {
			blocking = false;
			SendMessage("OnBlockingAnimationEnd");
		}
		
		return playTimeLeft;
	}
	
	/// <summary>
	/// Stops only the mapped state and leaves any pending Idle invoke in place.
	/// </summary>
	public void StopAnimation(PlayerAnimationType type) {
		
		string animationName = animations[(int)type];
		
		if (animationName == null) {
			return;
		}
		
		animationNode.Stop(animationName);
	}
	

	/// <summary>
	/// Both overloads record type as currentAnimation before playing, even when the name has no
	/// state and nothing plays.
	/// </summary>
	public float PlayAnimation(PlayerAnimationType type, bool retainIdleTime, bool invokeIdle) {
		
		currentAnimation = type;

		return PlayAnimationInternal(type, retainIdleTime, invokeIdle);		
	}
	
	public float PlayAnimation(PlayerAnimationType type, bool retainIdleTime) {
		
		currentAnimation = type;

		// Idle never schedules itself; every other type returns to Idle when done.
		return PlayAnimationInternal(type, retainIdleTime, type != PlayerAnimationType.Idle);
	}
	
	public float CrossFadeAnimation(PlayerAnimationType type, bool retainIdleTime) {
		return CrossFadeAnimation(type, retainIdleTime, defaultFadeLength, PlayMode.StopSameLayer);
	}
	
	public float CrossFadeAnimation(PlayerAnimationType type, bool retainIdleTime, float fadeLength, PlayMode playMode) {
		
		currentAnimation = type;
		
		// Idle queues to play now; other types wait for other queued states to complete.
		QueueMode queueMode = QueueMode.CompleteOthers;
		if (type == PlayerAnimationType.Idle) {
			queueMode = QueueMode.PlayNow;
		}
		
		return CrossFadeAnimationInternal(type, retainIdleTime, fadeLength, queueMode, playMode, type != PlayerAnimationType.Idle);
	}
	
	void OnKill() {
		// Death cross-fades with StopAll, schedules no Idle return and leaves currentAnimation
		// unchanged.
		CrossFadeAnimationInternal(PlayerAnimationType.Death, false, defaultFadeLength, QueueMode.PlayNow, PlayMode.StopAll, false);
	}
	
	public void OnRespawn() {
		// The delay returned for the Respawn cross-fade times OnRespawnAnimationOver; with no
		// Respawn state it is 0 and the message follows almost at once.
		float time = CrossFadeAnimation(PlayerAnimationType.Respawn, false);
		Invoke("RespawnAnimationOver", time);
	}
	
	void RespawnAnimationOver() {
		SendMessage("OnRespawnAnimationOver");
	}
	
	public void SetStateAnimations(PlayerAnimationSet animaitonsSet) {
		if (animaitonsSet == null) {
			Debug.LogError(gameObject.name + " " + GetType() + ".SetStateAnimations(): animationSet == null.");
			return;
		}
		
		SetStateAnimations (animaitonsSet.Aniamtions);
	}
	
	
	/// <summary>
	/// newAnimations must hold at least Count entries; null or empty entries keep the current name,
	/// so a partial set overrides only the types it defines.
	/// </summary>
	public void SetStateAnimations(string[] newAnimations) {
		for (int i = 0; i < animations.Length; i++) {
			if (newAnimations[i] == null || newAnimations[i] == string.Empty) {
				continue;
			}

			animations[i] = newAnimations[i];
		}
	}
	
	public void OnChangePlayerAnimations(PlayerAnimationChanger animationChanger) {
		
		SetStateAnimations(animationChanger.playerAnimations);
		
		// None or Count means no forced change; otherwise the type is cross-faded when it is
		// already current or when changeToForceImediateChangeAnimation is set, so it picks up its
		// new clip name at once.
		if (animationChanger.forceImediateChange != PlayerAnimationType.None && animationChanger.forceImediateChange != PlayerAnimationType.Count) {
			if (animationChanger.forceImediateChange == currentAnimation || animationChanger.changeToForceImediateChangeAnimation) {
				CrossFadeAnimation(animationChanger.forceImediateChange, animationChanger.retainIdleTime);
			}
		}
	}
	
	public void Sample() {
		animationNode.Sample();
	}
}
