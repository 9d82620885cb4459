/*
 * Spawns a pooled help marker under parentTransform and removes it in response to configured
 * events. showWhen and hideWhen select the trigger: Start handles Start and Timeout, OnSpawn
 * handles OnSpawnTimeout, and OnKill and OnDamaged handle their own cases. lastTimeEvent is
 * static, so damage to any instance postpones timed display for every instance that hides on
 * damage. Hiding can schedule the marker to show again after showTimeout while restartTimerOnHide
 * is set.
 */
using UnityEngine;

public class HelpTapMe : MonoBehaviour
{
    public enum DisplayEvents
    {
        Start = 0,
        Timeout,
        OnKill,
        OnDamage,
        OnSpawnTimeout,
        
        /// <summary>
        /// No handler in this class reacts to this value; DisplayHelp is public so other code can
        /// show the marker directly.
        /// </summary>
        CustomEvent,
    }

    public Transform parentTransform;
    public GameObject helpAssetPrefab;
    public float showTimeout;
    public float hideTimeout;
    public DisplayEvents showWhen;
    public DisplayEvents hideWhen;
    public bool restartTimerOnHide = true;

    /// <summary>
    /// Static, so one value is shared by all instances and records the most recent damage to any of
    /// them.
    /// </summary>
    private static float lastTimeEvent = 0;

    public bool activated  = true;
    public Vector3 offset = Vector3.zero;

    private GameObject helpInstance;

    void Start()
    {
        if (parentTransform == null)
        {
            parentTransform = transform;
        }

        if (showWhen == DisplayEvents.Start)
        {
           DisplayHelp();
        }

        if (showWhen == DisplayEvents.Timeout)
        {
            Invoke("DisplayHelp", showTimeout);
        }

        // When hiding on Start, a marker shown just above is removed at once; if
        // restartTimerOnHide is set, it is shown again after showTimeout.
        if (hideWhen == DisplayEvents.Start)
        {
           HideHelp();
        }

        if (hideWhen == DisplayEvents.Timeout)
        {
            Invoke("HideHelp", hideTimeout);
        }
    }
    
    void OnSpawn()
    {
        activated = true;
        if (showWhen == DisplayEvents.OnSpawnTimeout)
        {
            Invoke("DisplayHelp", showTimeout);
        }
    }

    void OnKill()
    {
        activated = false;
        // After a kill the marker shows again only once the character spawns again, and hiding
        // stops rescheduling.
        restartTimerOnHide = false;

        if (hideWhen == DisplayEvents.OnKill)
        {
            HideHelp();
        }
    }

    void OnDamaged()
    {
        if (hideWhen == DisplayEvents.OnDamage)
        {
            HideHelp();
        }

        lastTimeEvent = Time.time;
    }

    public void DisplayHelp()
    {
        if (!activated)
        {
            return;
        }

        // Drops any other pending display so only one is outstanding.
        CancelInvoke("DisplayHelp");

        if (hideWhen == DisplayEvents.OnDamage)
        {
            if (showWhen == DisplayEvents.Timeout || showWhen == DisplayEvents.OnSpawnTimeout)
            {

                // With a showTimeout of 5 and the last damage 2 s ago, display is retried in 3 s,
                // so the marker appears only after 5 quiet seconds.
                if (Time.time - lastTimeEvent < showTimeout)
                {
                    Invoke("DisplayHelp", showTimeout - (Time.time - lastTimeEvent));
                    return;
                }
            }
        }

        helpInstance = ObjectPoolManager.InstantiatePooled(helpAssetPrefab, parentTransform.position, Quaternion.identity);
        helpInstance.transform.parent = parentTransform;
        helpInstance.transform.localPosition = offset;
    }

    private void HideHelp()
    {
        CancelInvoke("DisplayHelp");

        if (helpInstance != null)
        {
            // Detached before going back to the pool so the pooled object does not stay under this
            // character.
            helpInstance.transform.parent = null;
            ObjectPoolManager.DestroyPooled(helpInstance);
        }

        if (restartTimerOnHide)
        {
            CancelInvoke("DisplayHelp");
            Invoke("DisplayHelp", showTimeout);
        }

        helpInstance = null;
    }
}
