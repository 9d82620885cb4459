/*
 * Moves a rigidbody from its position toward a target in a straight line at constant speed. A sine
 * wobble in world X and Y is added, and its weight falls to zero at the expected arrival time.
 * Launch sets up the path and the launch layer. FixedUpdate recomputes the position from launch
 * data and switches to the full-collision layer just before arrival. A collision after the launch
 * frame spawns a pooled explosion tagged with sprayId, then returns the rocket to the pool.
 */
using UnityEngine;

public class Rocket : MonoBehaviour {
	public float speed;
	public GameObject explosionEffect;
	public LayerMask rocketLaunchLayer;
	public LayerMask rocketFullCollisionLayer;
	public float maxFlightCrazyness = 10;
	public float minFlightCrazyness = 5;
	public float CrazynessAmplitudeX = 1;
	public float CrazynessAmplitudeY = 1;
	private float launchTime;
	private Vector3 launchPosition = Vector3.zero;
	private float flightTime;
	private int launchFrame;
	private bool launched;
	private bool fullCollisionOn;
	private int launchCollisionLayer;
	private int fullCollisionLayer;
	private Vector3 velocity = Vector3.zero;
	private float yNoise = 1;
	private float xNoise = 1;
	private bool canExplode;
	public float fullCollisionBufferTime = 0.1f;
	private GameObject dynamicBin;
	public int sprayId = -1;
	
	private void Awake(){
		// The first index returned from each mask is used; when the mask yields none, the layer
		// stays 0.
		int[] indicies = LayerMaskUtility.MaskToIndcies( rocketLaunchLayer );
		if( indicies != null && indicies.Length > 0 ){
			launchCollisionLayer = indicies[0];
		}
		indicies = LayerMaskUtility.MaskToIndcies( rocketFullCollisionLayer );
		if( indicies != null && indicies.Length > 0 ){
			fullCollisionLayer = indicies[0];
		}
		
		dynamicBin = GameObject.FindWithTag( "DynamicBin" );
	}
	
	public void Launch( Vector3 target, int newSprayId ){
		sprayId = newSprayId;
		gameObject.layer = launchCollisionLayer;
		fullCollisionOn = false;
		canExplode = true;
		rigidbody.drag = 0;
		// Guards the division by speed that computes flightTime.
		if( speed == 0 ){
			Debug.LogWarning( GetType().Name + " " + gameObject.name + ".Launch(): speed == 0." );
			speed = 1;
		}
		launchPosition = transform.position;
		launched = true;
		launchTime = Time.time;
		launchFrame = Time.frameCount;
		Vector3 direction = target - launchPosition;
		// Example: a target 20 units away at speed 10 gives a flightTime of 2 seconds.
		flightTime = direction.magnitude / speed;
		transform.LookAt( target );
		velocity = ( target - launchPosition ).normalized * speed;
		// The wobble frequency scales with flight time; with min 5, max 10 and flightTime 2, it
		// gives 10 to 20 half sine cycles over the flight, each with a random sign.
		yNoise = Mathf.Lerp( minFlightCrazyness * flightTime, maxFlightCrazyness * flightTime, Random.value );
		xNoise = Mathf.Lerp( minFlightCrazyness * flightTime, maxFlightCrazyness * flightTime, Random.value );
		if( Random.value > 0.5 ){
			yNoise = -yNoise;
		}
		if( Random.value > 0.5 ){
			xNoise = -xNoise;
		}
	}
	
	private void FixedUpdate(){
		if( launched ){
			// Example: launched at time 3, with flightTime 2 and buffer 0.1, the full-collision
			// layer turns on once the time passes 4.9.
			if( !fullCollisionOn && launchTime + flightTime - fullCollisionBufferTime < Time.time ){
				gameObject.layer = fullCollisionLayer;
				fullCollisionOn = true;
			}
			float passed = Time.time - launchTime;
			float passedFactor = passed / flightTime;
			Vector3 crazyness = new Vector3( Mathf.Sin( passedFactor * Mathf.PI * xNoise) * CrazynessAmplitudeX, Mathf.Sin( passedFactor * Mathf.PI * yNoise ) * CrazynessAmplitudeY, 0 ); 
			// The position is rebuilt from launchPosition each step rather than integrated. The
			// wobble weight |passedFactor - 1| is 1 at launch and 0 at arrival.
			rigidbody.MovePosition( launchPosition + velocity * passed + Vector3.Lerp( Vector3.zero, crazyness, Mathf.Abs( passedFactor - 1 ) ) );
		}
	}
	
	private void OnCollisionEnter( Collision collision ){
		// Contacts in the frame of launch are ignored.
		if( Time.frameCount > launchFrame ){
			Explode( transform.position );
		}
	}
	
	private void Explode( Vector3 impact ){
		if( !canExplode ){ return; }
		if( explosionEffect != null ){
			GameObject newExplosion = ObjectPoolManager.InstantiatePooled( explosionEffect, impact, Quaternion.identity );
			if( dynamicBin != null ){
				newExplosion.transform.parent = dynamicBin.transform;
			}
			newExplosion.GetComponent<Explosion>().sprayId = sprayId;
		}
		ObjectPoolManager.DestroyPooled( gameObject );
		// This blocks further explosions until Launch sets the flag again.
		canExplode = false;
	}

}
