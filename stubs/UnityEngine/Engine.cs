// Engine stand-in: Time, Input, Application, Debug, Screen, PlayerPrefs, Resources, RenderSettings, Shader,
// LayerMask and the script attributes (headless replacements for Unity's).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static float timeValue, fixedTimeValue, deltaValue, unscaledDelta, realtime;
		internal static bool inFixedStep;
		static float scale = 1f;
		static int frames;

		public static float time { get { return inFixedStep ? fixedTimeValue : timeValue; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaValue; } }
		/// <summary>
		/// This stub returns the plain clamped and scaled delta of the current frame. Unity's
		/// smoothDeltaTime is averaged over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaValue; } }
		public static float fixedTime { get { return fixedTimeValue; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
		public static int frameCount { get { return frames; } }
		public static float realtimeSinceStartup { get { return realtime; } }

		internal static void BeginFrame(float dt)
		{
			frames++;
			unscaledDelta = dt;
			realtime += dt;
			deltaValue = Mathf.Min(dt, maximumDeltaTime) * scale;
			timeValue += deltaValue;
		}

		internal static void ResetAll()
		{
			timeValue = fixedTimeValue = deltaValue = unscaledDelta = realtime = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 0.3333333f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		RightArrow = 275, LeftArrow,
		LeftShift = 304, LeftControl = 306, LeftAlt = 308
	}

	public static class Input
	{
		internal static Touch[] nextTouches = new Touch[0];
		internal static Vector3 nextMouse;
		internal static readonly bool[] nextButtons = new bool[3];
		internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] current = new Touch[0];
		static Vector3 mouse;
		static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

		internal static void BeginFrame()
		{
			current = nextTouches.ToArray();
			mouse = nextMouse;
			for (int i = 0; i < 3; i++)
			{
				buttonsDown[i] = nextButtons[i] && !buttons[i];
				buttonsUp[i] = !nextButtons[i] && buttons[i];
				buttons[i] = nextButtons[i];
			}
			keysDown.Clear();
			foreach (KeyCode k in nextKeys) if (!keys.Contains(k)) keysDown.Add(k);
			keys.Clear(); keys.UnionWith(nextKeys);
		}

		internal static void ResetAll()
		{
			nextTouches = current = new Touch[0];
			nextMouse = mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) nextButtons[i] = buttons[i] = buttonsDown[i] = buttonsUp[i] = false;
			nextKeys.Clear(); keys.Clear(); keysDown.Clear();
			axes.Clear();
		}

		public static Touch[] touches { get { return current.ToArray(); } }
		public static int touchCount { get { return current.Length; } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// An axis name that was never set gives 0 in this stub. Unity throws an ArgumentException
		/// for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	public static class Application
	{
		internal static int loadedLevelIndex;

		/// <summary>
		/// These are fixed values in this stub: always playing, never the editor. In Unity they
		/// depend on where the code runs.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return Host.Platform; } }
		public static int loadedLevel { get { return loadedLevelIndex; } }
		public static string loadedLevelName { get { return loadedLevelIndex < Host.Scenes.Length ? Host.Scenes[loadedLevelIndex] : ""; } }
		public static int levelCount { get { return Host.Scenes.Length; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Path.GetFullPath(Host.DataPath); } }

		public static void LoadLevel(int index) { Host.RequestLoad(index); }
		public static void LoadLevel(string name) { Host.RequestLoad(Array.IndexOf(Host.Scenes, name)); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation();
			Host.pendingLoadOperation = op;
			Host.RequestLoad(index);
			return op;
		}
		public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(Array.IndexOf(Host.Scenes, name)); }
		/// <summary>
		/// The URL is only recorded in Host.OpenedUrls. Nothing is opened, unlike Unity, which
		/// hands it to the system browser.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
	}

	public static class Debug
	{
		/// <summary>
		/// This is always false here. In Unity it reflects the build setting.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// The context object is ignored in this stub. Unity uses it to highlight the object in the
		/// editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Host.Log.Add(line);
			Console.WriteLine(line);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain writable fields with fixed defaults here. In Unity they are read-only
		/// values taken from the actual display.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	/// <summary>Player preferences, kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null && loadedFrom == Host.DataPath) return values;
				values = new Dictionary<string, object>();
				loadedFrom = Host.DataPath;
				if (!File.Exists(FilePath)) return values;
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length < 3) continue;
					string v = Uri.UnescapeDataString(p[2]);
					string k = Uri.UnescapeDataString(p[0]);
					if (p[1] == "i") values[k] = int.Parse(v, CultureInfo.InvariantCulture);
					else if (p[1] == "f") values[k] = float.Parse(v, CultureInfo.InvariantCulture);
					else values[k] = v;
				}
				return values;
			}
		}

		/// <summary>
		/// Every set writes the whole file at once in this stub. Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void Save()
		{
			var lines = Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			File.WriteAllLines(FilePath, lines);
		}

		internal static void ResetAll() { values = null; loadedFrom = null; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Host.resources.TryGetValue(path, out Object o) ? o : null; }
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color ambientLight;

		internal static void ResetAll()
		{
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogStartDistance = 0f; fogEndDistance = 300f; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}
	}

	public sealed class Shader : Object
	{
		internal static int warmups;
		/// <summary>
		/// This stub only counts calls and compiles nothing.
		/// </summary>
		public static void WarmupAllShaders() { warmups++; }
	}

	public struct LayerMask
	{
		static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		static readonly string[] names = new string[32];
		int mask;

		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		internal static void ResetAll()
		{
			for (int i = 0; i < 32; i++) names[i] = i < builtin.Length ? builtin[i] : "";
		}

		public static int NameToLayer(string layerName)
		{
			if (names[0] == null) ResetAll();
			if (string.IsNullOrEmpty(layerName)) return -1;
			int found = Array.IndexOf(names, layerName);
			if (found >= 0) return found;
			// An unknown name is given the first free layer from 8 up, so it always succeeds while
			// a slot is free. Unity's NameToLayer returns -1 for a layer that is not defined in
			// the project.
			for (int i = 8; i < 32; i++)
				if (names[i].Length == 0) { names[i] = layerName; return i; }
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (names[0] == null) ResetAll();
			return layer >= 0 && layer < 32 ? names[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The required type is discarded. So unlike Unity, AddComponent here never adds the
		/// required components first.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}
}
