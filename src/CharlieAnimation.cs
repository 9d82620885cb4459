using UnityEngine;

// This script is attached to the bottom most node of the charlie hierarchy, and manages both his behaviour (just when he spawns and when he pops in and out)
// and the actual animations that bring him to life.
public class CharlieAnimation : MonoBehaviour
{
	public bool disableBeforeSpawn = true;
	public float spawnDelay;
	public float randomSpawnDelay;
	public bool imediatelyVisible;
	public AnimationClip spawnAnimation;
	public AnimationClip shootAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip despawnAnimation; 

	public float minWait;
	public float maxWait = 1.0f;
	public bool activated = true;
		
	public bool deactivateAfterPopout;
	
	public bool stopAnimationsOnDespawn;
	
	Animation	animationNode;
	int			defaultLayer;
	bool		defaultLayerSet = false;
	public bool stopSpawn = false;
	
	public void Awake ()
	{
		animationNode = GetComponentInChildren<Animation>();
		// Clips are added only if missing so each name maps to one state.
		if (spawnAnimation != null && animationNode[spawnAnimation.name] == null)
		{
			animationNode.AddClip(spawnAnimation, spawnAnimation.name);
		}
		
		if (shootAnimation != null && animationNode[shootAnimation.name] == null)
		{
			animationNode.AddClip(shootAnimation, shootAnimation.name);
		}
		
		if (idleAnimation != null && animationNode[idleAnimation.name] == null)
		{
			animationNode.AddClip(idleAnimation, idleAnimation.name);
		}
		
		if (despawnAnimation != null && animationNode[despawnAnimation.name] == null)
		{
			animationNode.AddClip(despawnAnimation, despawnAnimation.name);
		}
		
		// The layer is captured once, before Disable can move the object onto the "Disabled"
		// layer.
		if (!defaultLayerSet)
		{
			defaultLayer = gameObject.layer;
			defaultLayerSet = true;
		}
				
		if (!activated)
		{
			return;
		}
	
		Initialise ();
	}
	
	public void OnFollowXYZAttach ()
	{
		if (!defaultLayerSet)
		{
			defaultLayer = gameObject.layer;
			defaultLayerSet = true;
		}
	}
	
	// Initialises Charlies animations and sets him to the beginning of his spawn anim (so that he can later be animated onto the screen)
	public void Initialise ()
	{
		if (spawnAnimation != null)
		{
			animation.Stop ();
			animationNode.Play(spawnAnimation.name);
			// Speed 0 then Sample poses the object at the first frame of the spawn clip without
			// playing it.
			animation[spawnAnimation.name].speed = 0.0f;
			animation.Sample ();
			animation.Stop ();
		}
		
		Disable ();
	}
	
	public void Despawn ()
	{
		if (stopAnimationsOnDespawn)
		{
			animation.Stop ();
		}
		CancelInvoke ();
		
		float disableWaitTime = 0;
		if (despawnAnimation != null)
		{
			animation.CrossFade (despawnAnimation.name);
			disableWaitTime = despawnAnimation.length;
		}
		
		if (disableBeforeSpawn)
		{
			// Hiding waits for the despawn clip to finish; zero wait when there is none.
			Invoke ("Disable", disableWaitTime);
		}
	}
	
	void Disable ()
	{
		gameObject.SetLayerRecursively (LayerMask.NameToLayer ("Disabled"));
		gameObject.active = false;
	}
	
	public void SetStarted ()
	{
		if (!disableBeforeSpawn)
		{
			Enable();
		}
	}
	
	void Enable ()
	{
		gameObject.SetLayerRecursively (defaultLayer);
		gameObject.active = true;
	}
	
	// If there is a spawn animation, loaded in with the charlie he prepares for it to play. If there isn't he moves straight on to popping out his head.
	public void StartSpawn ()
	{
		if (stopSpawn)
		{
			return;
		}
		
		// Clears pending Spawn, PopOut or Idle calls so timers from an earlier cycle cannot
		// overlap.
		CancelInvoke ();
		if (imediatelyVisible && disableBeforeSpawn)
		{
			gameObject.SetLayerRecursively (defaultLayer);
		}
		
		gameObject.active = true;	
		
		// Delay lies between spawnDelay and spawnDelay plus randomSpawnDelay.
		Invoke ("Spawn", spawnDelay + Random.value * randomSpawnDelay);
	}
	
	private static Bounds fakeAnimationBounds = new Bounds(Vector3.zero, new Vector3(10000, 10000, 10000));
	
	void Spawn ()
	{
		if (!imediatelyVisible)
		{
			gameObject.SetLayerRecursively (defaultLayer);
		}
		
		SendMessage ("OnSpawn", SendMessageOptions.DontRequireReceiver);
		
		float animationTime = 0.0f;
		if (spawnAnimation != null)
		{
			// Huge bounds keep the animation from being culled as it moves in from off screen.
			animation.localBounds = fakeAnimationBounds;
			animationNode.Play (spawnAnimation.name);
			animation[spawnAnimation.name].speed = 1.0f;
			animationTime = spawnAnimation.length;
		}
		
		Invoke ("PopOut", animationTime);
	}
	
	// When he has nothing to do, he plays Idle Animations as well as waits to Popout.
	void Idle ()
	{
		if (enabled && idleAnimation != null && !animationNode[idleAnimation.name].enabled)
		{
			animationNode.CrossFade (idleAnimation.name);
		}
		
		CancelInvoke ();
		// Each idle waits a random time between minWait and maxWait before the next pop-out.
		Invoke ("PopOut", Random.Range (minWait, maxWait));
	}
	
	// Charlie pops out his head, ready to fire.
	void PopOut ()
	{
		float timeLeft = 0.0f;
		
		if (enabled && shootAnimation != null && !animationNode[shootAnimation.name].enabled)
		{
			animationNode.CrossFade (shootAnimation.name, 0.1f);
			timeLeft = animationNode[shootAnimation.name].length;
		}
		else if (enabled && shootAnimation != null)
		{
			// Already playing: wait only for the rest of the current loop; e.g. length 2, time 3.5
			// leaves 0.5.
			timeLeft = shootAnimation.length - (animationNode[shootAnimation.name].time % shootAnimation.length);
		}
		
		CancelInvoke ();
		
		if (deactivateAfterPopout)
		{
			Invoke ("Deactivate", timeLeft);
		}
		else
		{
			Invoke ("Idle", timeLeft);
		}
	}
	
	public void ResumePopout ()
	{
		if (shootAnimation != null && animationNode[shootAnimation.name].enabled)
		{
			animationNode[shootAnimation.name].speed = 1.0f;
			// Unlike PopOut, this does not wrap time, so it assumes time is still within the first
			// loop.
			Invoke ("Idle", shootAnimation.length - animationNode[shootAnimation.name].time);
		}
	}

	void OnKill ()
	{
		CancelInvoke ();
		
		if (shootAnimation != null)
		{
			animationNode.Stop (shootAnimation.name);
		}
		
		if (spawnAnimation != null)
		{
			animationNode.Stop (spawnAnimation.name);
		}
		
		if (idleAnimation != null)
		{
			animationNode.Stop (idleAnimation.name);
		}
		
		StopAllCoroutines ();
	}
	
	void PrepareShot (int dummy)
	{
	}

	void Deactivate ()
	{
		Destroy (gameObject);	
	}
}
