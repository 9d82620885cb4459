using UnityEngine;

public class Grenade : MonoBehaviour {
	public bool explodeOnImpact;
	public LayerMask explodeOnImpactLayers;
	public float fuseTime;
	public AudioClip bounceSound;
	public GameObject explosionEffect;
	
	//parent game object to add pooled instances of prefabs to for better visual debugging of the
	//component hierarchy at runtime
	private GameObject dynamicBin;	
	 
	//on awake find our dynamic bin
	void Awake(){
		dynamicBin = GameObject.FindWithTag("DynamicBin");
	}
	
	//on fire, check the fuse and start a countdown until detonation
	void OnFire(){	
		// The fuse starts on fire; impact may explode the grenade sooner.
		Invoke("Explode", fuseTime);
	}
	
	//explode!
	void Explode(){
		// Cancelling stops a pending fuse from exploding a pooled grenade that is reused after an
		// impact explosion.
		CancelInvoke("Explode");
		//base our explosion position at our current position
		Vector3 explosionPosition = transform.position;
		//destroy ourself
		ObjectPoolManager.DestroyPooled(gameObject);
		//if we have an explosion effect, pool instantiate it
		if(explosionEffect != null){
			GameObject pooled = ObjectPoolManager.InstantiatePooled(explosionEffect, explosionPosition, 
				Quaternion.identity);
			//put it in the dynamic bin
			if(dynamicBin != null) pooled.transform.parent = dynamicBin.transform;
		}
	}
	
	//collide
	void OnCollisionEnter(Collision collisionInfo){
		//if we should explode on impact and the impact object is in a layer that we should explode on, do it now
		if(explodeOnImpact && LayerMaskUtility.Contains(explodeOnImpactLayers, collisionInfo.collider.gameObject.layer)){
			// The bounce sound below still plays after an impact explosion.
			Explode();
		}
		//play a sound of bouncing when we have an audio source and sound
		if(audio != null && bounceSound != null){
			audio.PlayOneShot(bounceSound);
		}
	}
}
