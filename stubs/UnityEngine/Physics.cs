// Engine stand-in: physics (headless replacement for Unity's). Placeholder.
namespace UnityEngine
{
	public class Collider : Component { }
	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }
	public class CapsuleCollider : Collider { }
	public class Rigidbody : Component { }
	public class Collision { }
	public struct RaycastHit { }
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public static class Physics { internal static void Step(float dt) { } internal static void ResetAll() { } }
}
