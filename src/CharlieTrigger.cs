/*
 * Relays trigger enter and exit as OnCharlieTriggerEnter and OnCharlieTriggerExit messages sent up
 * the hierarchy of both the other collider and this object, so parents such as CharlieZone hear
 * them; a receiver is not required.
 */
using UnityEngine;

public class CharlieTrigger : MonoBehaviour {
	
	void OnTriggerEnter(Collider otherCollider){
		otherCollider.gameObject.SendMessageUpwards("OnCharlieTriggerEnter", SendMessageOptions.DontRequireReceiver);
		gameObject.SendMessageUpwards("OnCharlieTriggerEnter", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnTriggerExit(Collider otherCollider){
		otherCollider.gameObject.SendMessageUpwards("OnCharlieTriggerExit", SendMessageOptions.DontRequireReceiver);
		gameObject.SendMessageUpwards("OnCharlieTriggerExit", SendMessageOptions.DontRequireReceiver);
	}
	
}
