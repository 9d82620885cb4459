/*
 * At Start, cross-fades one randomly chosen startAnimations clip on the Animation of an object
 * found by targetTag. An empty tag, an empty list, or a missing target or Animation leaves nothing
 * played.
 */
using UnityEngine;

public class PlayRandomAnimation : MonoBehaviour {
	
	public string targetTag;
	public AnimationClip[] startAnimations;
	
	private GameObject targetObject;
	
	void Awake () {
		if (targetTag != string.Empty) {
			try {
				targetObject = GameObject.FindGameObjectWithTag(targetTag);
			} catch (UnityException) {
				Debug.LogError(GetType() + ".Start(): targetTag " + targetTag + " does not exist. GameObject " + gameObject.name + ".");	
			}
		}
	}
	
	void Start () {
		
		if (startAnimations == null || startAnimations.Length == 0) {
			return;
		}
			
		if (targetObject != null) {
			Animation anim = targetObject.GetComponent<Animation>();
			if (anim != null) {
				int index = Random.Range(0, startAnimations.Length);
				anim.CrossFade(startAnimations[index].name);
			}
		}
	}
}
