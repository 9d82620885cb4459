/*
 * Sets the camera's field of view and orthographic size from curves keyed on its aspect ratio, in
 * the editor on every update and in builds once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectToFOV : MonoBehaviour
{
	public AnimationCurve aspectToFOV;
	public AnimationCurve aspectToSize;
	private float lastAspect;

	void SetValues()
	{
		// Aspect changes within 0.01 are ignored; lastAspect starts at zero, so the first call
		// applies the curves.
		if (lastAspect >= camera.aspect - 0.01f && lastAspect <= camera.aspect + 0.01f)
		{
			return;
		}
		lastAspect = camera.aspect;
		
		if (aspectToFOV != null)
		{
			camera.fov = aspectToFOV.Evaluate(lastAspect);
		}
		if (aspectToSize != null)
		{
			camera.orthographicSize = aspectToSize.Evaluate(lastAspect);
		}
	}
	
	void Awake()
	{
		SetValues();
		
		if (Application.isPlaying && !Application.isEditor)
		{
			enabled = false;
		}
	}
	    
	void Update()
	{
		SetValues();
	}
}
