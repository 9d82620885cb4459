/*
 * Plays a roll animation when the Player-tagged object lands on a Ground object while not in
 * cover, and turns PlayerShooting off for the length of the roll.
 */
using UnityEngine;

public class PlayerRollLanding : MonoBehaviour {
	GameObject heroObject;
	PlayerAnimation playerAnimation;
	PlayerShooting playerShooting;
    PlayerMovement playerMovement;
	
	public float rollImpactForceThreshold = 1f;
	
	void Awake () {
		heroObject			= GameObject.FindWithTag("Player");
		playerAnimation		= heroObject.GetComponent<PlayerAnimation>();
		playerShooting		= heroObject.GetComponent<PlayerShooting>();
        playerMovement      = heroObject.GetComponent<PlayerMovement>();
	}
	
	void OnCollisionEnter(Collision collision){
		
		if(collision.gameObject.GetComponent<Ground>() == null)
            return;
		
        if(playerMovement.State == PlayerMovement.MovementState.Cover)
            return;

		// Only roll if we are going down
		if(collision.impactForceSum.y > rollImpactForceThreshold && enabled){
			float rollTime = playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Roll, false);
			playerShooting.enabled = false;
			
			// Cancelling the pending call means a second landing extends the roll, and shooting
			// comes back only after the latest roll ends.
			CancelInvoke("FinishRoll");
			Invoke("FinishRoll", rollTime);
        }
	}
	
	void FinishRoll() {
		playerShooting.enabled = true;
	}
}
