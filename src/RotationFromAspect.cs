/*
 * Sets the local Euler rotation from the camera's aspect ratio, with one curve per axis; an axis
 * whose curve is null keeps its current angle. It recomputes only when the aspect moves more than
 * 0.01 from the last one applied. It runs in edit mode as well, but a built player applies it once
 * in Awake and then disables it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotationFromAspect : MonoBehaviour {
	public AnimationCurve aspectToX;
	public AnimationCurve aspectToY;
	public AnimationCurve aspectToZ;
	private float lastAspect;
	public Camera overrideCamera;
	
	private void SetValues(){
		if( overrideCamera == null ){
			overrideCamera = Camera.mainCamera;
		}
		if( overrideCamera == null ){ return; }
		if( lastAspect <= overrideCamera.aspect + 0.01f && lastAspect >= overrideCamera.aspect - 0.01f ){ return; }
		lastAspect = overrideCamera.aspect;
		
		Vector3 rotation = transform.localRotation.eulerAngles;
		
		if( aspectToX != null ){
			rotation.x = aspectToX.Evaluate( lastAspect );
		}

		if( aspectToY != null ){
			rotation.y = aspectToY.Evaluate( lastAspect );
		}

		if( aspectToZ != null ){
			rotation.z = aspectToZ.Evaluate( lastAspect );
		}
		
		Quaternion newRotation = Quaternion.identity;
		newRotation.eulerAngles = rotation;
		transform.localRotation = newRotation;
	}
	
	private void Awake(){
		SetValues();
		if( Application.isPlaying && !( Application.isEditor ) ){
			enabled = false;
		}
	}
	
	private void LateUpdate(){
		SetValues();
	}

}
