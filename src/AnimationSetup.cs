using UnityEngine;

/// <summary>
/// Names the Animation that plays an effect for scripts that drive it; its own by default.
/// </summary>
public class AnimationSetup : MonoBehaviour
{
	public Animation animationComponent;

	void Awake()
	{
		if (animationComponent == null)
		{
			animationComponent = animation;
		}
	}
}
