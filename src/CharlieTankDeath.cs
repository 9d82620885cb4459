/*
 * Replaces a tank with pooled wreckage when it is killed. Awake resolves the child nodes named in
 * the inspector and the tagged scene objects it needs. OnKill then spawns the body, optional
 * turret, optional dog and explosion effects, gives them the tank rigidbody's current motion plus
 * an upward kick, and counts the kill. When dramaticDeath is set and the tank is on screen, it
 * also focuses the camera on the wreckage, slows time and can play a camera animation.
 */
using UnityEngine;

public class CharlieTankDeath : MonoBehaviour {
	
	public string tankBodyName;
	Transform tankBody;
	
	public string tankBodyRigidbodyName;
	Rigidbody tankBodyRigidbody;
	
	public string tankTurretName;
	Transform tankTurrent;
	
	public string dog1Name;
	Transform dog1;
	
	public string dog2Name;
	Transform dog2;
	
	public string explostionPositionNodeName;
	Transform explosionPosition;
	
	public GameObject bodyDeathEffect;
	public GameObject turretDeathEffect;
	public GameObject explosionEffect;
	public GameObject dog1Effect;
	public GameObject dog2Effect;
	
	public Vector3 turretUpVelocity = new Vector3(0.0f,15.0f,0.0f);
	public Vector3 bodyUpVelocity = new Vector3(0.0f,13.0f,0.0f);
	
	public bool dramaticDeath;
	public float dramaticSlowTime = 0.1f;
	public float timeScaleTarget = 0.35f;
	public float timeScaleBlendTime = 0.2f;
	public AnimationClip dramaticCameraAnimation;
	
	TempFocus cameraTempFocus;
	Camera cam;
	Animation cameraAnimation;
	
	SlowTimeController slowTimeController;
	
	StatCounter bodyCounter;
	
	GameObject dynamicBin;

	void Awake(){
		//find all the child nodes we need
		tankBody = transform.FindChildRecursive(tankBodyName);
		tankTurrent = transform.FindChildRecursive(tankTurretName);
		explosionPosition = transform.FindChildRecursive(explostionPositionNodeName);
		tankBodyRigidbody = transform.FindChildRecursive(tankBodyRigidbodyName).rigidbody;
		// Dog nodes are looked up only when a name is given; otherwise dog1 and dog2 stay null.
		if (dog1Name != string.Empty){
			dog1 = transform.FindChildRecursive(dog1Name);
		}
		if (dog2Name != string.Empty){
			dog2 = transform.FindChildRecursive(dog2Name);
		}
		dynamicBin = GameObject.FindWithTag("DynamicBin");
		bodyCounter = GameObject.FindWithTag("BodyCounter").GetComponent<StatCounter>();
		
		cam = GameObject.FindWithTag("MainCamera").camera;
		cameraAnimation = GameObject.FindWithTag("CameraMovement").animation;
		cameraTempFocus = GameObject.FindWithTag("TempFocus").GetComponent<TempFocus>();
		slowTimeController = FindObjectOfType(typeof(SlowTimeController)) as SlowTimeController;
	}
	
	void OnKill(){
		//Make it blow up!
		DeathExplosion();
	}
	
	void DeathExplosion(){
		
		GameObject turretClone = null;
		
		//if we have a turret effect, spawn that too
		if (turretDeathEffect != null){
			turretClone = ObjectPoolManager.InstantiatePooled(turretDeathEffect, tankTurrent.position, tankTurrent.rotation);
			// Copying velocity and angular velocity from the tank's rigidbody lets the wreck keep
			// moving the way the tank was moving instead of starting at rest.
			turretClone.rigidbody.velocity = tankBodyRigidbody.velocity;
			turretClone.rigidbody.angularVelocity = tankBodyRigidbody.angularVelocity;
			// Spawned pieces are parented to the object tagged DynamicBin only when one was found
			// in Awake.
			if (dynamicBin != null){
				turretClone.transform.parent = dynamicBin.transform;
			}
		}
		
		//create the body
		GameObject bodyClone = ObjectPoolManager.InstantiatePooled(bodyDeathEffect, tankBody.position, tankBody.rotation);
		bodyClone.rigidbody.velocity = tankBodyRigidbody.velocity;
		bodyClone.rigidbody.angularVelocity = tankBodyRigidbody.angularVelocity;
		
		if (dynamicBin != null){
			bodyClone.transform.parent = dynamicBin.transform;
		}
		
		if (dog1Effect != null){
			GameObject dog1Clone = ObjectPoolManager.InstantiatePooled(dog1Effect, dog1.position, dog1.rotation);
			if (dynamicBin != null){
				dog1Clone.transform.parent = dynamicBin.transform;
			}
		}
		
		if (dog2Effect != null){
			GameObject dog2Clone = ObjectPoolManager.InstantiatePooled(dog2Effect, dog2.position, dog2.rotation);
			if (dynamicBin != null){
				dog2Clone.transform.parent = dynamicBin.transform;
			}
		}
		
		// Each death adds one to the StatCounter on the object tagged BodyCounter.
		bodyCounter.Increment();
		
		//create the explosion effect at the explosion position position
		Vector3 explosionWorldPosition = explosionPosition.position;
		GameObject explosionClone = ObjectPoolManager.InstantiatePooled(explosionEffect, explosionWorldPosition, Quaternion.identity);
		
		if (dynamicBin != null){
			explosionClone.transform.parent = dynamicBin.transform;
		}
		
		//give the body a bit of up velocity
		bodyClone.rigidbody.AddForce(bodyUpVelocity, ForceMode.VelocityChange);
		
		if (turretClone != null){
			turretClone.rigidbody.AddForce(turretUpVelocity, ForceMode.VelocityChange);
		}
		
		if (dramaticDeath){
			Vector3 normalizedScreenPosition = cam.WorldToViewportPoint(tankBody.position);
			// With a margin of 0, the tank counts as visible only if its viewport x and y are both
			// strictly between 0 and 1; for example (0.5, 0.2) passes and (1.1, 0.5) does not.
			float allowedOffscreenScale = 0.0f;
			if (normalizedScreenPosition.x > allowedOffscreenScale && normalizedScreenPosition.x < 1.0f - allowedOffscreenScale && normalizedScreenPosition.y > allowedOffscreenScale && normalizedScreenPosition.y < 1.0f - allowedOffscreenScale){
				if (turretClone != null){
					cameraTempFocus.StartTempFocus(2.0f, 0.4f, new GameObject[] {bodyClone, turretClone});
				} else {
					cameraTempFocus.StartTempFocus(2.0f, 0.4f, new GameObject[] {bodyClone});
				}
				// Time eases toward timeScaleTarget over timeScaleBlendTime, and SpeedTimeDefault
				// is queued on the controller to run after dramaticSlowTime.
				slowTimeController.SetTargetTimeScale(timeScaleTarget, timeScaleBlendTime);
				slowTimeController.Invoke("SpeedTimeDefault", dramaticSlowTime);
				if (dramaticCameraAnimation != null){	
					cameraAnimation.CrossFade(dramaticCameraAnimation.name);
				}
				
			}
		}
		
	}
	
}
