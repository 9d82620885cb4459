/*
 * In Awake, this points the FollowXYZ on this object at the first object carrying followObjectTag,
 * and stores that tag on it too.
 */
using UnityEngine;

public class SetupCamera : MonoBehaviour {
	public string followObjectTag = "HeroModel";
	
	private void Awake(){
		FollowXYZ follow = GetComponent<FollowXYZ>();
		follow.followObject = GameObject.FindWithTag( followObjectTag ).transform;
		follow.followObjectTag = followObjectTag;
	}
}
