/*
 * While rolling, keeps the boulder's sound playing and forces its x velocity to boulderSpeed,
 * leaving y and z to physics. Entering a trigger on the CharlieTrigger layer stops it.
 */
using UnityEngine;

public class BoulderRoll : MonoBehaviour {
	public float boulderSpeed = 5.0f;
	public bool rolling;

	void Update () {
		if(rolling)
		{
			if(!audio.isPlaying)
			{
				audio.Play();
			}
			Vector3 v = rigidbody.velocity;
			// Only x is overwritten, so gravity and bounces still act on the other axes.
			v.x = boulderSpeed;
			rigidbody.velocity = v;
		}
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.gameObject.layer == LayerMask.NameToLayer("CharlieTrigger"))
		{			
			rolling = false;
			audio.Stop();
		}
	}
}
