using UnityEngine;

/// <summary>
/// Frame time that Time.timeScale does not affect, written each frame by DeltaRealtimeUpdater.
/// </summary>
public static class DeltaRealtime
{
	public static float deltaRealtime;
}
