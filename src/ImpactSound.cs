/*
 * Plays an impact clip at full volume on trigger entry, and on collisions at a volume scaled by
 * impact force between the two thresholds.
 */
using UnityEngine;

public class ImpactSound : MonoBehaviour
{
    public float minVolumeImpactForce;
    public float maxVolumeImpactForce;

    public AudioClip impactSound;

    public AudioSource audioNode;

    // Use this for initialization
    void Start()
    {
        // Falls back to this object's own audio source when none is assigned.
        if (audioNode == null)
        {
            audioNode = audio;
        }
    }

    void PlaySound(float volume)
    {
        if (audioNode != null)
        {
            audioNode.PlayOneShot(impactSound, volume);
        }
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        PlaySound(1f);
    }

    void OnCollisionEnter (Collision collision)
    {
        float impactForce = collision.impactForceSum.magnitude;

        float finalVol = 0f;

        if (impactForce > minVolumeImpactForce)
        {
            if (impactForce > maxVolumeImpactForce)
            {
                finalVol = 1f;
            }
            else
            {
                // With minimum 2, maximum 10 and force 6, the volume is (6 - 2) / (10 - 2) = 0.5;
                // forces at or below the minimum still play, at volume 0.
                finalVol = (impactForce - minVolumeImpactForce) / (maxVolumeImpactForce - minVolumeImpactForce);
            }
        }

        PlaySound(finalVol);
    }
}
