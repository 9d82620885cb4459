/*
 * Puts the tagged Player into a climb when something enters this trigger. Player movement,
 * shooting and roll landing are switched off, the climb animation is cross-faded and the hero is
 * blended to the attach point. FinishClimb turns those scripts back on once the animation length
 * has passed. Awake must find the Player first, because every later step uses the components it
 * caches.
 */
using UnityEngine;

public class ClimbTrigger : MonoBehaviour 
{
    public Transform attachPoint;
    public float blendToAttachPointTime = 0.2f;
    public bool activated = true; //this can be turned off from elsewhere in the game (or via inspector)

    private GameObject heroObject;
    private PlayerAnimation playerAnimation;
    private PlayerMovement playerMovement;
    private PlayerShooting playerShooting;
    private PlayerRollLanding playerRollLanding;

    private void Awake()
    {
        heroObject = GameObject.FindWithTag("Player");
        playerAnimation = heroObject.GetComponent<PlayerAnimation>();
        playerMovement = heroObject.GetComponent<PlayerMovement>();
        playerShooting = heroObject.GetComponent<PlayerShooting>();
        playerRollLanding = heroObject.GetComponent<PlayerRollLanding>();
    }


    //use trigger enter to blend Guy to attach point

    private void OnTriggerEnter(Collider collider)
    {
        if (!activated)
            return;

        playerMovement.enabled = false;
        playerShooting.enabled = false;
        playerRollLanding.enabled = false;
        // This stays 0 when the collider is not the player, so FinishClimb is invoked with no
        // delay and control comes back at once.
        float animationLength = 0f;


        if (collider.attachedRigidbody != null && collider.attachedRigidbody.tag == "Player")
        {
            collider.attachedRigidbody.velocity = Vector3.zero;
            animationLength = playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Climb, false);
            // Only x and y come from the attach point; the hero keeps its own z and its current
            // rotation.
            StartCoroutine(BlendPosition.BlendNodeToTargetWorld(heroObject.transform, new Vector3(attachPoint.position.x, attachPoint.position.y, heroObject.transform.position.z), heroObject.transform.rotation, blendToAttachPointTime));
        }

        CancelInvoke("FinishClimb"); //Incase it's already scheduled
        Invoke("FinishClimb", animationLength); //after animation, invoke finishclimb

    }

    private void FinishClimb()
    {
        playerMovement.enabled = true;
        playerShooting.enabled = true;
        playerRollLanding.enabled = true;
    }
}
