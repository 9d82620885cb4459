/*
 * Tracks the single object using this cover point and tells it by upward message when it enters,
 * when it leaves and when the cover is disabled. Entry and exit come from either trigger or
 * collision callbacks. AddZone and RemoveZone keep a count that schedules or cancels Disable.
 */
using UnityEngine;

public class Cover : MonoBehaviour
{
    public PlayerAnimationSet coverAnimations;
    public InvokerComponent onCoverDisabled;
    private GameObject objectInCover;
    private int activeZones;
    public float coverDisabledDelay;


    private void CoverEnter(GameObject subject)
    {
        if (objectInCover != null)
        {
            Debug.LogWarning("Object already in this cover point. This should not happen.");
        }
        // A second entrant replaces the first after the warning, and the earlier object gets no
        // exit message.
        objectInCover = subject;
        subject.SendMessageUpwards("OnCoverEnter", this, SendMessageOptions.DontRequireReceiver);
    }

    private void CoverExit(GameObject subject)
    {
        if (objectInCover == subject)
        {
            objectInCover = null;
        }
        else
        {
            Debug.LogWarning("Object leaving this cover point is not the object in cover. This should not happen.");
        }
        // The exit message is still sent to a subject that was not the recorded occupant.
        subject.SendMessageUpwards("OnCoverExit", this, SendMessageOptions.DontRequireReceiver);
    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        CoverEnter(otherCollider.gameObject);
    }

    private void OnTriggerExit(Collider otherCollider)
    {
        CoverExit(otherCollider.gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        CoverEnter(collision.gameObject);
    }

    private void OnCollisionExit(Collision collision)
    {
        CoverExit(collision.gameObject);
    }

    /// <summary>
    /// Each zone adds one; when the count reaches 0, Disable runs after coverDisabledDelay unless
    /// a zone is added first.
    /// </summary>
    public void RemoveZone()
    {
        activeZones--;
        if(activeZones <= 0)
        {
            Invoke("Disable", coverDisabledDelay);
        }
    }

    public void AddZone()
    {
        activeZones++;
        CancelInvoke("Disable");
    }

    private void Disable()
    {
        // Only the current occupant is told. The layer change and onCoverDisabled happen whether
        // or not anyone is in cover.
        if (objectInCover != null)
        {
            objectInCover.SendMessageUpwards("OnCoverDisabled", this, SendMessageOptions.DontRequireReceiver);
        }
        gameObject.layer = LayerMask.NameToLayer("Disabled");
        if(onCoverDisabled != null)
        {
            onCoverDisabled.Fire();
        }
    }
}
