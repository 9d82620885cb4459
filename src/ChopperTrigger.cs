/*
 * Relays a trigger entry as OnChopperTriggerEnter up both hierarchies, then deactivates its own
 * object so it does not fire again.
 */
using UnityEngine;

public class ChopperTrigger : MonoBehaviour {
	void OnTriggerEnter(Collider otherCollider){
		otherCollider.gameObject.SendMessageUpwards("OnChopperTriggerEnter", SendMessageOptions.DontRequireReceiver);
		gameObject.SendMessageUpwards("OnChopperTriggerEnter", SendMessageOptions.DontRequireReceiver);
		gameObject.active = false;
	}
}
