/*
 * Carries one checkpoint across a scene load. SetCheckpointLocation and UseCheckpoint record a
 * position, a lighting clip and the timer value. After the load, OnPersistData applies these to
 * the new scene's Start object, drop-off chopper, Timer and every DayNightCycle. The checkpoint is
 * applied only when both a location was set and UseCheckpoint was called. All flags reset
 * afterwards, so each checkpoint serves a single load.
 */
using UnityEngine;

public class PersistantCheckpoint : MonoBehaviour 
{
	bool useCheckpoint;
	bool checkpointSet;

	Vector3 checkpointLocation = Vector3.zero;
	Spawn.CheckpointType checkpointType = Spawn.CheckpointType.DropOff;
	float persistentTime;

	AnimationClip dayNightLightingAnimation;

	Timer gameTimer;

	DayNightCycle[] dayNights;

	void Awake()
	{
		// A timer destroyed along with its scene compares equal to null in Unity, so calling Awake
		// again after a load repeats the lookup.
		if(gameTimer == null)
		{
			GameObject timerObject = GameObject.FindWithTag("Timer");
			if(timerObject != null)
			{
				gameTimer = timerObject.GetComponent<Timer>();
			}
		}
	}

	void OnPersistData()
	{
		// Looked up again as Awake does, because the timer from Awake belongs to the previous
		// scene; menu scenes have none.
		Awake();

		if(useCheckpoint && checkpointSet)
		{
			GameObject startNode = GameObject.Find("Start");

			startNode.transform.position = checkpointLocation;

			//turn on instant drop off
			ChopperDropOff dropoffChopper = GameObject.FindWithTag("DropOffChopper").GetComponent<ChopperDropOff>();
			if(dropoffChopper != null)
			{
				// Instant drop-off is on only for the Instant checkpoint type. Other types use the
				// normal drop-off.
				dropoffChopper.instantDropOff = (checkpointType == Spawn.CheckpointType.Instant);
			}

			if(gameTimer != null)
			{
				gameTimer.startTime = persistentTime;
			}

			dayNights =  FindObjectsOfType(typeof(DayNightCycle)) as DayNightCycle[];
			for (int i = 0; i < dayNights.Length; i++) 
			{
				DayNightCycle dayNight = dayNights[i];
				if(dayNight != null)
				{
					dayNight.defaultLightingAnimation = dayNightLightingAnimation;
				}
			}
		}

		// These reset whether or not the checkpoint was applied, so the next load defaults to
		// DropOff with no checkpoint.
		checkpointSet = false;
		useCheckpoint = false;
		checkpointType = Spawn.CheckpointType.DropOff;
	}

	public void SetCheckpointType(Spawn.CheckpointType checkpointType)
	{
		this.checkpointType = checkpointType;
	}
	
	public void SetCheckpointLocation(Vector3 location, AnimationClip dayNightLighting)
	{
		checkpointSet = true;
		checkpointLocation = location;
		dayNightLightingAnimation = dayNightLighting;
	}
	
	public void UseCheckpoint()
	{
		useCheckpoint = true;
		if(gameTimer != null)
		{

			// The timer value is taken when the checkpoint is used. The next scene's timer starts
			// from that value.
			persistentTime = gameTimer.time;
		}
	}
}
