using UnityEngine;
using System;

/// <summary>
/// Holds the visual state of one interactive element, plays transition animations on every state
/// change and forwards input to sibling components by message.
/// </summary>
public class UIElement : MonoBehaviour
{
	#region Fields (5) 

	private AnimationEvent animEvent;
	public bool activateChildrenWhileActive = false;

	public bool debugState;
	/// <summary>
	/// Stays true until Start so Disable from startDisabled changes state without playing
	/// animations.
	/// </summary>
	private bool suspendTransitions = true; // Stops animations getting triggered on start up

	public Animation animationComponent;
	[HideInInspector]
	public UIElementTransition[] transitions;

	public bool startDisabled;
	
	private int originalUILayer;
	private UIElementInputData lastUIElementInputData = new UIElementInputData();
	private UIElementState state = UIElementState.Normal;

	#endregion Fields 

	#region Properties (2) 

	public UIElementInputData LastUIElementInputData {
		get {
			return lastUIElementInputData;
		}
	}
	
	public UIElementState State {
		get {
			return state;
		}
	}
	#endregion Properties 

	#region Methods (22) 

	// Private Methods (1) 

	void Awake() {
		if (animationComponent == null) {
			animationComponent = this.animation;
		}
	}

	void Start() {
		if (startDisabled) {
			Disable();
		}
		suspendTransitions = false;
	}
	
	private void TriggerTransition(UIElementState fromState, UIElementState toState) {

		if (suspendTransitions) {
			return;
		}

		for (int i = 0; i < transitions.Length; i++) {
			UIElementTransition trans = transitions[i];
		
			if (trans.fromState == fromState && trans.toState == toState) {
				if (debugState) {
					Debug.Log (this.GetType().Name + ".TriggerTransition(): Transitioning from state: " + fromState.ToString() + " to state " + toState.ToString() + ".");
					
				}
				trans.Trigger(animationComponent, debugState);
			}
		}
	}

	/// <summary>
	/// States are stepped through one at a time by enum order, so Disabled to Active plays
	/// Disabled-Normal, Normal-Hover and Hover-Active in turn.
	/// </summary>
	private void ChangeState(UIElementState newState) {
		if (state == newState) {
			return;
		}

		int oldStateI = (int)state;
		int newStateI = (int)newState;
		int step = 1;
		if (oldStateI > newStateI) {
			step = -1;
		}
		// Only triggger a transition for all states inbetween the to and from states
		for (int i = oldStateI + step; newStateI - i != -step; i += step) {
			// oldStateI is updated each pass so every transition runs between neighbouring states
			// only.
			TriggerTransition (((UIElementState)oldStateI), ((UIElementState)i));
			// We set the state after the transition finishes otherwise we get unpredictable conditions when states change
			state = newState;
			if (debugState) {
				Debug.Log (this.GetType().ToString() + " " + gameObject.name + " state Changed to " + ((UIElementState)i).ToString());
			}
			oldStateI = i;
		}
	}
	
	public void InputDown(UIElementInputData inputData) {
		// A copy is stored so later changes to the caller's object do not alter the recorded
		// input.
		lastUIElementInputData = new UIElementInputData(inputData);
		ChangeState(UIElementState.Active);
		SendMessage("OnInputDown", inputData, SendMessageOptions.DontRequireReceiver );	
	}
	
	public void InputUp(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputUp", inputData, SendMessageOptions.DontRequireReceiver );	
	}
	
	public void InputCancel(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		ChangeState(UIElementState.Normal);
		SendMessage("OnInputCanceled", inputData, SendMessageOptions.DontRequireReceiver );
	}

	
	public void InputHoverBegin(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputHoverBegin", inputData, SendMessageOptions.DontRequireReceiver );
	}
	// Used to signal a hover begin from a child (a child collider so that we cannot determine position)
	public void InputHoverBegin(UIElement childElement) {
		lastUIElementInputData.valid = false;
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputHoverBegin", childElement, SendMessageOptions.DontRequireReceiver );
	}
	
