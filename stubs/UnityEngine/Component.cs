// Engine stand-in: Component, Behaviour and MonoBehaviour with the script lifecycle (headless replacement for Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
		internal void SetNameRaw(string n) { base.name = n; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Camera camera { get { return go.camera; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

		/// <summary>Copies the component's state from the original when it is instantiated.</summary>
		internal virtual void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			Cloner.CopyFields(src, this, map, 0, this is MonoBehaviour);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!go.activeInHierarchy || !awoken) return;
				if (value) Messages.Call(this, "OnEnable"); else Messages.Call(this, "OnDisable");
			}
		}

		internal virtual void HierarchyActivated() { }
		internal virtual void HierarchyDeactivated() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal override void HierarchyActivated()
		{
			if (!awoken)
			{
				awoken = true;
				Messages.Call(this, "Awake");
				if (destroyed) return;
			}
			if (enabledFlag && go.activeInHierarchy) Messages.Call(this, "OnEnable");
		}

		internal override void HierarchyDeactivated()
		{
			if (enabledFlag && awoken) Messages.Call(this, "OnDisable");
			StopAllCoroutines();
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			enabledFlag = ((Behaviour)src).enabledFlag;
		}

		// Invoke family (scaled time)
		public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.PendingInvoke(this, methodName, Time.time + time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.invokes.Add(new Host.PendingInvoke(this, methodName, Time.time + time, repeatRate)); }
		public void CancelInvoke() { Host.invokes.RemoveAll(i => i.target == this); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.target == this && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Host.invokes.Any(i => i.target == this && i.method == methodName); }

		// Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine, null);
			// Unlike Unity, this stub runs the routine's first step right away and then returns,
			// whether or not the owner is enabled.
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return co; }
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine co = StartCoroutine(routine);
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray()) co.Stop();
		}
	}

	/// <summary>Finds and calls script methods by name, as the engine does for messages and lifecycle events.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static MethodInfo[] Candidates(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(All | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo[] ms = Candidates(type, name);
			if (ms.Length == 0) return null;
			if (arg != null)
			{
				MethodInfo exact = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
				if (exact != null) return exact;
			}
			else
			{
				MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (none != null) return none;
				MethodInfo nullable = ms.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
				if (nullable != null) return nullable;
			}
			return ms.FirstOrDefault(m => m.GetParameters().Length == 0);
		}

		/// <summary>Calls the method on one behaviour; a coroutine is started. Returns whether it had one.</summary>
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name, arg);
			if (m == null) return false;
			Invoke(b, m, arg);
			return true;
		}

		internal static void Invoke(MonoBehaviour b, MethodInfo m, object arg)
		{
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			object result;
			try { result = m.Invoke(b, args); }
			catch (TargetInvocationException e) { Host.ReportException(e.InnerException); return; }
			if (result is IEnumerator routine && b.go.activeInHierarchy) b.StartCoroutine(routine).methodName = m.Name;
		}

		internal static bool Call(Behaviour b, string name)
		{
			return b is MonoBehaviour mb && Call(mb, name, null);
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed)
				{
					MethodInfo m = Find(b.GetType(), name, arg);
					if (m == null) continue;
					received = true;
					Invoke(b, m, arg);
				}
			}
			return received;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine: a stack of iterators stepped once a frame until its wait is over.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal bool finished;
		internal int lastStepFrame = -1;
		float waitUntil = -1f;
		Coroutine waitFor;
		AsyncOperation waitLoad;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			stack.Push(routine);
			this.methodName = methodName;
		}

		internal void Stop()
		{
			finished = true;
			owner.coroutines.Remove(this);
		}

		internal bool Waiting
		{
			get
			{
				if (waitFor != null) return !waitFor.finished;
				if (waitLoad != null) return !waitLoad.isDone;
				return waitUntil >= 0f && Time.time < waitUntil;
			}
		}

		internal void Step()
		{
			lastStepFrame = Time.frameCount;
			waitFor = null; waitLoad = null; waitUntil = -1f;
			while (!finished && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Host.ReportException(e); Stop(); return; }
				if (finished) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return; }
				if (y is Coroutine c) { if (c.finished) continue; waitFor = c; return; }
				if (y is AsyncOperation op) { if (op.isDone) continue; waitLoad = op; return; }
				// Any other yielded value, including null, WaitForEndOfFrame, WaitForFixedUpdate
				// or WWW, ends this step with no wait recorded. In Unity, WaitForEndOfFrame and
				// WaitForFixedUpdate resume at those points in the frame. Here there is no such
				// timing.
				return;
			}
			if (stack.Count == 0) Stop();
		}
	}
}
