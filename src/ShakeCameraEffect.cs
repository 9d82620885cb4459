/*
 * Plays a randomly chosen shake clip through the CameraShake component on the object tagged
 * CameraShake, scaled by how violent the trigger was and by how far this object is from that
 * camera. The shakeEvent setting picks which Unity callback triggers the shake: Start,
 * OnBecameVisible or OnCollisionEnter. The first two pass full strength, and the collision path
 * maps impact force into 0..1. Awake must have found the camera and its component before any shake
 * can play.
 */
using System;
using UnityEngine;

public class ShakeCameraEffect : MonoBehaviour
{
	public enum ShakeEvent
	{
		Start,
		OnBecameVisible,
		OnCollision
	}

	public AnimationClip[] shakeAnimations;

	private GameObject cam;

	public float collisionMax;

	public float collisionMin;

	public ShakeCameraEffect.ShakeEvent shakeEvent;

	public float fallOffEndDistance = 100.0f;

	public float fallOffStartDistance = 10f;

	private CameraShake cameraShake;

	private void Awake()
	{
		this.cam = GameObject.FindGameObjectWithTag("CameraShake");
		if (this.cam != null)
		{
			this.cameraShake = this.cam.GetComponent<CameraShake>();
		}
	}

	private void Shake(float violence)
	{
		if (this.shakeAnimations == null || this.shakeAnimations.Length == 0)
		{
			return;
		}
		if (this.cam == null)
		{
			Debug.LogWarning(base.GetType() + ".Start(): Trying to shake camera but no camera is tagged CameraShake.");
			return;
		}
		if (this.cameraShake == null)
		{
			Debug.LogWarning(base.GetType() + ".Start(): Trying to shake camera but no camera tagged CameraShake has no CameraShake Component.");
			return;
		}
		// Full strength up to fallOffStartDistance, then a linear fade to zero at
		// fallOffEndDistance; with the defaults 10 and 100, a distance of 55 gives 1 - 45/90 =
		// 0.5.
		float magnitude = (this.cam.transform.position - base.transform.position).magnitude;
		float falloff = 1f;
		if (magnitude >= this.fallOffEndDistance)
		{
			falloff = 0f;
		}
		else if (magnitude > this.fallOffStartDistance)
		{
			float distanceIntoFalloff = magnitude - this.fallOffStartDistance;
			float falloffRange = this.fallOffEndDistance - this.fallOffStartDistance;
			if (falloffRange <= 0f)
			{
				falloff = 0f;
			}
			else
			{
				falloff = 1f - distanceIntoFalloff / falloffRange;
			}
		}
		// The integer overload of Range excludes its maximum, so the index always stays inside the
		// array.
		int index = UnityEngine.Random.Range(0, this.shakeAnimations.Length);
		this.cameraShake.ShakeCamera(this.shakeAnimations[index], violence * falloff);
	}

	private void Start()
	{
		if (this.shakeEvent == ShakeCameraEffect.ShakeEvent.Start)
		{
			this.Shake(1f);
		}
	}

	private void OnBecameVisible()
	{
		if (this.shakeEvent == ShakeCameraEffect.ShakeEvent.OnBecameVisible)
		{
			this.Shake(1f);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (this.shakeEvent == ShakeCameraEffect.ShakeEvent.OnCollision)
		{
			float magnitude = collision.impactForceSum.magnitude;
			float violence = 0f;
			// Force at or below collisionMin gives violence 0, though Shake is still called; above
			// collisionMax it clamps to 1; between them it is linear, e.g. min 2, max 10 and force
			// 6 give 0.5.
			if (magnitude > this.collisionMin)
			{
				if (magnitude > this.collisionMax)
				{
					violence = 1f;
				}
				else
				{
					violence = (magnitude - this.collisionMin) / (this.collisionMax - this.collisionMin);
				}
			}
			this.Shake(violence);
		}
	}
}
