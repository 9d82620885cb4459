/*
 * Puts the attached rigidbody to sleep on Start and then disables itself; with no rigidbody it
 * stays enabled and does nothing.
 */
using UnityEngine;

public class SleepOnStart : MonoBehaviour
{
	private void Start()
	{
		if (base.rigidbody != null)
		{
			base.rigidbody.Sleep();
			base.enabled = false;
		}
	}
}