	public void InputHoverEnd(UIElementInputData inputData) {
		lastUIElementInputData.valid = false;
		ChangeState(UIElementState.Normal);
		SendMessage("OnInputHoverEnd", inputData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void InputMoved(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		SendMessage("OnInputMoved", inputData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void InputStationary(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		SendMessage("OnInputStationary", inputData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void InputTapped(UIElementInputData inputData) {
		lastUIElementInputData = new UIElementInputData(inputData);
		SendMessage("OnInputTapped", inputData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void Enable() {
		if (state == UIElementState.Disabled) {
			// Restores the layer saved by Disable(int) or IgnoreInput(int); never saved, it is
			// zero.
			gameObject.layer = originalUILayer;
			ChangeState(UIElementState.Normal);
		}
		else {
			if (debugState) {
				Debug.LogWarning("Enabling already enabled UIElement " + this.gameObject.name + ".");
			}
		}
	}
	
	public void Disable() {
		if (state != UIElementState.Disabled) {
			// Hands the element to the manager, which is expected to call Disable(int) with the
			// disabled layer.
			UIElementManager.DisableUIElement(this);
		}
		else {
			if (debugState) {
				Debug.LogWarning("Disabling already disabled UIElement " + this.gameObject.name + ".");
			}
		}
	}

	public void Disable(int disabledUILayer) {
		if (state != UIElementState.Disabled) {
			// Saved before the layer changes so Enable and RecieveInput can put it back.
			originalUILayer = gameObject.layer;
			gameObject.layer = disabledUILayer;
			ChangeState(UIElementState.Disabled);
			UIElementManager.DisableUIElement(this);
		}	
		else {
			if (debugState) {
				Debug.LogWarning("Disabling already disabled UIElement " + this.gameObject.name + ".");
			}
		}
	}
	
	// Indicate to the manager that we want to ignre an input
	// (this is likely because it is slidable or scrollable input that we want to be delegated to another element, or
	// these is so much input it needs to be dropped for performance perhaps)
	public void IgnoreInput(UIElementInputData input) {
		UIElementManager.IgnoreUIElement(this, input);
	}
	
	// This also ignores the input, but it also completly disables interaction - uing this instead of disable does not
	// mean that the element will never receive input again.
	public void IgnoreInput(int disabledUILayer) {
		if (state != UIElementState.Disabled) {
			if (debugState) {
				Debug.LogWarning("Ignoring Input UIElement " + this.gameObject.name + ".");
			}
			originalUILayer = gameObject.layer;
			gameObject.layer = disabledUILayer;
			// Returns to Normal rather than Disabled, so Enable will not restore the layer;
			// RecieveInput does.
			ChangeState(UIElementState.Normal);
		}	
		else {
			if (debugState) {
				Debug.LogWarning("Ignoring Input already disabled UIElement " + this.gameObject.name + ".");
			}
		}
	}
	
	// This makes an ignoring object receive input again (it needs to be higher up the hierarchy,
	// further away from the camera so that ray hits another blank collider instead of a child 
	// collider that was originally ignoring input, and thus so no events are recieved).
	public void RecieveInput() {
		if (state != UIElementState.Disabled) {
			if (debugState) {
				Debug.LogWarning("Reveicing Input UIElement " + this.gameObject.name + ".");
			}
			gameObject.layer = originalUILayer;
		}	
		else {
			if (debugState) {
				Debug.LogWarning("Telling a disabled object to receive input " + this.gameObject.name + ".");
			}
		}
	}
	#endregion Methods 

	/// <summary>
	/// Order matters: ChangeState steps through neighbouring values, so inserting a state adds a
	/// step to every transition across it.
	/// </summary>
	public enum UIElementState {
		Disabled,
		Normal,
		Hover,
		Active,
	}

	[Serializable]
	public class UIElementTransition {
		public UIElementState fromState;
		public UIElementState toState;
		public AnimationClip[] animations;
		public bool inspectorFoldout;
		
		public UIElementTransition(UIElementState newFromState, UIElementState newToState, AnimationClip[] newAnimations) {
			fromState = newFromState;
			toState = newToState;
			animations = newAnimations;
			inspectorFoldout = false;
		}
		
		public void Trigger(Animation target, bool debug) {
			
			if (animations != null) {
				for (int i = 0; i < animations.Length; i++) {
					AnimationClip anim = animations[i];
					bool animChanging = false;
					
					if (anim == null) {
						Debug.LogWarning(target.gameObject.GetType().Name + " " + target.gameObject.name + " transition from " + 
						                 fromState + " to " + toState + ": an animation is null.");
						continue;
					}
	
					// Clips not added to the Animation component are skipped with a warning rather
					// than played.
					animChanging = (target[anim.name] != null);
					if (!animChanging) {
						Debug.LogWarning(target.gameObject.GetType().Name + " " + target.gameObject.name + " transition from "+ 
						                 fromState + " to " + toState + " failed to set animation " + anim.name + ".");
						continue;
					}
					if (debug) {
						Debug.Log(this.GetType().Name + ".Trigger(): playing state transition animation " + anim.name + ".");
					}
					target.Play(anim.name);
				}
			}
		}
	}
}

/// <summary>
/// Input data plus the camera that saw it and the world-space hit point.
/// </summary>
public class UIElementInputData : InputData {
	
	public UIElementInputData() : base() {
		cam = null;
	}
	
	public UIElementInputData(UIElementInputData other) : base(other) {
		cam  = other.cam;
		worldPoint = other.worldPoint;
	}
	
	public UIElementInputData(InputData inputData, Camera cam, Vector3 point) : base(inputData) {
		this.cam     = cam;
		this.worldPoint = point;
	}
	
	public Camera cam;
	public Vector3 worldPoint;
}
