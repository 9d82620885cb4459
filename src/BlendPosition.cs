/*
 * Coroutines that move a transform from its pose at the first step to a target pose over a time,
 * blending position linearly and rotation spherically each frame, then setting the exact target.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Coroutines that move a node to a position and rotation over a time, in its parent's space or in
/// the world's.
/// </summary>
public static class BlendPosition
{
	public static IEnumerator BlendNodeToTargetLocal(this Transform node, Vector3 targetPosition, Quaternion targetRotation, float time)
	{
		// Read on the first step of the coroutine, not when the method is called.
		Vector3 startPosition = node.localPosition;
		Quaternion startRotation = node.localRotation;
		// With time 0.5 and frames of 0.1, fractions run 0, 0.2, 0.4, 0.6, 0.8; a time of zero or
		// less skips the loop.
		for (float t = 0; t < time; t += Time.deltaTime)
		{
			node.localPosition = Vector3.Lerp(startPosition, targetPosition, t / time);
			node.localRotation = Quaternion.Slerp(startRotation, targetRotation, t / time);
			yield return null;
		}
		// The loop never reaches fraction 1, so this places the target exactly.
		node.localPosition = targetPosition;
		node.localRotation = targetRotation;
	}

	public static IEnumerator BlendNodeToTargetWorld(this Transform node, Vector3 targetPosition, Quaternion targetRotation, float time)
	{
		Vector3 startPosition = node.position;
		Quaternion startRotation = node.rotation;
		for (float t = 0; t < time; t += Time.deltaTime)
		{
			node.position = Vector3.Lerp(startPosition, targetPosition, t / time);
			node.rotation = Quaternion.Slerp(startRotation, targetRotation, t / time);
			yield return null;
		}
		node.position = targetPosition;
		node.rotation = targetRotation;
	}
}
