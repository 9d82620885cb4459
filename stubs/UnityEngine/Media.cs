// Engine stand-in: animation, audio and rendering components (headless replacements for Unity's). Placeholder holders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour { internal static void AdvanceAll(float dt) { } }
	public class AnimationState { }
	public class AnimationClip : Object { }
	public class AnimationEvent { }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public class AudioClip : Object { }
	public class AudioSource : Behaviour { internal static void AdvanceAll(float dt) { } }
	public static class AudioListener { public static float volume = 1f; public static bool pause; }
	public class Renderer : Component { internal static void UpdateVisibility() { } }
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class Mesh : Object { }
	public class Material : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class TextMesh : Component { }
	public class Camera : Behaviour { }
	public class ParticleEmitter : Component { }
	public class GUITexture : Behaviour { }
	public class AnimationCurve { }
}
