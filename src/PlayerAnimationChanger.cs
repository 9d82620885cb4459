/*
 * Swaps a player's animation names on contact: on trigger or collision entry it sends itself up
 * the other object's hierarchy as OnChangePlayerAnimations, which PlayerAnimation handles using
 * playerAnimations and the forced-change settings.
 */
using UnityEngine;

public class PlayerAnimationChanger : MonoBehaviour {
	
	public PlayerAnimationSet playerAnimations;
	public bool changeToForceImediateChangeAnimation;
	public PlayerAnimation.PlayerAnimationType forceImediateChange = PlayerAnimation.PlayerAnimationType.None;
	public bool retainIdleTime = true;
	
	void Awake() {
		if (playerAnimations == null) {
			playerAnimations = GetComponent<PlayerAnimationSet>();
		}
	}
	
	void OnTriggerEnter(Collider otherCollider) {
		// Unity delivers physics callbacks to disabled components too, so this check is what
		// switches the changer off.
		if (enabled) {
			otherCollider.gameObject.SendMessageUpwards("OnChangePlayerAnimations", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (enabled) {
			collision.gameObject.SendMessageUpwards("OnChangePlayerAnimations", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
