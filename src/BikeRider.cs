/*
 * Runs in edit mode only to point the follow components at the rider. In play mode, Awake appends
 * this object to the rider Health's kill listeners, so an OnKill reaches the bike when the rider
 * dies. OnKill then disables behaviours, drops the bike into physics with a small lift and a
 * pitching spin, starts blinking, and disables the bike's own Health.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BikeRider : MonoBehaviour 
{
	public GameObject rider;
	public FollowRotationXYZ followRotation;
	public FollowXYZ followPosition;
	public MonoBehaviour[] disableBehaviours;
	public Rigidbody rigidbodyNode;
    public BlinkerParameters blinkerParameters;

    private Health health = null;
	
	void Awake()
	{
		// In the editor, Awake does nothing, so no listener is written into the rider's Health
		// outside play mode.
		if( !Application.isPlaying )
			return;

		if( rider == null || followPosition == null || followRotation == null )
		{
			// With a required reference missing, the component turns itself off and never
			// registers as a listener.
			enabled = false;
			return;
		}

		Health riderHealth = rider.GetComponent<Health>();
		if( riderHealth != null)
		{
			// Existing listeners are copied first so they are kept, and this object is appended to
			// the end.
			List<GameObject> killListeners = new List<GameObject>();
			
			GameObject[] existingKillListeners = riderHealth.killListeners;
			if( existingKillListeners != null && existingKillListeners.Length > 0 ) 
				killListeners.AddRange(existingKillListeners);
			
			killListeners.Add(gameObject);
			riderHealth.killListeners = killListeners.ToArray();
		}

        health = GetComponent<Health>();
	}

	// Update the projection of the bike from the original coordinates
	void Update() 
	{
		if( rider == null || followPosition == null || followRotation == null )
			return;

		if( !Application.isPlaying )
		{
			// Only in edit mode; at play time the follow targets are left as they were set.
			followPosition.target = rider.transform;
			followRotation.target = rider.transform;
		}
	}
	
	void OnKill()
	{
		if( disableBehaviours != null && disableBehaviours.Length > 0 )
		{
			for( int i = 0; i < disableBehaviours.Length; ++i )
				disableBehaviours[i].enabled = false;
		}
		
		if( rigidbodyNode != null )
		{
			rigidbodyNode.isKinematic = false;
			// Acceleration mode ignores mass. This gives 0.5 units per second squared upward, plus
			// a -20 spin about the bike's local x axis.
			rigidbodyNode.AddForce(new Vector3(0.0f, 0.5f, 0.0f), ForceMode.Acceleration);
			rigidbodyNode.AddRelativeTorque(new Vector3(-20.0f, 0.0f, 0.0f), ForceMode.Acceleration);
		}

        if (blinkerParameters != null)
        {
            blinkerParameters.StartBlink();
        }

        if (health != null)
        {
            // The bike's own Health is switched off after the rider dies.
            health.enabled = false;
        }
	}
}
