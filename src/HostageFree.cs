/*
 * Plays a hostage's freeing sequence or its death reaction. Awake caches the sibling animation
 * components and a child EmitOnce. Rescued needs freeAnimation and those cached components,
 * including EmitOnce when particles are enabled. It swaps visuals, plays particles, the free
 * animation and a delayed sound, and makes the object invincible. It then notifies children and
 * listeners, spawns an award message, and can deactivate the object once the animation ends.
 * OnKill stops animation and spawns the killed message at the same offset.
 */
using UnityEngine;

public class HostageFree : MonoBehaviour
{
    public GameObject[] hostageRescuedListeners;
    public AnimationClip freeAnimation;
    public GameObject rescuedAwardMessage;
    public GameObject killedMessage;

    public Vector3 resucedAwardMessageOffset = new Vector3(0f, 2f, 0f);

    public AudioClip freedSound;
    public float freedSoundDelay = 2f;

    public bool enableParticles = true;
    public bool disableAtAnimationEnd = true;

    public GameObject hideObject;
    public GameObject showObject;

    private bool dead;

    private CharlieAnimation charlieAnimation;
    private Animation animationNode;
    private EmitOnce emitOnce;

    /// <summary>
    /// On spawn, only showObject is hidden again.
    /// </summary>
    void OnSpawn()
    {
        if (showObject != null)
        {
            showObject.SetActiveRecursively(false);
        }
    }

    public void Awake()
    {
        charlieAnimation = GetComponent<CharlieAnimation>();
        animationNode = GetComponent<Animation>();
        emitOnce = GetComponentInChildren<EmitOnce>();
    }

    private void PlayFreedSound()
    {
        if (audio != null && freedSound != null)
        {
             audio.clip = freedSound;
             audio.Play();
        }
    }

    public void Rescued()
    {
        if (dead)
        {
           return;
        }

        // The swap happens only when both objects are assigned.
        if (hideObject != null && showObject != null)
        {
            hideObject.SetActiveRecursively(false);
            showObject.SetActiveRecursively(true);
        }

        // With the default delay, the freed sound starts 2 s after the rescue.
        Invoke("PlayFreedSound", freedSoundDelay);

        if (enableParticles)
        {
            emitOnce.enabled = true;
        }

        // The clip is added only if the Animation does not already have it under that name.
        if (animationNode[freeAnimation.name] == null)
        {
            animationNode.AddClip(freeAnimation, freeAnimation.name);
        }

        animationNode.CrossFade(freeAnimation.name);
        float animLength = animationNode[freeAnimation.name].length;

        // Asks components on this object, such as Health.Invincible, to ignore further hits once
        // the hostage is freed.
        gameObject.SendMessage("Invincible", true, SendMessageOptions.DontRequireReceiver);
        charlieAnimation.enabled = false;

        // BroadcastMessage reaches this object and its children. Each listener gets OnRescued with
        // this game object, and a listener with no handler makes Unity report an error.
        BroadcastMessage("OnRescued", SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < hostageRescuedListeners.Length; i++)
        {
            hostageRescuedListeners[i].SendMessage("OnRescued", gameObject);
        }

        if (rescuedAwardMessage != null)
        {
            ObjectPoolManager.InstantiatePooled(rescuedAwardMessage, transform.position + resucedAwardMessageOffset, new Quaternion());
        }

        // Deactivates the object and its children once the free animation has had its full length
        // to play.
        if (disableAtAnimationEnd)
        {
            Invoke("DeactivateMe", animLength);
        }
    }

    void DeactivateMe()
    {
        gameObject.SetActiveRecursively(false);
    }


    void OnKill()
    {
        charlieAnimation.enabled = false;
        animationNode.Stop();
        animationNode.enabled = false;

        if (killedMessage != null)
        {
            ObjectPoolManager.InstantiatePooled(killedMessage, transform.position + resucedAwardMessageOffset, new Quaternion());        
        } 
    }
}
