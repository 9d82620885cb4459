// Engine stand-in: legacy Animation, AnimationState, AnimationClip, AnimationEvent, AnimationCurve and Keyframe (headless replacement for Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}

		/// <summary>
		/// With timeStart equal to timeEnd, this stub divides by zero and builds two keys at one
		/// time with infinite or NaN tangents. Unity returns a curve with a single key at
		/// (timeStart, valueStart).
		/// </summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
	}

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public int intParameter;
		public float floatParameter;
		public string stringParameter = "";
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;

		/// <summary>The argument a receiver named functionName takes, picked by its parameter type as Unity does.</summary>
		internal object ArgumentFor(GameObject go)
		{
			foreach (Component c in go.components)
				if (c is MonoBehaviour b)
					foreach (MethodInfo m in Messages.Candidates(b.GetType(), functionName))
					{
						if (m.GetParameters().Length == 0) continue;
						Type p = m.GetParameters()[0].ParameterType;
						if (p == typeof(int)) return intParameter;
						if (p == typeof(float)) return floatParameter;
						if (p == typeof(string)) return stringParameter;
						if (p == typeof(AnimationEvent)) return this;
						if (typeof(Object).IsAssignableFrom(p)) return objectReferenceParameter;
					}
			return null;
		}
	}

	public sealed class AnimationClip : Object
	{
		internal sealed class Curve { internal string path, property; internal Type type; internal AnimationCurve curve; }
		internal readonly List<Curve> curves = new List<Curve>();
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		float givenLength;
		public WrapMode wrapMode;

		public AnimationClip() { }
		/// <summary>Host side: a clip of that name and length (a real clip's length comes from its curves).</summary>
		public AnimationClip(string name, float length) { this.name = name; givenLength = length; }

		public float length
		{
			get
			{
				float l = givenLength;
				foreach (Curve c in curves) if (c.curve.length > 0) l = Mathf.Max(l, c.curve[c.curve.length - 1].time);
				return l;
			}
		}

		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
			set { eventList.Clear(); foreach (AnimationEvent e in value) AddEvent(e); }
		}
		public void AddEvent(AnimationEvent evt)
		{
			int i = eventList.FindIndex(e => e.time > evt.time);
			eventList.Insert(i < 0 ? eventList.Count : i, evt);
		}

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve != null) curves.Add(new Curve { path = relativePath, type = type, property = propertyName, curve = curve });
		}

		/// <summary>Writes each curve's value at time into its component member (bools take value > 0.5).</summary>
		internal void Apply(GameObject root, float time)
		{
			foreach (Curve c in curves)
			{
				Transform t = string.IsNullOrEmpty(c.path) ? root.transform : root.transform.Find(c.path);
				Component target = t == null ? null : t.gameObject.GetComponent(c.type);
				if (target != null) SetMember(target, c.property.Split('.'), 0, c.curve.Evaluate(time));
			}
		}

		static object SetMember(object o, string[] path, int i, float v)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type t = o.GetType();
			FieldInfo f = null; PropertyInfo p = null;
			for (Type s = t; s != null && f == null && p == null; s = s.BaseType)
			{
				f = s.GetField(path[i], all | BindingFlags.DeclaredOnly);
				if (f == null) p = s.GetProperty(path[i], all | BindingFlags.DeclaredOnly);
			}
			if (f == null && (p == null || !p.CanWrite)) return o;
			Type mt = f != null ? f.FieldType : p.PropertyType;
			object value;
			if (i < path.Length - 1) value = SetMember(f != null ? f.GetValue(o) : p.GetValue(o), path, i + 1, v);
			else if (mt == typeof(bool)) value = v > 0.5f;
			else if (mt == typeof(int)) value = Mathf.RoundToInt(v);
			else if (mt.IsEnum) value = Enum.ToObject(mt, Mathf.RoundToInt(v));
			else value = Convert.ChangeType(v, mt);
			if (f != null) f.SetValue(o, value); else p.SetValue(o, value);
			return o;
		}

		/// <summary>Sends the events whose time lies in [from, to) (to included when includeEnd).</summary>
		internal bool SendEvents(Animation anim, AnimationState state, float from, float to, bool includeEnd, bool backwards)
		{
			IEnumerable<AnimationEvent> crossed = eventList.Where(e => e.time >= from && (e.time < to || includeEnd && e.time <= to)).ToArray();
			if (backwards) crossed = crossed.Reverse();
			int stamp = state.stamp;
			foreach (AnimationEvent e in crossed)
			{
				anim.gameObject.SendMessage(e.functionName, e.ArgumentFor(anim.gameObject), e.messageOptions);
				if (anim.destroyed || !anim.gameObject.activeInHierarchy || state.stamp != stamp) return false;
			}
			return true;
		}
	}

	public sealed class AnimationState
	{
		internal Animation owner;
		internal int stamp;
		internal float targetWeight = 1f, fadeSpeed;
		internal bool stopWhenFaded, ends;
		float stepFrom, stepTo;
		bool enabledFlag;
		float timeValue;
		public float speed = 1f, weight;
		public WrapMode wrapMode;
		public string name;
		public AnimationClip clip;
		public int layer;
		public AnimationBlendMode blendMode;

		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; stamp++; } }
		public float time { get { return timeValue; } set { timeValue = value; stamp++; } }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		internal void Stop() { enabledFlag = false; timeValue = 0f; weight = 0f; fadeSpeed = 0f; stopWhenFaded = false; stamp++; }

		internal WrapMode Wrap { get { return wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode; } }

		/// <summary>The clip time that the state's running time shows.</summary>
		internal float LocalTime
		{
			get
			{
				float l = length;
				if (l <= 0f) return 0f;
				switch (Wrap)
				{
					case WrapMode.Loop: return Mathf.Repeat(time, l);
					case WrapMode.PingPong: return Mathf.PingPong(time, l);
					default: return Mathf.Clamp(time, 0f, l);
				}
			}
		}

		/// <summary>Moves time on by dt and fades weight; a Once state holds at its end until Finish.</summary>
		internal void Step(float dt)
		{
			stepFrom = stepTo = timeValue;
			ends = false;
			if (fadeSpeed > 0f)
			{
				weight = Mathf.MoveTowards(weight, targetWeight, fadeSpeed * dt);
				if (weight == targetWeight) { fadeSpeed = 0f; if (stopWhenFaded) { Stop(); return; } }
			}
			stepTo = timeValue = timeValue + dt * speed;
			ends = Wrap == WrapMode.Once && (speed >= 0f ? timeValue >= length : timeValue <= 0f);
			if (ends) timeValue = speed >= 0f ? length : 0f;
		}

		/// <summary>Sends the events the step crossed, then stops a Once state at its end (time back to 0).</summary>
		internal void Finish()
		{
			if (clip != null && stepTo != stepFrom && !SendEvents(stepFrom, stepTo, Wrap, length)) return;
			if (ends && enabledFlag) Stop();
		}

		bool SendEvents(float prev, float next, WrapMode wrap, float l)
		{
			bool back = next < prev;
			float lo = Mathf.Min(prev, next), hi = Mathf.Max(prev, next);
			if (l <= 0f || wrap == WrapMode.Once || wrap == WrapMode.ClampForever)
			{
				if (lo >= l && l > 0f) return true;
				return clip.SendEvents(owner, this, Mathf.Max(lo, 0f), Mathf.Min(hi, l), hi >= l, back);
			}
			int first = Mathf.FloorToInt(lo / l), last = Mathf.FloorToInt(hi / l);
			for (int k = back ? last : first; back ? k >= first : k <= last; k += back ? -1 : 1)
			{
				float a = Mathf.Max(lo, k * l) - k * l, b = Mathf.Min(hi, (k + 1) * l) - k * l;
				if (b <= a && !(a == 0f && b == 0f && lo == hi)) continue;
				bool mirrored = wrap == WrapMode.PingPong && (k & 1) == 1;
				if (mirrored) { float t = a; a = l - b; b = l - t; }
				if (!clip.SendEvents(owner, this, a, b, b >= l, back != mirrored)) return false;
			}
			return true;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] internal List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] readonly List<KeyValuePair<AnimationState, float>> queue = new List<KeyValuePair<AnimationState, float>>();
		AnimationClip clipValue;
		public bool playAutomatically = true;
		public Bounds localBounds;

		public AnimationClip clip { get { return clipValue; } set { clipValue = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) states.Add(s = new AnimationState { owner = this, name = newName });
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
		}

		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clipValue != null && Play(clipValue.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = Find(animation);
			if (s == null) return false;
			StopOthers(s, mode);
			s.enabled = true;
			s.weight = s.targetWeight = 1f; s.fadeSpeed = 0f; s.stopWhenFaded = false;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState s = Find(animation);
			if (s == null) return;
			if (fadeLength <= 0f) { Play(animation, mode); return; }
			foreach (AnimationState o in states)
				if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) Fade(o, 0f, fadeLength, true);
			if (!s.enabled) { s.enabled = true; s.weight = 0f; }
			Fade(s, 1f, fadeLength, false);
		}

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = Find(animation);
			if (s == null) return;
			if (!s.enabled) { s.enabled = true; s.weight = 0f; }
			if (fadeLength <= 0f) { s.weight = s.targetWeight = targetWeight; s.fadeSpeed = 0f; }
			else Fade(s, targetWeight, fadeLength, false);
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { return Queue(animation, 0f, queue, mode); }
		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return Queue(animation, fadeLength, queue, mode); }

		/// <summary>
		/// Unity's PlayQueued and CrossFadeQueued play a duplicate of the state, so a clip can fade
		/// into a copy of itself. This stub queues and returns the clip's own state, and Start
		/// stops and restarts that same state.
		/// </summary>
		AnimationState Queue(string animation, float fadeLength, QueueMode queueMode, PlayMode mode)
		{
			AnimationState s = Find(animation);
			if (s == null) return null;
			if (queueMode == QueueMode.PlayNow || !isPlaying) { Start(s, fadeLength, mode); return s; }
			queue.Add(new KeyValuePair<AnimationState, float>(s, fadeLength));
			return s;
		}

		void Start(AnimationState s, float fadeLength, PlayMode mode)
		{
			if (fadeLength > 0f) { s.Stop(); CrossFade(s.name, fadeLength, mode); }
			else { s.Stop(); Play(s.name, mode); }
		}

		public void Stop() { foreach (AnimationState s in states) s.Stop(); queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Stop(); queue.RemoveAll(q => q.Key.name == name); }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }

		/// <summary>Applies the playing states' curves at their current times.</summary>
		public void Sample() { ApplyCurves(); }

		AnimationState Find(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
			return s;
		}

		void StopOthers(AnimationState s, PlayMode mode)
		{
			foreach (AnimationState o in states)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Stop();
		}

		static void Fade(AnimationState s, float target, float length, bool stop)
		{
			s.targetWeight = target;
			s.fadeSpeed = Mathf.Max(Mathf.Abs(target - s.weight), 0.0001f) / length;
			s.stopWhenFaded = stop;
		}

		internal void ApplyCurves()
		{
			// Curves are written one state at a time in layer order, with no blending: a member
			// set by several playing states ends with the value of whichever comes last, and
			// weight only decides whether a state is applied at all (above 0). Unity instead mixes
			// the playing states' values by their weights and layers.
			foreach (AnimationState s in states.Where(s => s.enabled && s.weight > 0f && s.clip != null).OrderBy(s => s.layer).ToArray())
				s.clip.Apply(gameObject, s.LocalTime);
		}

		internal override void HierarchyActivated()
		{
			if (playAutomatically && enabledFlag && clipValue != null) Play();
		}

		// A deactivated object's animation stops, so a pooled instance plays its clip from the start again.
		internal override void HierarchyDeactivated() { Stop(); }

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			var a = (Animation)src;
			states = a.states.Select(s => new AnimationState
			{
				owner = this, name = s.name, clip = s.clip, time = s.time, speed = s.speed, weight = s.weight, wrapMode = s.wrapMode,
				layer = s.layer, blendMode = s.blendMode, enabled = s.enabled, targetWeight = s.targetWeight, fadeSpeed = s.fadeSpeed, stopWhenFaded = s.stopWhenFaded
			}).ToList();
			foreach (var q in a.queue) queue.Add(new KeyValuePair<AnimationState, float>(this[q.Key.name], q.Value));
		}

		internal static void AdvanceAll(float dt)
		{
			foreach (GameObject go in Host.objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is Animation a && !a.destroyed && a.enabledFlag && go.activeInHierarchy) a.Advance(dt);
		}

		void Advance(float dt)
		{
			AnimationState[] playing = states.Where(s => s.enabled).ToArray();
			foreach (AnimationState s in playing) s.Step(dt);
			ApplyCurves();
			foreach (AnimationState s in playing)
			{
				if (s.enabled) s.Finish();
				if (destroyed || !go.activeInHierarchy) return;
			}
			while (queue.Count > 0 && !isPlaying)
			{
				var q = queue[0];
				queue.RemoveAt(0);
				Start(q.Key, q.Value, PlayMode.StopSameLayer);
			}
		}
	}
}
