/*
 * Places a pooled copy of spawnObject at spawnTransform plus an offset when the event chosen by
 * spawnOn happens: Start, a delay after Start, the OnKill message with or without a delay, a
 * collision, a trigger, the DamageHealth message, or a direct call to Spawn. A spawn can copy the
 * source rigidbody's velocities, parent the copy, and turn off collision with the spawner. Awake
 * fills in the spawn transform and rigidbody defaults.
 */
using UnityEngine;

public class SpawnObject : MonoBehaviour
{
	public enum SpawnOn
	{
		Start,
		Timeout,
		Death,
		Collision,
		Trigger,
		DeathTimeout,
		CustomEvent,
		OnShot
	}

	public GameObject spawnObject;

	private GameObject dynamicBin;

	public SpawnObject.SpawnOn spawnOn = SpawnObject.SpawnOn.Timeout;

	public float delay;

	public Transform spawnTransform;

	public Vector3 spawnOffset = Vector3.zero;

	public Vector3 spawnAngularOffset = Vector3.zero;

	public bool useRotation = true;

	public bool parentToSpawnNode;

	public Rigidbody rigidbodyNode;

	public bool preserveMomentium;

	public bool spawnOnce;

	private bool spawnedOnce;

	public bool dontCollideWithSpawner;

	private bool killTriggered;

	private void Awake()
	{
		this.dynamicBin = GameObject.FindWithTag("DynamicBin");
		if (this.spawnTransform == null)
		{
			this.spawnTransform = base.transform;
		}
		if (this.rigidbodyNode == null)
		{
			this.rigidbodyNode = base.rigidbody;
		}
	}

	private void Start()
	{
		if (this.spawnOn == SpawnObject.SpawnOn.Timeout)
		{
			base.Invoke("Spawn", this.delay);
		}
		else if (this.spawnOn == SpawnObject.SpawnOn.Start)
		{
			this.Spawn();
		}
	}

	private void DamageHealth()
	{
		if (this.spawnOn == SpawnObject.SpawnOn.OnShot)
		{
			this.Spawn();
		}
	}

	public GameObject Spawn()
	{
		// Returns null when the component is disabled or its single allowed spawn is used up, so
		// callers must handle null.
		if (!base.enabled || (this.spawnOnce && this.spawnedOnce))
		{
			return null;
		}
		this.spawnedOnce = true;
		Quaternion rotation = Quaternion.identity;
		if (this.useRotation)
		{
			rotation = this.spawnTransform.rotation;
		}
		// spawnOffset is added in world space without rotation, while spawnAngularOffset is
		// applied on top of the spawn rotation.
		GameObject spawned = ObjectPoolManager.InstantiatePooled(this.spawnObject, this.spawnTransform.position + this.spawnOffset, rotation * Quaternion.Euler(this.spawnAngularOffset));
		if (this.parentToSpawnNode)
		{
			spawned.transform.parent = this.spawnTransform;
			// Resetting localScale to one makes the copy take on the spawn node's scale.
			spawned.transform.localScale = Vector3.one;
		}
		else if (this.dynamicBin != null && spawned.transform.parent == null)
		{
			spawned.transform.parent = this.dynamicBin.transform;
		}
		if (this.preserveMomentium)
		{
			Rigidbody spawnedRigidbody = spawned.GetComponent<Rigidbody>();
			// Velocities are copied only when both the source and the copy have a rigidbody.
			if (this.rigidbodyNode && spawnedRigidbody)
			{
				spawnedRigidbody.velocity = this.rigidbodyNode.velocity;
				spawnedRigidbody.angularVelocity = this.rigidbodyNode.angularVelocity;
			}
		}
		if (this.dontCollideWithSpawner && spawned.collider != null && this.spawnTransform.collider != null)
		{
			Physics.IgnoreCollision(spawned.collider, this.spawnTransform.collider);
		}
		return spawned;
	}

	private void OnCollisionEnter()
	{
		if (this.spawnOn == SpawnObject.SpawnOn.Collision)
		{
			this.Spawn();
		}
	}

	private void OnTriggerEnter()
	{
		if (this.spawnOn == SpawnObject.SpawnOn.Trigger)
		{
			this.Spawn();
		}
	}

	private void OnKill()
	{
		// Only the first OnKill acts, so repeated death messages can't spawn twice or queue a
		// second delayed spawn.
		if (this.killTriggered)
		{
			return;
		}
		if (this.spawnOn == SpawnObject.SpawnOn.Death)
		{
			this.Spawn();
		}
		else if (this.spawnOn == SpawnObject.SpawnOn.DeathTimeout)
		{
			base.Invoke("Spawn", this.delay);
		}
		this.killTriggered = true;
	}

	private void TimeOutSpawn()
	{
		base.Invoke("Spawn", this.delay);
	}
}
