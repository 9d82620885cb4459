/*
 * Turns input messages into designer-configured events and sounds for a button. The UIElement on
 * the same GameObject forwards each input through SendMessage, which calls the matching handler
 * here. Each handler returns at once when this component is disabled. Otherwise it fires its own
 * Invoker and may play a one-shot clip. The down, up, moved, stationary and tapped handlers also
 * mark the input as processed. Awake must run before any input arrives, because it finds the audio
 * source, readies every invoker and caches the UIElement.
 */
using UnityEngine;

public class UIButton : MonoBehaviour {

	#region Fields (11) 

		// Get set by Unity Engine Editor

	public UnityEngine.AudioClip onDownSound;
	public UnityEngine.AudioClip onHoverSound;
	public UnityEngine.AudioClip onTappedSound;
	public UnityEngine.AudioClip onUpSound;
	public AudioSource audioNode;
	public bool debugEvents;

		// UnityEvents, they use a separated inspector so that the designer can see
		// what is firing an event and having it's own inspector means that we can initilise
		// UnityActions on Awake - this means we can fire multiple actions from a single event

	[HideInInspector]
	public Invoker onDownEvent = new Invoker("On Down Event", true);
	
	[HideInInspector]
	public Invoker onHoverBeginEvent = new Invoker("On Hover Begin Event", true);
	
	[HideInInspector]
	public Invoker onHoverEndEvent = new Invoker("On Hover End Event", true);
	
	[HideInInspector]
	public Invoker onHoverEvent = new Invoker("On Hover Event", true);
	
	[HideInInspector]
	public Invoker onMovedEvent = new Invoker("On Moved Event", true);

	[HideInInspector]
	public Invoker onTappedEvent = new Invoker("On Tapped Event", true);
	
	[HideInInspector]
	public Invoker onUpEvent = new Invoker("On Up Event", true);

	[HideInInspector]
	public Invoker onCanceledEvent = new Invoker("On Canceled Event", true);
	[HideInInspector]
	public Invoker onStationaryEvent = new Invoker("On Stationary Event", true);

	    // If true input will cancel when moved towards a threshold
	public bool ignoreInputOnMove;
	/// <summary>
	/// Compared with the straight-line distance from the press point. For example, a press at
	/// (0,0,0) moved to (6,8,0) gives 10, which is not greater than 10, so input is kept; (9,8,0)
	/// gives about 12.04 and is ignored.
	/// </summary>
	public float ignoreInputOnMoveMovementThreshold = 10;
	/// <summary>
	/// Set on each press and read only in OnInputMoved; it stays at zero until the first press.
	/// </summary>
	private Vector3 firstTouchPosition = Vector3.zero;
	
	/// <summary>
	/// Only used when ignoreInputOnMove is set, and it is null if the GameObject has no UIElement.
	/// </summary>
	private UIElement uiElement;
	#endregion Fields 

	#region Methods (9) 

		// Public Methods (9) 

	public void Awake() {

		// Fallback order is the inspector value, then this GameObject's audio component, then a
		// search through the parents; if all are null, every handler skips its sound.
		if (audioNode == null) {
			audioNode = this.audio;
		}
		if (audioNode == null) {
			audioNode = this.gameObject.GetComponentInParents<AudioSource>();
		}
		
			// Make sure the invokers have been initilaised
		onTappedEvent.InitialiseInvokers();
		// All nine invokers are readied here, before any handler can call Fire on them.
		onCanceledEvent.InitialiseInvokers();
		onDownEvent.InitialiseInvokers();
		onUpEvent.InitialiseInvokers();
		onStationaryEvent.InitialiseInvokers();
		onMovedEvent.InitialiseInvokers();
		onHoverBeginEvent.InitialiseInvokers();
		onHoverEndEvent.InitialiseInvokers();
		onHoverEvent.InitialiseInvokers();
		
		uiElement = this.GetComponent<UIElement>();
	}

	/// <summary>
	/// Central place for the per-event debug log, so that every handler logs the event's name the
	/// same way before firing.
	/// </summary>
	private void FireEvent(Invoker unityEvent) {
		if (debugEvents) {
			Debug.Log (this.GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
		}
		unityEvent.Fire(debugEvents);
	}
	
	public void OnInputDown(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		// The press point is stored so the move check measures total drift from the press, not
		// per-frame movement.
		firstTouchPosition = inputData.position;
		FireEvent(onDownEvent);
		if (audioNode != null && onDownSound != null) {
			audioNode.PlayOneShot(onDownSound);
		}
		inputData.processed = true;
	}
	
	public void OnInputCanceled(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		// Cancel leaves inputData.processed unchanged.
		FireEvent(onCanceledEvent);
		// do not play sounds because we are canceling the event
	}
	
	public void OnInputUp(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		FireEvent(onUpEvent);

		if (audioNode != null && onUpSound != null) {
			audioNode.PlayOneShot(onUpSound);
		}
		inputData.processed = true;
	}

	public void OnInputHoverBegin(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		FireEvent(onHoverBeginEvent);

		if (audioNode != null && onHoverSound != null) {
			audioNode.PlayOneShot(onHoverSound);
		}
	}
	
	/// <summary>
	/// Overload used for hovers that start on a child element: it fires the same hover event but
	/// plays no hover sound.
	/// </summary>
	public void OnInputHoverBegin(UIElement childElement) {
		if (enabled == false) {
			return;
		}
		FireEvent(onHoverBeginEvent);
	}

	public void OnInputHoverEnd() {
		if (enabled == false) {
			return;
		}
		FireEvent(onHoverEndEvent);
	}
	
	public void OnInputMoved(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		// The moved event fires even when this same move goes on to cross the threshold.
		FireEvent(onMovedEvent);

		if (ignoreInputOnMove == true) {
			float distance = Vector3.Distance(firstTouchPosition, inputData.position);
			if (distance > ignoreInputOnMoveMovementThreshold) {
				// Once past the threshold, every further move calls this again, handing the input
				// to UIElementManager through the element.
				uiElement.IgnoreInput(inputData);
			}
		}
		inputData.processed = true;
	}
	
	public void OnInputStationary(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		FireEvent(onStationaryEvent);
		inputData.processed = true;
	}
	
	public void OnInputTapped(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		FireEvent(onTappedEvent);
		if (audioNode != null && onTappedSound != null) {
			audioNode.PlayOneShot(onTappedSound);
		}
		inputData.processed = true;
	}
	
	#endregion Methods 
}
