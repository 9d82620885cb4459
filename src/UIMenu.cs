using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One menu of a UIMenuManager: shown by Activate, hidden by Deactivate, and animated on and off by
/// the transition clips set for each transition type and direction.
/// </summary>
public class UIMenu : MonoBehaviour {
	/// <summary>
	/// Shown behind this menu; menus sharing a background leave it up between them.
	/// </summary>
	public UIMenu menuBackground;
	
	/// <summary>
	/// Clips on this object's Animation; a type and direction without one takes no time.
	/// </summary>
	public UIMenuTransition[] transitions;
	
	/// <summary>
	/// The manager that last activated this menu, until it is deactivated.
	/// </summary>
	[HideInInspector]
	public UIMenuManager currentMenuManager;

	public void Activate(UIMenuManager menuManager) {
		// A pending deactivation from an earlier off transition would hide the menu again.
		StopAllCoroutines();
		currentMenuManager = menuManager;
		gameObject.SetActiveRecursively(true);
	}
	
	public void Deactivate() {
		currentMenuManager = null;
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Plays the matching clip and returns its length; an off transition deactivates the menu once it
	/// has played, counted in real time as UIMenuManager counts it, so it ends while paused too.
	/// </summary>
	public float Transition(UIMenuManager.TransitionType transitionType, UIMenuTransition.Direction direction) {
		float length = 0;
		for (int i = 0; i < transitions.Length; i++) {
			UIMenuTransition transition = transitions[i];
			if (transition.transitionType == transitionType && transition.direction == direction
				&& transition.animation != null && animation[transition.animation.name] != null) {
				animation.Play(transition.animation.name);
				length = animation[transition.animation.name].length;
				break;
			}
		}
		if (direction == UIMenuTransition.Direction.Off) {
			if (length > 0) {
				StartCoroutine(DeactivateAfter(length));
			}
			else {
				Deactivate();
			}
		}
		return length;
	}
	
	private IEnumerator DeactivateAfter(float seconds) {
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
		Deactivate();
	}

	[Serializable]
	public class UIMenuTransition {
		public enum Direction {
			On,
			Off,
		}
		
		public UIMenuManager.TransitionType transitionType;
		public Direction direction;
		public AnimationClip animation;
	}
}
