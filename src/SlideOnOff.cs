/*
 * Moves an element between an on clip and an off clip on this object's Animation component, with
 * optional sounds and InvokerComponent hooks. SlideOn restarts the on clip and, when
 * automaticSlideOff is set, schedules SlideOff for after the clip length plus additionalOnTime.
 * SlideOff postpones itself until the on clip has finished, then cross-fades to the off clip. Both
 * methods return how long the slide still takes.
 */
using UnityEngine;

public class SlideOnOff : MonoBehaviour
{
	public AnimationClip slideOn;

	public AnimationClip slideOff;

	public AudioClip slideOnSound;

	public AudioClip slideOffSound;

	public float additionalOnTime;

	public bool automaticSlideOff = true;

	public bool forceSampleOnSlideOn;

	public bool resetOnEnable;

	public InvokerComponent slideOnInvoke;

	public InvokerComponent slideOffInvoke;

	public float GetSlideOnLength()
	{
		if (this.slideOn == null || base.animation[this.slideOn.name] == null)
		{
			return 0f;
		}
		return base.animation[this.slideOn.name].length;
	}

	public float GetSlideOffLength()
	{
		if (this.slideOff == null || base.animation[this.slideOff.name] == null)
		{
			return 0f;
		}
		return base.animation[this.slideOff.name].length;
	}

	public bool OnScreen()
	{
		// Counts as on screen while the on clip is playing, or while the off clip has not yet
		// reached its end.
		return base.animation[this.slideOn.name].enabled || (base.animation[this.slideOff.name].enabled && base.animation[this.slideOff.name].normalizedTime < 1f);
	}

	public float SlideOn()
	{
		// Clears any pending invokes, including an earlier scheduled SlideOff, so each slide-on
		// starts a fresh timer.
		base.CancelInvoke();
		if (base.animation[this.slideOn.name] == null)
		{
			Debug.LogWarning(base.GetType().Name + ".SlideOn(): There is no animation called " + this.slideOn.name + ".");
			return 0f;
		}
		// Stopping before Play rewinds the clip, so it replays from the start even if it was
		// already playing.
		base.animation.Stop(this.slideOn.name);
		base.animation.Play(this.slideOn.name);
		if (this.forceSampleOnSlideOn)
		{
			base.animation.Sample();
		}
		if (base.audio != null && this.slideOnSound != null)
		{
			base.audio.PlayOneShot(this.slideOnSound);
		}
		if (this.automaticSlideOff)
		{
			base.Invoke("SlideOff", this.additionalOnTime + base.animation[this.slideOn.name].length);
		}
		if (this.slideOnInvoke != null)
		{
			this.slideOnInvoke.Fire();
		}
		return base.animation[this.slideOn.name].length;
	}

	public float SlideOff()
	{
		base.CancelInvoke("SlideOff");
		// While the on clip is still playing, SlideOff reschedules itself for the remaining time;
		// a 1.0-second clip at time 0.3 waits 0.7 and reports 0.7 plus the off clip length.
		if (base.animation[this.slideOn.name].enabled && base.animation[this.slideOn.name].normalizedTime < 1f)
		{
			float remaining = base.animation[this.slideOn.name].length - base.animation[this.slideOn.name].time;
			base.Invoke("SlideOff", remaining);
			return remaining + base.animation[this.slideOff.name].length;
		}
		base.animation.CrossFade(this.slideOff.name);
		if (base.audio != null && this.slideOffSound != null)
		{
			base.audio.PlayOneShot(this.slideOffSound);
		}
		if (this.slideOffInvoke != null)
		{
			this.slideOffInvoke.Fire();
		}
		return base.animation[this.slideOff.name].length;
	}

	private void OnEnable()
	{
		if (this.resetOnEnable)
		{
			this.ResetAtEndOfOff();
		}
	}

	/// <summary>
	/// Samples the off clip at its final frame and then stops it, so the hidden pose is applied
	/// without the clip playing.
	/// </summary>
	public void ResetAtEndOfOff()
	{
		base.animation.Play(this.slideOff.name);
		base.animation[this.slideOff.name].normalizedTime = 1f;
		base.animation.Sample();
		base.animation.Stop(this.slideOff.name);
	}
}
