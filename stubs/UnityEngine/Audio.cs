// Engine stand-in: AudioClip, AudioSource and AudioListener (headless replacement for Unity's: nothing is heard, play time is kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float lengthValue;
		/// <summary>Host side: a clip of that name and length in seconds.</summary>
		public AudioClip(string name, float length) { this.name = name; lengthValue = length; }
		public float length { get { return lengthValue; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, ignoreListenerPause;
		public bool playOnAwake = true;
		public float time;
		[System.NonSerialized] bool playing, paused;
		/// <summary>Host side: the clips given to PlayOneShot, in order (nothing is heard).</summary>
		[System.NonSerialized] public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying { get { return playing && !paused && enabledFlag && go.activeInHierarchy; } }

		public void Play()
		{
			if (clip == null) return;
			if (playing && !paused) time = 0f;
			playing = true; paused = false;
		}
		public void Pause() { if (playing) paused = true; }
		public void Stop() { playing = paused = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }

		internal override void HierarchyActivated() { if (playOnAwake && enabledFlag) Play(); }
		internal override void HierarchyDeactivated() { Stop(); }

		/// <summary>Moves playing sources on by real time (audio ignores timeScale) times pitch; a clip that is not looped stops at its end.</summary>
		internal static void AdvanceAll(float dt)
		{
			dt = Time.unscaledDelta;
			foreach (GameObject go in Host.objects.ToArray())
				foreach (Component c in go.components)
					if (c is AudioSource a && a.isPlaying && (!AudioListener.pause || a.ignoreListenerPause)) a.Advance(dt);
		}

		void Advance(float dt)
		{
			float l = clip == null ? 0f : clip.length;
			time += dt * Mathf.Abs(pitch);
			if (time < l) return;
			if (loop && l > 0f) time %= l; else Stop();
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
