/*
 * Keeps one background alive across level loads: a newly loaded copy continues the previous one's
 * cloud animation time and camera offset, destroys the old object and persists itself.
 */
using UnityEngine;

public class BackgroundLevelTransition : MonoBehaviour
{
	public AnimationClip cloudsAnimation;
	public Animation animationNode;
	public FollowXYZ cameraFollow;

	private static BackgroundLevelTransition backgroundInstance = null;

	void Awake()
    {
        if (animationNode == null)
        {
            animationNode = GetComponentInChildren<Animation>();
        }
    }
	
	void Start()
	{
		if (backgroundInstance != null)
		{
			animationNode.Play(cloudsAnimation.name);
			// Copying normalizedTime lets the clouds continue from the old copy's point instead of
			// restarting.
			animationNode[cloudsAnimation.name].normalizedTime = backgroundInstance.animationNode[backgroundInstance.cloudsAnimation.name].normalizedTime;
			cameraFollow.Offset = backgroundInstance.cameraFollow.Offset;
			Destroy(backgroundInstance.gameObject);
		}
		
		backgroundInstance = this;
		DontDestroyOnLoad(gameObject);
	}
}
