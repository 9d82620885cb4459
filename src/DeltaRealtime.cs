using UnityEngine;

/// <summary>
/// Frame time that Time.timeScale does not affect, written each frame by DeltaRealtimeUpdater.
/// </summary>
public static class DeltaRealtime
{
	public static float deltaRealtime;

	public static float inverseFixedDeltaTime
	{
		get
		{
			return 1.0f / Time.fixedDeltaTime;
		}
	}
}
