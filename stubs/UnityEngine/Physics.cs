// Engine stand-in: physics (headless replacement for Unity's): colliders as world axis-aligned boxes, rigidbodies
// integrated each fixed step, trigger and collision messages, and ray, sphere and overlap queries against those boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		internal bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public bool isTrigger;

		/// <summary>The collider's own Rigidbody or its nearest parent's.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentRaw)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>The world axis-aligned box around the collider.</summary>
		public Bounds bounds { get { return new Bounds(transform.TransformPoint(LocalCenter), WorldExtents() * 2f); } }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 WorldExtents() { return Vector3.zero; }

		internal bool Live { get { return !destroyed && enabledFlag && go.activeInHierarchy; } }

		// Extents given along the collider's own axes, turned into world axis-aligned extents.
		internal Vector3 Rotated(Vector3 e)
		{
			Quaternion r = transform.rotation;
			return Abs(r * new Vector3(e.x, 0f, 0f)) + Abs(r * new Vector3(0f, e.y, 0f)) + Abs(r * new Vector3(0f, 0f, e.z));
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 WorldExtents() { return Rotated(Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// The sphere is handled as the cube around it, so contacts, raycasts and overlaps also
		/// meet the cube's corners, unlike Unity, which tests the true sphere.
		/// </summary>
		internal override Vector3 WorldExtents()
		{
			Vector3 s = Abs(transform.lossyScale);
			float r = radius * Mathf.Max(s.x, s.y, s.z);
			return new Vector3(r, r, r);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis the capsule lies along: 0 X, 1 Y, 2 Z.</summary>
		public int direction = 1;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 WorldExtents()
		{
			Vector3 s = Abs(transform.lossyScale);
			float r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			Vector3 e = new Vector3(r, r, r);
			e[direction] = Mathf.Max(height * s[direction] * 0.5f, r);
			return Rotated(e);
		}
	}

	public class Rigidbody : Component
	{
		const float maxAngularVelocity = 7f;
		const float sleepDelay = 0.4f; // how long a body must stay slow before it sleeps

		Vector3 linear, angular;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		bool kinematic;
		public float sleepVelocity = 0.14f;
		public float sleepAngularVelocity = 0.14f;

		internal bool sleeping;
		float slowTime;
		Vector3 acceleration, velocityChange, angularAcceleration, angularVelocityChange;
		Vector3? movePosition;
		Quaternion? moveRotation;

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			var s = (Rigidbody)src;
			mass = s.mass; drag = s.drag; angularDrag = s.angularDrag; useGravity = s.useGravity; kinematic = s.kinematic;
		}

		public Vector3 velocity { get { return linear; } set { linear = value; WakeUp(); } }
		public Vector3 angularVelocity { get { return angular; } set { angular = value; WakeUp(); } }
		public bool isKinematic { get { return kinematic; } set { kinematic = value; WakeUp(); } }
		/// <summary>
		/// Setting this moves the transform at once, whereas in Unity the transform follows only
		/// after the next physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocityChange += force / mass; break;
				case ForceMode.VelocityChange: velocityChange += force; break;
			}
			WakeUp();
		}

		// The body's inertia is taken as its mass about every axis.
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: angularAcceleration += torque / mass; break;
				case ForceMode.Acceleration: angularAcceleration += torque; break;
				case ForceMode.Impulse: angularVelocityChange += torque / mass; break;
				case ForceMode.VelocityChange: angularVelocityChange += torque; break;
			}
			WakeUp();
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - this.position, force), mode);
		}

		/// <summary>A force away from the explosion (its centre lowered by upwardsModifier), falling off linearly to nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			float distance = Vector3.Distance(position, explosionPosition);
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = position - (explosionPosition - Vector3.up * upwardsModifier);
			AddForce(dir.normalized * explosionForce * falloff, mode);
		}

		/// <summary>Moves the body to the position at the next physics step.</summary>
		public void MovePosition(Vector3 position) { movePosition = position; WakeUp(); }
		public void MoveRotation(Quaternion rot) { moveRotation = rot; WakeUp(); }

		public void Sleep() { sleeping = true; linear = angular = Vector3.zero; }
		public void WakeUp() { sleeping = false; slowTime = 0f; }
		public bool IsSleeping() { return sleeping; }

		internal void Integrate(float dt)
		{
			if (movePosition.HasValue) transform.position = movePosition.Value;
			if (moveRotation.HasValue) transform.rotation = moveRotation.Value;
			movePosition = null; moveRotation = null;
			if (!kinematic && !sleeping)
			{
				linear += velocityChange + (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				linear *= Mathf.Clamp01(1f - dt * drag);
				angular += angularVelocityChange + angularAcceleration * dt;
				angular *= Mathf.Clamp01(1f - dt * angularDrag);
				if (angular.magnitude > maxAngularVelocity) angular = angular.normalized * maxAngularVelocity;
				transform.position += linear * dt;
				if (angular.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(angular.magnitude * dt * Mathf.Rad2Deg, angular) * transform.rotation;
			}
			acceleration = velocityChange = angularAcceleration = angularVelocityChange = Vector3.zero;
		}

		internal void CheckSleep(float dt)
		{
			if (kinematic || sleeping) return;
			slowTime = linear.magnitude < sleepVelocity && angular.magnitude < sleepAngularVelocity ? slowTime + dt : 0f;
			if (slowTime >= sleepDelay) Sleep();
		}

		/// <summary>The velocity the body moves with in contacts (none when kinematic).</summary>
		internal Vector3 ContactVelocity { get { return kinematic ? Vector3.zero : linear; } }
		internal void StopAlong(int axis, float towards)
		{
			if (linear[axis] * towards > 0f) linear[axis] = 0f;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Vector3 impactForceSum { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = -1;
		const float contactOffset = 0.01f; // colliders this close still count as touching

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static readonly int[] ignoredLayers = new int[32];
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>(); // pair → is a trigger pair

		internal static void ResetAll()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			ignoredPairs.Clear();
			Array.Clear(ignoredLayers, 0, 32);
			contacts.Clear();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
			else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
		}

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
			else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredLayers[layer1] & 1 << layer2) != 0; }

		static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.Live) list.Add(col);
			return list;
		}

		/// <summary>One fixed step: bodies move, then contacts are found, bodies pushed out of what holds them, and messages sent.</summary>
		internal static void Step(float dt)
		{
			var moved = new List<Rigidbody>();
			foreach (GameObject go in Host.objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Rigidbody rb && !rb.destroyed) { rb.Integrate(dt); moved.Add(rb); }

			List<Collider> cols = LiveColliders();
			var bodies = new Rigidbody[cols.Count];
			var boxes = new Bounds[cols.Count];
			for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; boxes[i] = cols[i].bounds; }
			var now = new Dictionary<(Collider, Collider), bool>();
			var sends = new List<Action>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null || ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (ignoredPairs.Contains((a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					Bounds ba = boxes[i], bb = boxes[j];
					Vector3 overlap = Vector3.Min(ba.max, bb.max) - Vector3.Max(ba.min, bb.min);
					if (overlap.x < -contactOffset || overlap.y < -contactOffset || overlap.z < -contactOffset) continue;
					var key = (a, b);
					bool was = contacts.TryGetValue(key, out bool wasTrigger) && wasTrigger == trigger;
					if (contacts.ContainsKey(key) && !was) sends.Add(Exit(a, b, wasTrigger));
					now[key] = trigger;
					if (!was)
					{
						if (ra != null && ra.sleeping && rb != null && !rb.sleeping) ra.WakeUp();
						if (rb != null && rb.sleeping && ra != null && !ra.sleeping) rb.WakeUp();
					}
					bool asleep = (ra == null || ra.sleeping) && (rb == null || rb.sleeping);
					if (trigger)
					{
						if (was && asleep) continue;
						string message = was ? "OnTriggerStay" : "OnTriggerEnter";
						sends.Add(() => { Send(a, message, b); Send(b, message, a); });
						continue;
					}
					int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
					Vector3 normalA = Vector3.zero;
					normalA[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
					Vector3 point = (Vector3.Max(ba.min, bb.min) + Vector3.Min(ba.max, bb.max)) * 0.5f;
					Collision ca = Hit(b, ra, rb, point), cb = Hit(a, rb, ra, point);
					if (overlap[axis] > 0f)
					{
						Rigidbody pushed = null;
						// Only a body touching something static or kinematic is pushed out. When
						// both bodies are dynamic, neither moves, so they pass into each other,
						// unlike Unity, which separates them.
						if (ra != null && !ra.isKinematic && (rb == null || rb.isKinematic)) PushOut(pushed = ra, normalA * overlap[axis], axis);
						else if (rb != null && !rb.isKinematic && (ra == null || ra.isKinematic)) PushOut(pushed = rb, -normalA * overlap[axis], axis);
						if (pushed != null) for (int k = 0; k < cols.Count; k++) if (bodies[k] == pushed) boxes[k] = cols[k].bounds;
					}
					if (was && asleep) continue;
					string name = was ? "OnCollisionStay" : "OnCollisionEnter";
					sends.Add(() => { Send(a, name, ca); Send(b, name, cb); });
				}
			// Pairs that stopped touching exit; a side that was disabled, deactivated or destroyed sends nothing, as in Unity.
			foreach (var pair in contacts)
				if (!now.ContainsKey(pair.Key) && pair.Key.Item1.Live && pair.Key.Item2.Live) sends.Add(Exit(pair.Key.Item1, pair.Key.Item2, pair.Value));
			contacts = now;
			foreach (Action send in sends) send();
			foreach (Rigidbody rb in moved) rb.CheckSleep(dt);
		}

		static Action Exit(Collider a, Collider b, bool trigger)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			ra?.WakeUp(); rb?.WakeUp();
			if (trigger) return () => { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); };
			Collision ca = Hit(b, ra, rb, Vector3.zero), cb = Hit(a, rb, ra, Vector3.zero);
			ca.contacts = cb.contacts = new ContactPoint[0];
			return () => { Send(a, "OnCollisionExit", ca); Send(b, "OnCollisionExit", cb); };
		}

		/// <summary>
		/// The body is only moved out and its velocity into the contact zeroed, with no bounce or
		/// friction, unlike Unity, which applies its physics materials' friction and bounciness.
		/// </summary>
		static void PushOut(Rigidbody body, Vector3 delta, int axis)
		{
			body.transform.position += delta;
			body.StopAlong(axis, -delta[axis]);
		}

		// What the receiver (own body ra) learns of the other side.
		static Collision Hit(Collider b, Rigidbody ra, Rigidbody rb, Vector3 point)
		{
			Vector3 rel = (rb == null ? Vector3.zero : rb.ContactVelocity) - (ra == null ? Vector3.zero : ra.ContactVelocity);
			Rigidbody moving = ra != null && !ra.isKinematic ? ra : rb;
			return new Collision
			{
				collider = b,
				relativeVelocity = rel,
				impactForceSum = rel * (moving == null ? 0f : moving.mass),
				contacts = new[] { new ContactPoint { point = point } }
			};
		}

		// Sent to the collider's object and, if another, its rigidbody's object.
		static void Send(Collider c, string message, object arg)
		{
			if (c.destroyed) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// Queries
		static bool InMask(Collider c, int layerMask) { return (layerMask & 1 << c.gameObject.layer) != 0; }

		// Slab test against a box; a box around the origin is not hit, as in Unity.
		static bool Cast(Bounds box, Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 lo = box.min, hi = box.max, o = ray.origin, d = ray.direction;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < Vector3.kEpsilon) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t0 = (lo[i] - o[i]) / d[i], t1 = (hi[i] - o[i]) / d[i];
				if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
				if (t0 > tmin) { tmin = t0; normal = Vector3.zero; normal[i] = d[i] > 0f ? -1f : 1f; }
				tmax = Mathf.Min(tmax, t1);
				if (tmin > tmax) return false;
			}
			if (tmin < 0f || tmin > maxDistance) return false;
			distance = tmin;
			return true;
		}

		static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, layerMask)) continue;
				Bounds box = c.bounds;
				box.Expand(radius * 2f);
				if (Cast(box, ray, maxDistance, out float distance, out Vector3 normal))
					hits.Add(new RaycastHit { point = ray.GetPoint(distance) - normal * radius, normal = normal, distance = distance, collider = c });
			}
			return hits;
		}

		static bool CastNearest(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in CastAll(ray, radius, maxDistance, layerMask))
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastNearest(new Ray(origin, direction), 0f, out RaycastHit hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastNearest(new Ray(origin, direction), 0f, out hitInfo, distance, layerMask);
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastNearest(ray, 0f, out RaycastHit hit, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastNearest(ray, 0f, out hitInfo, distance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray, 0f, distance, layerMask).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(new Ray(origin, direction), 0f, distance, layerMask).ToArray();
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastNearest(ray, radius, out hitInfo, distance, layerMask);
		}
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray, radius, distance, layerMask).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return LiveColliders().FindAll(c => InMask(c, layerMask) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
		}
	}
}
