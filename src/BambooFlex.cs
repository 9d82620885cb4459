/*
 * Plays a bend animation when a Player-tagged body hits or presses against this object at or above
 * flexThreshold speed. It schedules the release animation one enter-clip length after the player
 * slows or leaves. The flexing flag stops the bend from replaying, and starting a bend cancels any
 * pending release.
 */
using UnityEngine;

public class BambooFlex : MonoBehaviour {

	public Animation animationNode;
	public AnimationClip collisionEnterAnimation;
	public AnimationClip CollisionExitAnimation;
	public float flexThreshold = 1.0f;

	private bool flexing = false;

	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag != "Player")
			return;

		if (!flexing) {
			// Entering needs a speed of at least flexThreshold, while the stay check below needs a
			// speed strictly greater. So a contact held at exactly the threshold starts no bend.
			if(collision.gameObject.rigidbody.velocity.magnitude >= flexThreshold)
			{
				animationNode.CrossFade(collisionEnterAnimation.name);
				flexing = true;
				CancelInvoke("StopFlex");
			}
		}
	}

	void OnCollisionStay(Collision collision)
	{
		if(collision.gameObject.tag != "Player")
			return;

		if (!flexing) {
			if(collision.gameObject.rigidbody.velocity.magnitude > flexThreshold)
			{
				animationNode.CrossFade(collisionEnterAnimation.name);
				flexing = true;
				CancelInvoke("StopFlex");
			}
		}
		if (flexing) {
			// The IsInvoking check keeps the release delay from restarting on every physics step
			// while the player stays slow.
			if(collision.gameObject.rigidbody.velocity.magnitude < flexThreshold && !IsInvoking("StopFlex"))
			{
				Invoke("StopFlex", collisionEnterAnimation.length);
			}
		}
	}

	void OnCollisionExit(Collision collision) {
		if(collision.gameObject.tag != "Player")
			return;

		// The player leaving schedules the release once, even if no bend had started.
		CancelInvoke("StopFlex");
		Invoke("StopFlex", collisionEnterAnimation.length);
	}

	void StopFlex()
	{
		// Clearing the flag lets the next fast contact bend the object again.
		flexing = false;
		animationNode.CrossFade(CollisionExitAnimation.name);
	}

}
