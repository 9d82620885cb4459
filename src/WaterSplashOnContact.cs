using UnityEngine;
using System.Collections.Generic;

public class WaterSplashOnContact : MonoBehaviour
{
	public GameObject splashEffect;
	public GameObject rippleEffect;
	private GameObject dynamicBin;
	public float minSplashInterval = 0.2f;
	public float minSplashSpeed = 0.2f;
	public float minRippleInterval = 0.2f;
	
	private Vector3 waterUpForce = new Vector3(0.0f, 150.0f, 0.0f);
	
	//this stores the last interval something spawned a vfx
	private Dictionary<Collider, float> canSpawnListTimer = new Dictionary<Collider, float>(10);
	//this stores the last position something spawned a vfx
	private Dictionary<Collider, Vector3> canSpawnListSpeed = new Dictionary<Collider, Vector3>(10);

	// Use this for initialization
	void Awake ()
	{
		dynamicBin = GameObject.FindWithTag("DynamicBin");
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
		//we need to slow down anything entering the water
		
		if(otherCollider.attachedRigidbody != null)
		{
			// Halving velocity is skipped for kinematic bodies, whose velocity is driven
			// elsewhere.
			if(!otherCollider.attachedRigidbody.isKinematic)
				otherCollider.attachedRigidbody.velocity = otherCollider.attachedRigidbody.velocity / 2;
				
			if(otherCollider.attachedRigidbody.useGravity == true)
			{
				otherCollider.attachedRigidbody.drag = 3;
			    otherCollider.attachedRigidbody.angularDrag = 1;
			}
		}
	}	
	
	void OnTriggerStay(Collider otherCollider)
	{
		if(otherCollider.attachedRigidbody != null)
		{
			//we need to add some buoyancy force on stuff but not the player
		
			if(otherCollider.attachedRigidbody.tag != "Player")
			{
				// Depth below the water surface; the Player is excluded from buoyancy.
				float diff = transform.position.y - otherCollider.attachedRigidbody.position.y;
				// Clamped depth: bodies above the surface get no lift, and at 0.5 or deeper the
				// upward acceleration caps at 75.
				diff = Mathf.Clamp(diff, 0.0f, 0.5f);
				otherCollider.attachedRigidbody.AddForce(waterUpForce * diff, ForceMode.Acceleration);
			}
			
			//and then we need to do splashes and ripple particle effects
			//we also need to check last splash time
			bool ableToCreateVfx = true;
			GameObject instanceToCreate = splashEffect;
			
			if(canSpawnListTimer.ContainsKey(otherCollider))
			{
            	// Converts the movement since the last stored position into a speed; the stored
            	// position only updates when an effect spawns, so it is divided by that whole interval.
            	Vector3 positionDiff = (otherCollider.transform.position - canSpawnListSpeed[otherCollider]) / (Time.time - canSpawnListTimer[otherCollider]);

				// Slow bodies get ripples, fast ones get splashes, each with its own minimum
				// interval.
				if(positionDiff.magnitude < minSplashSpeed)
				{
					instanceToCreate = rippleEffect;
					ableToCreateVfx = ((Time.time - canSpawnListTimer[otherCollider]) >= minRippleInterval);
				}
				else
				{
					ableToCreateVfx = ((Time.time - canSpawnListTimer[otherCollider]) >= minSplashInterval);
				}
			}
			else
			{
				// First contact records time and position without spawning, so the first effect
				// waits until the next stay tick.
				canSpawnListTimer.Add(otherCollider, Time.time);
				canSpawnListSpeed.Add(otherCollider, otherCollider.transform.position);
			}
			
			if(ableToCreateVfx == true)
			{					
				if(instanceToCreate == null)
					return;
					
				Vector3 myPos = otherCollider.transform.position;
				// Effects sit on the water surface height, under the body.
				myPos.y = transform.position.y;
				
				GameObject instanceMade = ObjectPoolManager.InstantiatePooled(instanceToCreate, myPos, new Quaternion());
				instanceMade.transform.parent = dynamicBin.transform;
				
				//we also need to plug in the new last splash time
	
				canSpawnListTimer[otherCollider] = Time.time;
				canSpawnListSpeed[otherCollider] = otherCollider.transform.position;
			}
		}
	}
	
	void OnTriggerExit(Collider otherCollider)
	{
		// Drops the timing entries so a later re-entry starts fresh and the dictionaries don't
		// grow.
		if(canSpawnListTimer.ContainsKey(otherCollider))
		{
			canSpawnListTimer.Remove(otherCollider);
		}
		if(canSpawnListSpeed.ContainsKey(otherCollider))
		{
			canSpawnListSpeed.Remove(otherCollider);
		}
		
		if(otherCollider.attachedRigidbody == null)
			return;
		
		//cancel special drag (just resetting it since 
		//we don't know what it was before we entered)
		otherCollider.attachedRigidbody.drag = 0.0f;
		otherCollider.attachedRigidbody.angularDrag = 0.050f;
	}
}
