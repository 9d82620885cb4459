/*
 * Carries a ladder animation's playback time across a scene load. The time is read from the first
 * tagged ladder before the load and written to every tagged ladder after it.
 */
using UnityEngine;

public class PersistChopperLadderAnimationTime : MonoBehaviour {

	public AnimationClip ladderAnimation;
	float time;

	void OnPersistData()
	{
		GameObject [] ladders = GameObject.FindGameObjectsWithTag("ChopperLadderAnimation");
		for (int i = 0; i < ladders.Length; i++) 
		{
			ladders[i].animation[ladderAnimation.name].time = time;
		}
	}
	
	void OnRetainData()
	{
		GameObject ladder = GameObject.FindGameObjectWithTag("ChopperLadderAnimation");
		time = ladder.animation[ladderAnimation.name].time;
	}
}
