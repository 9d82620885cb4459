using UnityEngine;

// Base class for bullets, specifies the interface for bullets to function at run time.
public abstract class Bullet : MonoBehaviour
{
		public abstract float GetSpeed ();

		public abstract void ShootAt (Vector3 targetPosition, Vector3 targetVelocity);
}
