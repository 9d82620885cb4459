/*
 * Marks a checkpoint being reached: every trigger entry sets the spawn animation's speed to 1,
 * plays the attached audio and, after messageDelay seconds, shows checkpointMessage through the
 * first InfoMessage found under the UIManager.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
	
	public Animation animationNode;
	public AnimationClip spawnAnimation;
	public GameObject checkPointEffect;
	public Vector3 effectOffset = Vector3.zero;
	InfoMessage infoMessage;
	public string checkpointMessage = "Checkpoint";
	public float messageDelay = 0.3f;

	void Awake(){
		GameObject uiManager = GameObject.FindWithTag("UIManager");
		if (uiManager != null){
			infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
		}
	}
	
	void OnTriggerEnter(){
	
		animationNode[spawnAnimation.name].speed = 1.0f;	
		audio.Play();
		
		Invoke("ShowCheckpointMessage", messageDelay);
	}
	
	void ShowCheckpointMessage(){
		infoMessage.Display(checkpointMessage, true, true);
	}
	
}
