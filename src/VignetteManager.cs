/*
 * Scales this object to the main camera's aspect ratio every frame, in the editor too, and swaps
 * between the normal and damage vignette objects. StartDamageSquence resets to normal, then plays
 * the damage clip, waits for its length and plays the return clip. PopToNormal cancels that
 * sequence by stopping coroutines and animation.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class VignetteManager : MonoBehaviour 
{
	public AnimationClip damageAnimation;
	public AnimationClip returnToNormalAnimation;
	public GameObject vignetteNormal;
	public GameObject vignetteDamage;
	private Vector3 normalScale = new Vector3(1.0f, 1.0f, 1.0f);
	float lastAspect;
	
	public AnimationCurve aspectToX;
	public AnimationCurve aspectToY;
	
	public bool enableAspectScaling = true;
	
	void SetValues()
	{
		if(Camera.mainCamera != null
			&& enabled
				&& enableAspectScaling)
		{
			// Skips rescaling while the aspect stays within 0.01 of the last one; lastAspect
			// starts at 0, so the first call with a larger aspect applies.
			if(lastAspect <= Camera.mainCamera.aspect + 0.01f
				&& lastAspect >= Camera.mainCamera.aspect - 0.01f)
				return;
			lastAspect = Camera.mainCamera.aspect;
			Vector3 transformScale = transform.localScale;
			if(aspectToX != null)
			{
				transformScale.x = aspectToX.Evaluate(lastAspect);
			}
			if(aspectToY != null)
			{
				transformScale.y = aspectToY.Evaluate(lastAspect);
			}
			transform.localScale = transformScale;
		}
	}
	
	void Awake()
	{
		SetValues();
	}
	
	void Update()
	{
		SetValues();
	}	
	
	void Start () 
	{
		PopToNormal();
	}


	public void StartDamageSquence()
	{
		if(!enabled)
			return;		
		// Resetting first stops any sequence already running before a new one starts.
		PopToNormal();
	    StartCoroutine(DamageSequence());
	}

	public void PopToNormal()
	{
		if(!enabled)
			return;		
		StopAllCoroutines();
		animation.Stop();
		vignetteNormal.active = true;
		if(vignetteDamage != null)
		vignetteDamage.active = false;
		vignetteNormal.transform.localScale = normalScale;
	}	


	IEnumerator DamageSequence() 
	{
		if(enabled)
		{
			if(vignetteDamage != null)
			{
				vignetteDamage.active = true;
				vignetteNormal.active = false;
				animation.Play(damageAnimation.name);
				animation.Sample();
				yield return new WaitForSeconds(animation[damageAnimation.name].length);
				vignetteDamage.active = false;				
				vignetteNormal.active = true;
				animation.Play(returnToNormalAnimation.name);		
				animation.Sample();
			}
		}
	}
}
