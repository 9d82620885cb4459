/*
 * Gives the AudioSource a random pitch between minPitch and maxPitch on Awake and optionally plays
 * it on Start.
 */
using UnityEngine;

public class RandomPitch : MonoBehaviour {
	
	public bool playOnStart = false;
	public float minPitch = 1.0f;
	public float maxPitch = 1.0f;
	
	void Awake () {
		if(audio!=null){
			audio.pitch = Random.Range(minPitch, maxPitch);
		}
	}
	
	void Start () {
		if(audio!=null && playOnStart){
			audio.Play();
		}
	}
}
