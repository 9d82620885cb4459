using UnityEngine;

public static class TrajectoryCalculator
{
	/// <summary>
	/// The velocity that carries a body from start to target in the given time under
	/// Physics.gravity: target = start + v t + g t^2 / 2.
	/// </summary>
	public static Vector3 GetLaunchVelocity(Vector3 start, Vector3 target, float time)
	{
		return (target - start) / time - Physics.gravity * (0.5f * time);
	}
}
