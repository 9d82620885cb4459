using UnityEngine;

/// <summary>
/// Opens the elevator doors after a delay, playing the attached sound.
/// </summary>
public class Elevator : MonoBehaviour
{

    public float delay;
    public Animation[] doorAnimations;

    /// <summary>
    /// Calling this again before the delay runs out queues another open, so the sound and door
    /// animations play again.
    /// </summary>
    void OpenElevator()
    {
        Invoke("DelayedOpen", delay);
    }

    void DelayedOpen()
    {
        if (audio != null)
        {
            audio.Play();
        }

        for (int i = 0; i < doorAnimations.Length; i++)
        {
            doorAnimations[i].Play();
        }
    }
}
