/*
 * Sets the local position from the camera's aspect ratio through three curves, and recomputes only
 * when the aspect differs by more than 0.01 from the last one used.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionFromAspect : MonoBehaviour {
	
	public AnimationCurve aspectToX;
	public AnimationCurve aspectToY;
	public AnimationCurve aspectToZ;
	public Camera overrideCamera;
	
	/// <summary>
	/// Starting at 0 makes the first call always apply the curves.
	/// </summary>
	float lastAspect = 0f;
	
	void SetValues () {
		
		if(overrideCamera == null)
			overrideCamera = Camera.mainCamera;
		
		if(overrideCamera==null || (lastAspect <= overrideCamera.aspect+0.01f && lastAspect >= overrideCamera.aspect-0.01f)){
			return;
		}
				
		lastAspect = overrideCamera.aspect;
		
		Vector3 pos = transform.localPosition;
		
		if(aspectToX!=null)
			pos.x = aspectToX.Evaluate(lastAspect);
		if(aspectToY!=null)
			pos.y = aspectToY.Evaluate(lastAspect);
		if(aspectToZ!=null)
			pos.z = aspectToZ.Evaluate(lastAspect);
		
		transform.localPosition = pos;
		
		
	}
	
	void Awake(){
		SetValues();
		// In a player build this runs once in Awake; in the editor, LateUpdate keeps following
		// aspect changes.
		if(Application.isPlaying && ! Application.isEditor){
			enabled = false;
		}
	}
	
	void LateUpdate () {
		SetValues();
	}
}
