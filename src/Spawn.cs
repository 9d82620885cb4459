/*
 * Hands its SpawnParameters to whatever enters, leaves or touches it, by sending OnSpawnEnter or
 * OnSpawnExit upward from the other object. DontRequireReceiver leaves objects without a handler
 * unaffected. Awake makes this transform the spawn location when none is set.
 */
using System;
using UnityEngine;

public class Spawn : MonoBehaviour
{
	public enum CheckpointType
	{
		None,
		DropOff,
		Instant,
		Transient
	}

	[Serializable]
	public class SpawnParameters
	{
		public Transform spawnLocation;

		public Spawn.CheckpointType checkpointType;

		public AnimationClip dayNightLightingAnimation;

		public bool usePlayerPosition = true;

		public bool resetCameraY = true;
	}

	public Spawn.SpawnParameters spawnParameters;

	private void Awake()
	{
		if (this.spawnParameters.spawnLocation == null)
		{
			this.spawnParameters.spawnLocation = base.transform;
		}
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
		// SpawnParameters is a class, so every receiver gets a reference to this component's
		// single instance.
		otherCollider.gameObject.SendMessageUpwards("OnSpawnEnter", this.spawnParameters, SendMessageOptions.DontRequireReceiver);
	}

	private void OnTriggerExit(Collider otherCollider)
	{
		otherCollider.gameObject.SendMessageUpwards("OnSpawnExit", this.spawnParameters, SendMessageOptions.DontRequireReceiver);
	}

	private void OnCollisionEnter(Collision collision)
	{
		collision.gameObject.SendMessageUpwards("OnSpawnEnter", this.spawnParameters, SendMessageOptions.DontRequireReceiver);
	}

	private void OnCollisionExit(Collision collision)
	{
		collision.gameObject.SendMessageUpwards("OnSpawnExit", this.spawnParameters, SendMessageOptions.DontRequireReceiver);
	}
}
