/*
 * Kills the player when the player's rigidbody touches this object's trigger or collider. A kill
 * spawns an optional pooled hit effect under the tagged DynamicBin object, switches the hero to
 * deathAnimation and deals one point of damage of damageType. If the hero survives that hit, the
 * death is faked: "OnKill" is sent, the hero's components are restored once the death animation
 * ends, and contact between the two colliders is re-enabled a little later. A static flag shared
 * by every instance blocks further kills until the fake respawn ends.
 */
using UnityEngine;
using System.Collections;

public class KillPlayerOnContact : MonoBehaviour 
{
	public PlayerAnimationSet deathAnimation;
	public GameObject collisionEffect;
	public Health.DamageType damageType;

	private GameObject	dynamicBin;
	
	public Collider		ownCollider;
	
	public float        collisionResetAdditionalDelay = 0.2f;

    private Health.OnDamagedParameters parameters = new Health.OnDamagedParameters();
	/// <summary>
	/// Static, so a kill by any instance blocks all others. It is set in KillPlayer, cleared by
	/// FakePlayerRespawn and also cleared by every instance's Awake. If the hit kills the hero,
	/// nothing in this class clears it except a later Awake.
	/// </summary>
	private static bool playerBeingKilled = false;
	
	void Awake () 
	{
        playerBeingKilled = false;
        dynamicBin = GameObject.FindWithTag("DynamicBin");

        // Falls back on the collider on this object when none is assigned.
        if (ownCollider == null)
            ownCollider = collider;
	}
	
	void KillPlayer(Vector3 collisionPoint, GameObject hero, Collider heroCollider)
	{
        Health heroHealth = hero.GetComponent<Health>();

        // Skips dead heroes, and any contact while a kill is already in progress.
        if (!heroHealth.Alive() || playerBeingKilled == true)
            return;
		
		if (collisionEffect != null)
		{
			GameObject bonk = ObjectPoolManager.InstantiatePooled(collisionEffect, collisionPoint, new Quaternion());
			bonk.transform.parent = dynamicBin.transform;
		}
		
        playerBeingKilled = true;
		
		// Stops repeat contacts with the same hero until ContactDeathOver turns collision back on.
		Physics.IgnoreCollision(heroCollider, ownCollider, true);
		
		hero.GetComponent<PlayerRollLanding>().enabled = false;
		
		PlayerAnimation heroAnimation = hero.GetComponent<PlayerAnimation>();
		heroAnimation.SetStateAnimations(deathAnimation);

        parameters.damage = 1;
        parameters.invulnerable = false;
        parameters.damageType = damageType;
        parameters.point = collisionPoint;

        heroHealth.DamageHealth(parameters);
		
		// The hero's health is checked again after the damage, so the fake respawn only runs when
		// one point of damage was not fatal.
		if (hero.GetComponent<Health>().Alive() == true)
		{
			hero.SendMessage("OnKill", false);
			
			// Both coroutines get the same remaining death time. For example, with 1.5 s left, the
			// components come back at 1.5 s and, with the default 0.2 s extra, collision returns
			// at 1.7 s.
			StartCoroutine(FakePlayerRespawn(hero, heroAnimation.GetAnimationPlayTimeLeft(PlayerAnimation.PlayerAnimationType.Death)));
			
			StartCoroutine(ContactDeathOver(heroCollider, heroAnimation.GetAnimationPlayTimeLeft(PlayerAnimation.PlayerAnimationType.Death)));
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.attachedRigidbody == null)
			return;
			
		GameObject hero = collider.attachedRigidbody.gameObject;

		// is it a hero we hit?	
		if (hero.tag != "Player")
			return;

		// A trigger gives no contact points, so the hero's own position is used for the effect and
		// the damage point.
		KillPlayer(hero.transform.position, hero, collider);
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.collider.attachedRigidbody == null)
			return;
			
		GameObject hero = collision.collider.attachedRigidbody.gameObject;
		
		if (hero.tag != "Player")
			return;

		// Uses the first contact point of the collision as the place of impact.
		KillPlayer(collision.contacts[0].point, hero, collision.collider);
	}

	IEnumerator FakePlayerRespawn(GameObject hero, float delay)
	{	
		yield return new WaitForSeconds(delay);
		
		hero.GetComponent<PlayerShooting>().OnRespawn();
		hero.GetComponent<PlayerMovement>().OnRespawn();
		hero.GetComponent<PlayerAnimation>().OnRespawn();
		hero.GetComponent<PlayerCoverController>().OnRespawnLate();
		
		hero.GetComponent<PlayerRollLanding>().enabled = true;
		
		playerBeingKilled = false;
    }
	
	IEnumerator ContactDeathOver(Collider heroCollider, float resetDelay)
	{
		yield return new WaitForSeconds(resetDelay + collisionResetAdditionalDelay);
		Physics.IgnoreCollision(heroCollider, ownCollider, false);
	}
}
