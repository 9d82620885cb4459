/*
 * Publishes the real seconds elapsed between Updates to DeltaRealtime.deltaRealtime, unaffected by
 * Time.timeScale; Start zeroes it and sets the baseline.
 */
using UnityEngine;

public class DeltaRealtimeUpdater : MonoBehaviour
{
    private float lastTime;

    private void Start()
    {
        lastTime = Time.realtimeSinceStartup;
        DeltaRealtime.deltaRealtime = 0;
    }

    private void Update()
    {
        DeltaRealtime.deltaRealtime = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
    }
}
