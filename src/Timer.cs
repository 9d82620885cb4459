using UnityEngine;

/// <summary>
/// The level clock: the time carried in from a checkpoint (startTime) plus the game time played
/// since the level began, until StopTimer.
/// </summary>
public class Timer : MonoBehaviour
{
	public float startTime;
	private float elapsed;
	private bool stopped;

	public float time
	{
		get
		{
			return startTime + elapsed;
		}
	}

	void Update()
	{
		if (!stopped)
		{
			elapsed += Time.deltaTime;
		}
	}

	public void StopTimer()
	{
		stopped = true;
	}
}
