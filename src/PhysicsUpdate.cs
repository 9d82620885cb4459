using UnityEngine;

public class PhysicsUpdate : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
		// Ties the physics step to the last frame's length, so one physics step runs roughly per
		// frame.
		Time.fixedDeltaTime = Time.deltaTime;
	}
}
