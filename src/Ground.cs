using UnityEngine;

/// <summary>
/// Generic ground interface. Attach this component to all objects that should be treated as ground. A character for example
/// will check what it is walking on. Attach to any collider
/// </summary>
public class Ground : MonoBehaviour {			
	/// <summary>
	/// SendMessageUpwards lets a receiver on any parent of the touching object get the ground
	/// object.
	/// </summary>
	void OnTriggerEnter(Collider otherCollider){
		otherCollider.gameObject.SendMessageUpwards("OnGroundEnter", gameObject, SendMessageOptions.DontRequireReceiver);			
	}	
	
	void OnTriggerExit(Collider otherCollider){
		otherCollider.gameObject.SendMessageUpwards("OnGroundExit", gameObject, SendMessageOptions.DontRequireReceiver);	
	}
	
	void OnCollisionEnter(Collision collision){
		collision.gameObject.SendMessageUpwards("OnGroundEnter", gameObject, SendMessageOptions.DontRequireReceiver);	
	}	
	
	void OnCollisionExit(Collision collision){
		collision.gameObject.SendMessageUpwards("OnGroundExit", gameObject, SendMessageOptions.DontRequireReceiver);	
	}
}
