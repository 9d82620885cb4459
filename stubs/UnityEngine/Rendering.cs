// Engine stand-in: Renderer, MeshRenderer, SkinnedMeshRenderer, Mesh, Material, Texture, Texture2D, TextMesh, GUITexture ParticleEmitter and Particle (headless replacements for Unity's: nothing is drawn, the data is kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] materialList = new Material[0];
		[NonSerialized] bool instanced, visible;
		Bounds? boundsSet;

		public Material[] sharedMaterials { get { return (Material[])materialList.Clone(); } set { materialList = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial
		{
			get { return materialList.Length > 0 ? materialList[0] : null; }
			set { if (materialList.Length == 0) materialList = new Material[1]; materialList[0] = value; instanced = false; }
		}
		/// <summary>The renderer's own copies of its materials, made on first access as Unity does.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < materialList.Length; i++)
						if (materialList[i] != null) materialList[i] = new Material(materialList[i]) { name = materialList[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])materialList.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}

		/// <summary>World axis-aligned box: a unit cube through the transform unless set.</summary>
		public Bounds bounds
		{
			get
			{
				if (boundsSet.HasValue) return boundsSet.Value;
				Matrix4x4 m = transform.localToWorldMatrix;
				var b = new Bounds(m.MultiplyPoint3x4(Vector3.zero), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				return b;
			}
			set { boundsSet = value; }
		}

		public bool isVisible { get { return visible; } }

		/// <summary>Sends OnBecameVisible / OnBecameInvisible when the main camera's view starts or stops holding a renderer.</summary>
		internal static void UpdateVisibility()
		{
			Camera cam = Camera.main;
			foreach (GameObject go in Host.objects.ToArray())
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is Renderer r) || r.destroyed) continue;
					bool now = r.enabled && go.activeInHierarchy && cam != null && cam.Sees(r.bounds);
					if (now == r.visible) continue;
					r.visible = now;
					go.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
				}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public sealed class Mesh : Object { }

	public class Texture : Object { }

	public sealed class Texture2D : Texture { }

	/// <summary>Properties by name, as the shader would hold them; a property exists once it has a value.</summary>
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		int queue = -1;
		public Shader shader;

		public Material(string contents) { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; props = source.props; queue = source.queue;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>The shader's queue (Geometry, 2000) unless set.</summary>
		public int renderQueue { get { return queue >= 0 ? queue : 2000; } set { queue = value; } }

		public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { Set(propertyName, color); }
		public Color GetColor(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is Color c ? c : default(Color); }
		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public float GetFloat(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { Set(propertyName, texture); }
		public Texture GetTexture(string propertyName) { return props.TryGetValue(propertyName, out object v) ? v as Texture : null; }

		// Copied on write, so copies (new Material(m), Instantiate) never share a change.
		void Set(string propertyName, object value) { props = new Dictionary<string, object>(props) { [propertyName] = value }; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public sealed class GUITexture : Behaviour
	{
		public Rect pixelInset;
	}

	public struct Particle
	{
		public Vector3 velocity;
		internal float death;
	}

	/// <summary>Legacy particles: each particle lives for its energy in scaled time; emit on emits continuously.</summary>
	public class ParticleEmitter : Component
	{
		static System.Random rng = new System.Random(1);
		public bool enabled = true;
		public float minEmission = 50f, maxEmission = 50f, minEnergy = 3f, maxEnergy = 3f, minSize = 0.1f, maxSize = 0.1f;
		public Vector3 localVelocity, rndVelocity;
		bool emitting = true;
		[NonSerialized] readonly List<Particle> deaths = new List<Particle>();
		[NonSerialized] float lastTime = Time.time, owed;

		internal static void ResetAll() { rng = new System.Random(1); }

		public bool emit { get { return emitting; } set { CatchUp(); emitting = value; } }
		public int particleCount { get { CatchUp(); return deaths.Count; } }
		public Particle[] particles { get { CatchUp(); return deaths.ToArray(); } }

		public void Emit() { Emit(Mathf.RoundToInt(Range(minEmission, maxEmission))); }
		public void Emit(int count)
		{
			CatchUp();
			for (int i = 0; i < count; i++) deaths.Add(new Particle { death = Time.time + Range(minEnergy, maxEnergy) });
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			CatchUp();
			deaths.Add(new Particle { velocity = velocity, death = Time.time + energy });
		}

		static float Range(float a, float b) { return a + (float)rng.NextDouble() * (b - a); }

		// Simulated on demand: particles emitted since the last look (spread over that time), the dead removed.
		void CatchUp()
		{
			float now = Time.time;
			if (now > lastTime && emitting && enabled && go.activeInHierarchy)
			{
				float span = now - lastTime;
				owed += Range(minEmission, maxEmission) * span;
				int n = (int)owed;
				owed -= n;
				for (int i = 1; i <= n; i++) deaths.Add(new Particle { death = lastTime + span * i / n + Range(minEnergy, maxEnergy) });
			}
			lastTime = now;
			deaths.RemoveAll(d => d.death <= now);
		}
	}
}
