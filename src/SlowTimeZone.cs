/*
 * While something enters this trigger, time blends toward timeScale over slowDownTime through the
 * SlowTimeController on the UIManager object; leaving it blends back to the default over
 * speedUpTime.
 */
using UnityEngine;

public class SlowTimeZone : MonoBehaviour
{
	public SlowTimeController slowTimeController;

	public float timeScale = 0.2f;

	public float slowDownTime = 0.3f;

	public float speedUpTime = 0.3f;

	private void Awake()
	{
		this.slowTimeController = GameObject.FindWithTag("UIManager").GetComponent<SlowTimeController>();
	}

	private void OnTriggerEnter()
	{
		this.slowTimeController.SetTargetTimeScale(this.timeScale, this.slowDownTime);
	}

	private void OnTriggerExit()
	{
		this.slowTimeController.ReturnToDefaultTimeScale(this.speedUpTime);
	}
}
