using UnityEngine;

/// <summary>
/// On the camera node tagged "TempFocus": for a while turns the camera toward the centre of some
/// objects, blending in at the start and out at the end. Counted in real time, so a slow-motion
/// death does not stretch it.
/// </summary>
public class TempFocus : MonoBehaviour
{
	private GameObject[] focusObjects;
	private float focusTime;
	private float blendTime;
	private float elapsed;
	private bool focusing;
	private Quaternion restRotation;

	void Awake()
	{
		restRotation = transform.localRotation;
	}

	public void StartTempFocus(float focusTime, float blendTime, GameObject[] focusObjects)
	{
		this.focusTime = focusTime;
		this.blendTime = blendTime;
		this.focusObjects = focusObjects;
		elapsed = 0;
		focusing = true;
	}

	void LateUpdate()
	{
		if (!focusing)
		{
			return;
		}
		elapsed += DeltaRealtime.deltaRealtime;
		transform.localRotation = restRotation;
		if (elapsed >= focusTime)
		{
			focusing = false;
			return;
		}

		Vector3 centre = Vector3.zero;
		int count = 0;
		for (int i = 0; i < focusObjects.Length; i++)
		{
			if (focusObjects[i] != null)
			{
				centre += focusObjects[i].transform.position;
				count++;
			}
		}
		if (count == 0)
		{
			return;
		}
		centre /= count;

		// Rises over blendTime, holds, and falls over the last blendTime.
		float weight = Mathf.Clamp01(Mathf.Min(elapsed, focusTime - elapsed) / blendTime);
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(centre - transform.position), weight);
	}
}
