/*
 * Tells colliders that enter or leave it about this component by sending OnSpeedModifierEnter or
 * OnSpeedModifierExit upward from the other object. It passes itself so receivers can read
 * speedModifier, and DontRequireReceiver leaves objects without handlers unaffected.
 */
using UnityEngine;

public class SpeedModifier : MonoBehaviour
{
	public float speedModifier = 1f;

	private void OnTriggerEnter(Collider otherCollider)
	{
		otherCollider.gameObject.SendMessageUpwards("OnSpeedModifierEnter", this, SendMessageOptions.DontRequireReceiver);
	}

	private void OnTriggerExit(Collider otherCollider)
	{
		otherCollider.gameObject.SendMessageUpwards("OnSpeedModifierExit", this, SendMessageOptions.DontRequireReceiver);
	}

	private void OnCollisionEnter(Collision collision)
	{
		collision.gameObject.SendMessageUpwards("OnSpeedModifierEnter", this, SendMessageOptions.DontRequireReceiver);
	}

	private void OnCollisionExit(Collision collision)
	{
		collision.gameObject.SendMessageUpwards("OnSpeedModifierExit", this, SendMessageOptions.DontRequireReceiver);
	}
}
