// Engine stand-in: GameObject, with components, tags, layers, active state and messages (headless replacement for Unity's).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroyOnLoad;
		string tagName = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			Host.objects.Add(this);
			AttachRaw(new Transform());
		}

		internal void AttachRaw(Component c)
		{
			c.go = this;
			c.name = name;
			components.Add(c);
		}

		public override string name { get { return base.name; } set { base.name = value; if (components != null) foreach (Component c in components) c.SetNameRaw(value); } }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public string tag
		{
			get { return tagName; }
			// Any non-empty string is accepted, and null or empty becomes "Untagged". Unity throws
			// when a tag is not defined in the tag manager. Likewise, CompareTag here just
			// compares strings and never reports an undefined tag.
			set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}
		public bool CompareTag(string t) { return tagName == t; }

		// Active state
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool active { get { return activeSelfFlag; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentRaw)
					if (!t.gameObject.activeSelfFlag) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool parentActive = transform.parentRaw == null || transform.parentRaw.gameObject.activeInHierarchy;
			if (!value && parentActive) Deactivated();
			activeSelfFlag = value;
			if (value && parentActive) Activated();
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		// Called when this object (with its own flag on) becomes active in the hierarchy.
		internal void Activated()
		{
			if (!activeSelfFlag || destroyed) return;
			foreach (Component c in components.ToArray())
				if (c is Behaviour b && !c.destroyed) b.HierarchyActivated();
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Activated();
		}

		internal void Deactivated()
		{
			if (!activeSelfFlag) return;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Deactivated();
			foreach (Component c in components.ToArray())
				if (c is Behaviour b && !c.destroyed) b.HierarchyDeactivated();
		}

		// Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// This stub creates the component through its non-public constructor. It skips the
			// RequireComponent check. It also never refuses a second copy of a component that
			// Unity allows only once.
			var c = (Component)Activator.CreateInstance(type, true);
			AttachRaw(c);
			Serialization.ApplyDefaults(c);
			if (c is Behaviour b && activeInHierarchy) b.HierarchyActivated();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		// Engine component shortcuts
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// An inactive object silently drops the message here. No receiver error is logged,
			// even with RequireReceiver.
			if (!activeInHierarchy) return;
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			for (Transform t = transform; t != null; t = t.parentRaw) received |= Messages.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool received = Messages.Send(this, methodName, parameter);
			foreach (Transform child in transform.children.ToArray()) received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		// Finding
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Host.objects.ToArray())
				{
					if (root.destroyed || root.transform.parentRaw != null || root.name != parts[0] || !root.activeInHierarchy) continue;
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			// Matches are tried in creation order from Host.objects, so with duplicate names the
			// earliest-created active one wins. Unity does not define which of several matches is
			// found.
			return Host.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Host.objects.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
