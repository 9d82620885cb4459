using UnityEngine;

/// <summary>
/// Keeps the transform's up vector fixed to the given direction after all other updates.
/// </summary>
public class FixedUpVector : MonoBehaviour
{
	public Vector3 upVector = Vector3.up;
	
	/// <summary>
	/// LateUpdate runs after animation and other Update changes, so this overrides any tilt they
	/// apply.
	/// </summary>
	void LateUpdate()
	{
		transform.up = upVector;
	}
}
