/*
 * Tracks shots and hits in two StatCounter components and reports accuracy as a whole percentage.
 */
using UnityEngine;

public class AccuracyCounter : MonoBehaviour {

    public StatCounter totalShots;
    public StatCounter totalHits;

    public void AddShot()
    {
        totalShots.Count++;
    }

    public void AddHit()
    {
        // A hit only counts while hits are below shots, so accuracy never exceeds 100.
        if (totalShots.Count > totalHits.Count)
            totalHits.Count++;
    }

    public int GetAccuracy()
    {
        if (totalShots.Count <= 0) return 0;

        // The result is truncated: 2 hits of 3 shots gives 66.
        return (int)(((float)totalHits.Count / (float)totalShots.Count) * 100);
    }
}
