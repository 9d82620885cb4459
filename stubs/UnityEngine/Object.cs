// Engine stand-in: Object, the base of every engine object (headless replacement for Unity's UnityEngine.Object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		internal bool destroyed;
		internal bool destroyPending;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) { Host.DelayedDestroy(obj, t); return; }
			if (obj.destroyPending) return;
			obj.destroyPending = true;
			Host.pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored here, so an asset is destroyed like any other
		/// object, unlike Unity, which refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		internal virtual void OnDestroyedByHost() { destroyed = true; }

		public static Object Instantiate(Object original) { return Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, (Vector3?)position, rotation); }

		static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return CloneAsset(original);
			Dictionary<Object, Object> map;
			GameObject clone = Cloner.CloneHierarchy(srcGo, position, rotation, out map);
			return original is Component ? map[original] : clone;
		}

		static Object CloneAsset(Object original)
		{
			// This is a shallow copy, so arrays, lists and other reference fields stay shared with
			// the original, unlike Unity, which copies an asset's serialized fields by value.
			Object copy = (Object)Cloner.MemberwiseCopy(original);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			// Like Unity, an array of the asked type, so "as T[]" works.
			var array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	/// <summary>Copies a GameObject hierarchy the way Instantiate does: serialized fields copied, inner references remapped.</summary>
	internal static class Cloner
	{
		internal static GameObject CloneHierarchy(GameObject src, Vector3? position, Quaternion? rotation, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CreateShells(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var p in pairs) p.Value.CopyFrom(p.Key, map);
			foreach (var p in pairs) Serialization.ApplyDefaults(p.Value);
			root.transform.SetParentRaw(null);
			if (position.HasValue) root.transform.position = position.Value; else root.transform.localPosition = src.transform.position;
			if (rotation.HasValue) root.transform.rotation = rotation.Value; else root.transform.localRotation = src.transform.rotation;
			root.activeSelfFlag = false;
			if (src.activeSelfFlag) root.SetActive(true);
			return root;
		}

		static GameObject CreateShells(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfFlag = parent == null ? false : src.activeSelfFlag;
			map[src.transform] = go.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachRaw(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			if (parent != null) go.transform.SetParentRaw(parent.transform);
			foreach (Transform child in src.transform.children.ToArray())
				CreateShells(child.gameObject, go, map, pairs);
			return go;
		}

		internal static object MemberwiseCopy(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		/// <summary>Copies a value as Unity's serializer does: engine objects by reference (remapped), arrays, lists and [Serializable] classes by value.</summary>
		internal static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object uo) return map != null && map.TryGetValue(uo, out Object m) ? m : uo;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (depth > 7) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)v;
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in l) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth + 1));
				return nl;
			}
			if (t.IsValueType)
			{
				if (t.Namespace == "UnityEngine") return v;
				object boxed = MemberwiseCopy(v);
				CopyFields(v, boxed, map, depth + 1, true);
				return boxed;
			}
			if (t.IsSerializable || t == typeof(AnimationCurve))
			{
				object copy = MemberwiseCopy(v);
				CopyFields(v, copy, map, depth + 1, t.Namespace != "UnityEngine");
				return copy;
			}
			// A value of a class not marked [Serializable] comes back as the same reference, so
			// the clone and the original share it, unlike Unity, which does not serialize such
			// fields and copies nothing into them.
			return v;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth, bool serializedOnly)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (serializedOnly && !Serialization.IsSerialized(f)) continue;
					if (!serializedOnly && (f.IsDefined(typeof(NonSerializedAttribute), false))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
				}
			}
		}
	}

	/// <summary>What Unity's serializer does to a component's fields when it is added or cloned.</summary>
	internal static class Serialization
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static void ApplyDefaults(Component c)
		{
			if (c is MonoBehaviour) FillDefaults(c, 0);
		}

		static void FillDefaults(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					object v = f.GetValue(o);
					Type ft = f.FieldType;
					if (v == null)
					{
						if (ft == typeof(string)) f.SetValue(o, "");
						else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
						else if (ft == typeof(AnimationCurve)) f.SetValue(o, new AnimationCurve());
						else if (IsSerializableClass(ft)) { object n = Activator.CreateInstance(ft, true); FillDefaults(n, depth + 1); f.SetValue(o, n); }
					}
					else if (ft.IsArray && IsSerializableClass(ft.GetElementType()))
					{
						var a = (Array)v;
						for (int i = 0; i < a.Length; i++)
						{
							object e = a.GetValue(i) ?? Activator.CreateInstance(ft.GetElementType(), true);
							FillDefaults(e, depth + 1);
							a.SetValue(e, i);
						}
					}
					else if (IsSerializableClass(ft) && !ft.IsValueType) FillDefaults(v, depth + 1);
				}
			}
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
				&& !(t.IsGenericType) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				&& t.Namespace != "System";
		}
	}
}
