// Engine stand-in: Host, the part a Unity player plays (scenes, frames, input, resources); not Unity API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int pendingLoad = -1;
		internal static AsyncOperation pendingLoadOperation;

		/// <summary>The build's scene names, by index.</summary>
		public static string[] Scenes = new string[0];
		/// <summary>Called when a scene loads, so the host can create that scene's objects.</summary>
		public static Action<int> SceneLoaded;
		/// <summary>Every line Debug wrote.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>The addresses given to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		public static RuntimePlatform Platform = RuntimePlatform.IPhonePlayer;
		public static string DataPath = "save";

		internal sealed class PendingInvoke
		{
			internal readonly MonoBehaviour target;
			internal readonly string method;
			internal float due;
			internal readonly float repeat;
			internal PendingInvoke(MonoBehaviour target, string method, float due, float repeat)
			{
				this.target = target; this.method = method; this.due = due; this.repeat = repeat;
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			pendingDestroy.Clear();
			delayedDestroys.Clear();
			invokes.Clear();
			resources.Clear();
			pendingLoad = -1;
			pendingLoadOperation = null;
			Scenes = new string[0];
			SceneLoaded = null;
			Log.Clear();
			OpenedUrls.Clear();
			Platform = RuntimePlatform.IPhonePlayer;
			DataPath = "save";
			Application.loadedLevelIndex = 0;
			Time.ResetAll();
			Input.ResetAll();
			LayerMask.ResetAll();
			PlayerPrefs.ResetAll();
			RenderSettings.ResetAll();
			Random.Reset();
			Screen.width = 1024; Screen.height = 768;
			Physics.ResetAll();
			AudioListener.volume = 1f; AudioListener.pause = false;
			ParticleEmitter.ResetAll();
		}

		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		public static void SetTouches(params Touch[] touches) { Input.nextTouches = touches; }
		public static void SetMouse(Vector3 position) { Input.nextMouse = position; }
		public static void SetMouseButton(int button, bool down) { Input.nextButtons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.nextKeys.Add(key); else Input.nextKeys.Remove(key); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		public static void Focus(bool focus) { Broadcast("OnApplicationFocus", focus); }
		public static void Quit() { Broadcast("OnApplicationQuit", null); }

		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.go.activeInHierarchy) Messages.Call(b, message, arg);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed) yield return b;
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.awoken && b.go.activeInHierarchy; }

		/// <summary>Frames until that much unscaled time has passed.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			float end = Time.realtimeSinceStartup + seconds - deltaTime * 0.001f;
			while (Time.realtimeSinceStartup < end) Frame(deltaTime);
		}

		/// <summary>One frame, in Unity's order.</summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue && Time.fixedDeltaTime > 0f)
			{
				Time.fixedTimeValue += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.started) Messages.Call(b, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			Input.BeginFrame();
			RunStarts();
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.started) Messages.Call(b, "Update");
			RunInvokes();
			foreach (MonoBehaviour b in Behaviours())
				foreach (Coroutine co in b.coroutines.ToArray())
					if (!co.finished && co.lastStepFrame != Time.frameCount && !co.Waiting && b.go.activeInHierarchy) co.Step();
			Animation.AdvanceAll(Time.deltaTime);
			AudioSource.AdvanceAll(Time.deltaTime);
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.started) Messages.Call(b, "LateUpdate");
			Renderer.UpdateVisibility();
			EndOfFrame();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b) && !b.started) { b.started = true; Messages.Call(b, "Start"); }
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.target.destroyed) { invokes.Remove(inv); continue; }
				if (Time.time < inv.due) continue;
				if (inv.repeat > 0f) inv.due += inv.repeat; else invokes.Remove(inv);
				if (!Messages.Call(inv.target, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		static void EndOfFrame()
		{
			float now = Time.time;
			foreach (var d in delayedDestroys.ToArray())
				if (d.Value <= now) { delayedDestroys.Remove(d); Object.Destroy(d.Key); }
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if (!o.destroyed) DestroyNow(o);
			}
			if (pendingLoad >= 0) LoadNow();
		}

		internal static void DelayedDestroy(Object obj, float t) { delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			obj.destroyPending = false;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform t) DestroyGameObject(t.gameObject);
			else if (obj is Component c) DestroyComponent(c);
			else obj.OnDestroyedByHost();
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy) go.Deactivated();
			DestroyTree(go);
			go.transform.SetParentRaw(null);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken) Messages.Call(b, "OnDestroy");
				c.OnDestroyedByHost();
			}
			invokes.RemoveAll(i => i.target.go == go);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.awoken && b.enabledFlag && b.go.activeInHierarchy) Messages.Call(b, "OnDisable");
				b.StopAllCoroutines();
				if (b.awoken) Messages.Call(b, "OnDestroy");
				invokes.RemoveAll(i => i.target == b);
			}
			c.OnDestroyedByHost();
			c.go.components.Remove(c);
		}

		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= Scenes.Length) { Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build settings."); return; }
			pendingLoad = index;
		}

		static void LoadNow()
		{
			int index = pendingLoad;
			pendingLoad = -1;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentRaw == null && !go.dontDestroyOnLoad) DestroyNow(go);
			invokes.RemoveAll(i => i.target.destroyed);
			Application.loadedLevelIndex = index;
			SceneLoaded?.Invoke(index);
			Broadcast("OnLevelWasLoaded", index);
			if (pendingLoadOperation != null) { pendingLoadOperation.done = true; pendingLoadOperation = null; }
		}

		internal static void ReportException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
