/*
 * Warms up all shaders at startup and again after each level load.
 */
using UnityEngine;

public class WarmShaders : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		Shader.WarmupAllShaders();
	}
	
	void OnLevelWasLoaded (int level) 
	{
		Shader.WarmupAllShaders();

	}
}
