/*
 * Blends the global Time.timeScale toward a target over a given time and can scale
 * Time.fixedDeltaTime to match. SetTargetTimeScale compares the target with the current scale and
 * picks SlowTime or SpeedTime. Each records the starting scale, the start time and the inverse
 * blend time, and Update then lerps until the target is reached, holding still while
 * PauseGameControl reports paused. Start captures the default scale and fixed step, and loading a
 * level snaps back to them at once.
 */
using UnityEngine;

public class SlowTimeController : MonoBehaviour
{
	private enum Phase
	{
		None,
		SlowDown,
		SpeedUp
	}

	private SlowTimeController.Phase phase = SlowTimeController.Phase.SlowDown;

	public bool updateFixedDelta = true;

	private float timeScale = 0.2f;

	private float defaultFixedDeltaTime = 0.016f;

	private float initalTimeScale = 1f;

	private float inverseBlendTime = 0.1f;

	private float latestTime;

	private float defaultTimeScale;

	private PauseGameControl pauseController;

	private bool initialised;

	private void Awake()
	{
		this.pauseController = base.GetComponent<PauseGameControl>();
	}

	private void Start()
	{
		this.defaultTimeScale = Time.timeScale;
		this.phase = SlowTimeController.Phase.None;
		this.defaultFixedDeltaTime = Time.fixedDeltaTime;
		this.initialised = true;
	}

	public void OnLevelWasLoaded(int level)
	{
		// Before Start runs, defaultTimeScale is still 0, so resetting here would stop time.
		if (this.initialised)
		{
			this.ReturnToDefaultTimeScale(0f);
		}
	}

	public void ReturnToDefaultTimeScale(float blendTime)
	{
		this.SetTargetTimeScale(this.defaultTimeScale, blendTime);
	}

	public void SlowTimeDefault()
	{
		this.SlowTime(0.2f, 0.2f);
	}

	public void SpeedTimeDefault()
	{
		this.ReturnToDefaultTimeScale(1.5f);
	}

	public void SetTargetTimeScale(float target, float blendTime)
	{
		if (target < Time.timeScale)
		{
			this.SlowTime(target, blendTime);
		}
		else if (target > Time.timeScale)
		{
			this.SpeedTime(target, blendTime);
		}
		else
		{
			this.phase = SlowTimeController.Phase.None;
		}
	}

	private void SlowTime(float target, float blendTime)
	{
		// A zero or negative blend time sets the scale at once; on this path fixedDeltaTime is
		// left unchanged.
		if (blendTime <= 0f)
		{
			Time.timeScale = target;
			this.phase = SlowTimeController.Phase.None;
			return;
		}
		this.timeScale = target;
		this.phase = SlowTimeController.Phase.SlowDown;
		this.initalTimeScale = Time.timeScale;
		this.latestTime = Time.time;
		// Stored as a reciprocal so Update can multiply; a blend of 0.2 gives 5, and t reaches 1
		// after 0.2 seconds of Time.time.
		this.inverseBlendTime = 1f / blendTime;
	}

	private void SpeedTime(float target, float blendTime)
	{
		if (blendTime <= 0f)
		{
			Time.timeScale = target;
			this.phase = SlowTimeController.Phase.None;
			return;
		}
		this.timeScale = target;
		this.phase = SlowTimeController.Phase.SpeedUp;
		this.initalTimeScale = Time.timeScale;
		this.latestTime = Time.time;
		this.inverseBlendTime = 1f / blendTime;
	}

	private void Update()
	{
		if (this.pauseController.Paused)
		{
			return;
		}
		if (this.phase != SlowTimeController.Phase.None)
		{
			// Time.time advances at the scaled rate, so a slowdown blend takes longer in real time
			// than blendTime; Lerp clamps t at 1.
			float t = (Time.time - this.latestTime) * this.inverseBlendTime;
			Time.timeScale = Mathf.Lerp(this.initalTimeScale, this.timeScale, t);
			if (this.updateFixedDelta)
			{
				// The fixed step follows the target scale, not the blended one; a default step of
				// 0.02 and a target of 0.2 give 0.004.
				Time.fixedDeltaTime = this.defaultFixedDeltaTime * this.timeScale;
			}
		}
		// Once the blended scale reaches the target, it is pinned exactly to it and the blend
		// ends.
		if (this.phase == SlowTimeController.Phase.SlowDown && Time.timeScale <= this.timeScale)
		{
			Time.timeScale = this.timeScale;
			this.phase = SlowTimeController.Phase.None;
			if (this.updateFixedDelta)
			{
				Time.fixedDeltaTime = this.defaultFixedDeltaTime * this.timeScale;
			}
		}
		if (this.phase == SlowTimeController.Phase.SpeedUp && Time.timeScale >= this.timeScale)
		{
			Time.timeScale = this.timeScale;
			this.phase = SlowTimeController.Phase.None;
			if (this.updateFixedDelta)
			{
				Time.fixedDeltaTime = this.defaultFixedDeltaTime * this.timeScale;
			}
		}
	}
}
