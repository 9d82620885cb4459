/*
 * Cycles a button through a fixed list of states, showing one state at a time by moving each
 * state's object between its own layer and a deactivated layer. Awake sets up every state, which
 * parks all of them on the deactivated layer. It then wraps the start index and restores only that
 * state, quietly. An up input moves to the next state, wrapping to the first. This fires the
 * outgoing deactivate and incoming activate events and plays the sounds, while the Quiet variants
 * only swap layers.
 */
using UnityEngine;
using System;

public class UIToggle : MonoBehaviour
{
	public bool debugEvents;
	
	public AudioClip onUpSound;
	public UnityEngine.AudioSource audioNode;

	[Serializable]
	public class ToggleState {
		public string name = "newState";
		public GameObject toggleStateObject;
		public LayerMask deactivatedLayerMask;
		public AudioClip toggleStateActiveSound;

		private AudioSource audioNode;
		
		private int deactivatedLayer;
		private int originalLayer;

		public InvokerComponent onActivatedEvent;
		public InvokerComponent onDeactivatedEvent;

		// Sets the state of the toggle to the index prvided without triggering sounds or events
		public void Inisitalise(AudioSource audioNode) {
			// Keeps a per-state source already set, otherwise takes the toggle's source.
			if (this.audioNode == null) {
				this.audioNode = audioNode;
			}
			// The first index returned for the mask becomes the deactivated layer, so the mask
			// needs at least one layer set.
			deactivatedLayer = LayerMaskUtility.MaskToIndcies(deactivatedLayerMask)[0];
			// One layer is recorded from the state's root object, and activation restores that
			// single value.
			originalLayer = toggleStateObject.layer;
			toggleStateObject.SetLayerRecursively(deactivatedLayer);
		}


		public void QuietActivate() {
			toggleStateObject.SetLayerRecursively(originalLayer);
		}

		public void Activate() {
			if (onActivatedEvent != null) {
				onActivatedEvent.Fire();
			}
			toggleStateObject.SetLayerRecursively(originalLayer);

			if (audioNode != null && toggleStateActiveSound != null) {
				audioNode.PlayOneShot(toggleStateActiveSound);
			}
		}

		public void QuietDeactivate() {
			toggleStateObject.SetLayerRecursively(deactivatedLayer);
		}

		public void Deactivate() {
			if (onDeactivatedEvent != null) {
				onDeactivatedEvent.Fire();
			}
			toggleStateObject.SetLayerRecursively(deactivatedLayer);
		}
	}

	public ToggleState[] toggleStates;
	public int currentToggleStateIndex;
	
	public int CurrentToggleStateIndex {
		get {
			return currentToggleStateIndex;
		}
	}
	
	void Awake() {
		if(audioNode == null)
		{
			audioNode = this.audio;
		}
		
		if(audioNode == null)
		{
			audioNode = this.gameObject.GetComponentInParents<AudioSource>();
		}

		for (int i = 0; i < toggleStates.Length; i++) {
			ToggleState state = toggleStates[i];
			state.Inisitalise(audioNode);

		}
		// Wraps an inspector value into range, e.g. 5 with 3 states gives 2.
		currentToggleStateIndex = currentToggleStateIndex % toggleStates.Length;
		// Quiet, so no events or sounds fire at startup.
		toggleStates[currentToggleStateIndex].QuietActivate();
		
	}

	private void FireEvent(Invoker unityEvent) {
		if (debugEvents) {
			Debug.Log (this.GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
		}
		unityEvent.Fire(debugEvents);
	}
	
	public void ChangeToggleState() {
		
		if (toggleStates == null) {
			Debug.LogError (this.GetType().Name + ".ChangeToggleState(): There are no states defined on GameObject " + gameObject.name + ".");
			return;
		}
		
		toggleStates[currentToggleStateIndex].Deactivate();

		// Increment then wrap: with 3 states, index 2 becomes 3 % 3 = 0.
		currentToggleStateIndex++;
		currentToggleStateIndex = currentToggleStateIndex % toggleStates.Length;

		toggleStates[currentToggleStateIndex].Activate();
	}
	
	public void OnInputUp(InputData inputData) {
		ChangeToggleState();
		// Plays after the new state's own activation sound, through the same source.
		if (audioNode != null && onUpSound != null) {
			audioNode.PlayOneShot(onUpSound);
		}
	}

	public void QuietlySetToggleState(int stateIndex) {
		// Out-of-range indexes are logged and change nothing; a valid one swaps layers without
		// events or sounds.
		if (stateIndex < 0 || stateIndex >= toggleStates.Length) {
			Debug.LogWarning (gameObject.name + " " +this.GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
			return;
		}

		toggleStates[currentToggleStateIndex].QuietDeactivate();
		currentToggleStateIndex = stateIndex;
		toggleStates[currentToggleStateIndex].QuietActivate();
	}
	
	private void SetToggleState(int stateIndex) {

		if (stateIndex < 0 || stateIndex >= toggleStates.Length) {
			Debug.LogWarning (gameObject.name + " " +this.GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
			return;
		}

		toggleStates[currentToggleStateIndex].Deactivate();
		currentToggleStateIndex = stateIndex;
		toggleStates[currentToggleStateIndex].Activate();

	}
}
