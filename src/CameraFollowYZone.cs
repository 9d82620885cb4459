/*
 * Turns the tagged follower's vertical following on while the hero is inside this trigger and off
 * when the hero leaves. If followTillEndOfJump is set and the hero's CanJump is false at exit,
 * switching off is deferred. Update then polls CanJump and stops following once it turns true, and
 * re-entering cancels the pending stop.
 */
using UnityEngine;

public class CameraFollowYZone : MonoBehaviour {

	public string		followerObjectTag;
	public string		heroTag;
	FollowXYZ			follower;
	PlayerMovement	heroMovement;
	GameObject		hero;
	
	bool				delayedEndFollow = false;
	public bool			followTillEndOfJump = true;
	
	void Awake ()
	{
		hero = GameObject.FindWithTag(heroTag);
		heroMovement = hero.GetComponent<PlayerMovement>();
		follower = GameObject.FindWithTag(followerObjectTag).GetComponent<FollowXYZ>();
		delayedEndFollow = false;
	}
		
	void Update ()
	{
		if (delayedEndFollow && heroMovement.CanJump ())
		{
			delayedEndFollow = false;
			follower.FollowY (false);
		}
	}
	
	void OnTriggerEnter (Collider otherCollider)
	{
		if (otherCollider.gameObject != hero)
			return;
		follower.FollowY (true);
		delayedEndFollow = false;
	}
	
	void OnTriggerExit (Collider otherCollider)
	{
		if (otherCollider.gameObject != hero)
			return;
		if (!followTillEndOfJump || heroMovement.CanJump ())
		{
			delayedEndFollow = false;
			follower.FollowY (false);
		}
		else
		{
			delayedEndFollow = true;
		}
	}
}
