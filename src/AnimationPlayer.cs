/*
 * Wraps an Animation component so clips can be played, crossfaded, queued, stopped or sampled by
 * passing the clip itself. The clip's name is the key for every call, and with addClips set a clip
 * missing from the Animation is first added under that name. Every method does nothing when no
 * Animation is assigned or found.
 */
using UnityEngine;

public class AnimationPlayer : MonoBehaviour {
    public Animation animationNode;
    public bool addClips;
    public bool sampleOnAwake;

    void Awake() {
        if (animationNode == null) {
            animationNode = animation;
        }
        // Playing, sampling and stopping at once poses the object at the start of its default clip
        // without leaving it animating.
        if (sampleOnAwake) {
            animationNode.Play();
            animationNode.Sample();
            animationNode.Stop();
        }
    }

    public void PlayAnimation(AnimationClip clip) {
        if (animationNode == null) {
            return;
        }
        if (addClips && animationNode[clip.name] == null) {
            animationNode.AddClip(clip, clip.name);
        }
        animationNode.Play(clip.name);
    }

    public void CrossFadeAnimation(AnimationClip clip, float fadeLength) {
        if (animationNode == null) {
            return;
        }
        if (addClips && animationNode[clip.name] == null) {
            animationNode.AddClip(clip, clip.name);
        }
        animationNode.CrossFade(clip.name, fadeLength);
    }

    public void QueueAnimation(AnimationClip clip) {
        if (animationNode == null) {
            return;
        }
        if (addClips && animationNode[clip.name] == null) {
            animationNode.AddClip(clip, clip.name);
        }
        animationNode.PlayQueued(clip.name);
    }

    public void StopAnimation(AnimationClip clip) {
        if (animationNode == null) {
            return;
        }
        // Stopping never adds the clip, even with addClips set.
        animationNode.Stop(clip.name);
    }

    public void StopAnimations() {
        if (animationNode == null) {
            return;
        }
        animationNode.Stop();
    }

    public void Sample() {
        if (animationNode == null) {
            return;
        }
        animationNode.Sample();
    }
}
