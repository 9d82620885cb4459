/*
 * Plays camera shake clips on the legacy Animation component, using a scale from the caller as the
 * blend weight. Each clip's latest scale is remembered. On every shake, all remembered clips are
 * re-layered by scale, then the clip is restarted if already playing or cross-faded in otherwise,
 * and finally blended to its scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShake : MonoBehaviour
{
	public AnimationClip idle;
	public void ShakeCamera (AnimationClip shakeAnimation, float scale)
	{
		if (!enabled)
		{
			return;
		}
		
		if (animation[shakeAnimation.name] == null)
		{
			return;
		}
		
		AnimationScale animationScale = animationScales.Find (
			delegate(AnimationScale animationScaleCompare) {return (animationScaleCompare.animaitonName == shakeAnimation.name);}
		);
		
		if (animationScale == null)
		{
			AnimationScale newScale = new AnimationScale();
			newScale.animaitonName = shakeAnimation.name;
			newScale.scale = scale;
			animationScales.Add (newScale);
			animationScale = newScale;
		}
		else
		{
			animationScale.scale = scale;
		}
		
		SetLayers ();	
		
		if (animation[shakeAnimation.name].enabled)
		{
			animation[shakeAnimation.name].time = 0.0f;
		}
		else
		{
			animation.CrossFade (shakeAnimation.name);
		}
		animation.Blend (shakeAnimation.name, scale, 0.0f);
	}
	
	List<AnimationScale> animationScales = new List<AnimationScale>();
	
	class AnimationScale
	{
		public string animaitonName;
		public float scale;
	}
	
	void SetLayers ()
	{
		// Clips are sorted ascending by scale, with the name breaking ties, and are given layers
		// counting down from clip count minus one. So the smallest scale gets the highest layer:
		// for example, with 3 clips, A at 0.5 and B at 1.0 get layers 2 and 1.
		animationScales.Sort (
			delegate (AnimationScale scale1, AnimationScale scale2) {
				int scaleCompare = scale1.scale.CompareTo (scale2.scale);

				if (scaleCompare == 0)
				{
					return scale1.animaitonName.CompareTo (scale2.animaitonName);
				}
				return scaleCompare;
			}
		);
			
		int layer = animation.GetClipCount () - 1;
		for (int i = 0; i < animationScales.Count; i++)
		{
			animation[animationScales[i].animaitonName].layer = layer;	
			layer--;
		}
	}
		
	// Use this for initialization
	void Start ()
	{	
		animation.Play (idle.name);
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
