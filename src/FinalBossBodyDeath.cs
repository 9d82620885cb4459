/*
 * On OnKill, stops the FollowXYZ and FollowRotationXYZ components on this object and cross-fades
 * the rotors to their stop clip. It then detaches the body and blends it to the crash landing
 * position and rotation over crashLandingTime seconds. Both follow components must be on the same
 * object, because Awake fetches them and OnKill uses them without null checks.
 */
using UnityEngine;

public class FinalBossBodyDeath : MonoBehaviour
{
    public Transform crashLandingPosition;
    public AnimationClip crashLandingAnimation;
    public Animation rotorAnimationNode;
    public AnimationClip rotorStopAnimation;

    private FollowXYZ followPosition;
    private FollowRotationXYZ followRotation;

    public float crashLandingTime = 3;
    
    void Awake()
    {
        followPosition = GetComponent<FollowXYZ>();
        followRotation = GetComponent<FollowRotationXYZ>();
    }

    void OnKill()
    {
        followPosition.enabled = false;
        followRotation.enabled = false;
        rotorAnimationNode.CrossFade(rotorStopAnimation.name);
        // The body is detached before blending, so the former parent's motion no longer moves it
        // during the blend.
        transform.parent = null;
        StartCoroutine(BlendPosition.BlendNodeToTargetWorld(transform,
            crashLandingPosition.position, crashLandingPosition.rotation, crashLandingTime));        
    }
}
