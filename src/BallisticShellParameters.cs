/*
 * Holds the settings and live objects for one shell launch. SpawnShell creates a pooled shell that
 * is kinematic and parented to the spawn point. Update recomputes launchVelocity from the shell's
 * current position toward worldTarget over flightTime. FireShell hands the shell to physics with
 * that velocity. SpawnTrajectoryLine needs shellInstance, so it must follow SpawnShell. After
 * firing, shellInstance is cleared, while the trajectory line is kept until DestroyShell or
 * OnDisable returns it to the pool.
 */
using UnityEngine;

[System.Serializable]
public class BallisticShellParameters
{
	public GameObject shell;
	public GameObject trajectoryLine;
	private GameObject shellInstance;
	private GameObject trajectoryLineInstance;
	private bool fired = false;
	private const float DefaultFlightTime = 3.0f;
	private const float DefaultLaunchDelay = 1.0f;
	public float flightTime = DefaultFlightTime;
	public float launchDelay = DefaultLaunchDelay;
	public Vector3 launchVelocity = Vector3.zero;
	public Vector3 worldTarget = Vector3.zero;

	public GameObject ShellInstance
	{
		get
		{
			return shellInstance;
		}
	}

	private void OnDisable()
	{
		if( trajectoryLineInstance )
		{
			TrajectoryLine trajectoryLineScript = trajectoryLineInstance.GetComponent<TrajectoryLine>();
			trajectoryLineScript.StopFade();
			ObjectPoolManager.DestroyPooled(trajectoryLineInstance);
		}
	}

	public void SpawnShell(Transform spawnPoint)
	{
		shellInstance = ObjectPoolManager.InstantiatePooled(shell,
		                                                     spawnPoint.position,
		                                                     spawnPoint.rotation);
		
		ShellInstance.transform.parent = spawnPoint;
		// Kinematic, so the shell rides with its parent spawn point and ignores gravity until
		// FireShell releases it.
		shellInstance.rigidbody.isKinematic = true;
	}

	public void SpawnTrajectoryLine(Transform spawnPoint)
	{
		// Without a shell there is no position to start the line from, so nothing is spawned.
		if( trajectoryLine != null && shellInstance != null)
		{
			trajectoryLineInstance = ObjectPoolManager.InstantiatePooled(trajectoryLine, 
		                                            shellInstance.transform.position, 
		                                            shellInstance.transform.rotation);

			TrajectoryLine trajectoryLineScript = trajectoryLineInstance.GetComponent<TrajectoryLine>();
			// The line's script gets this object itself, so it can read the values that Update
			// keeps changing.
			trajectoryLineScript.SetShellParameters(this);

			trajectoryLineInstance.transform.parent = spawnPoint;
		}
	}

	public void FireShellInstant(Vector3 target, Transform spawnPoint, Transform dynamicBin)
	{
		worldTarget = target;
		SpawnShell(spawnPoint);
		// Must run after SpawnShell, so that launchVelocity is computed from the new shell's
		// position rather than left from an earlier shot or at zero.
		Update();
		FireShell(dynamicBin);
	}

	public void FireShell(Transform dynamicBin)
	{
		// With no dynamic bin, the shell and line are detached to the scene root; in both cases
		// they stop following the spawn point.
		if(dynamicBin)
		{
			shellInstance.transform.parent = dynamicBin;
			if(trajectoryLineInstance != null)
				trajectoryLineInstance.transform.parent = dynamicBin;
		}
		else 
		{
			shellInstance.transform.parent = null;
			if(trajectoryLineInstance != null)
				trajectoryLineInstance.transform.parent = null;
		}
		// The shell is made non-kinematic before the velocity is set, so the velocity drives
		// physics from this point on.
		shellInstance.rigidbody.isKinematic = false;
		shellInstance.rigidbody.velocity = launchVelocity;

		if(trajectoryLineInstance != null)
		{
			trajectoryLineInstance.SendMessage("StartFade", SendMessageOptions.DontRequireReceiver);
		}
		shellInstance.SendMessage("OnFire");
		// Clearing the reference gives the fired shell up. Update stops aiming, and DestroyShell
		// will no longer return the flying shell to the pool.
		shellInstance = null;
	}

	public void Update()
	{
		if(shellInstance != null) 
		{
			// Recomputed on every call while a shell is held, so the aim follows a moving spawn
			// point or a changed worldTarget.
			launchVelocity = TrajectoryCalculator.GetLaunchVelocity(shellInstance.transform.position, worldTarget, flightTime);
		}
	}

	public void DestroyShell()
	{
		if(shellInstance != null)
			ObjectPoolManager.DestroyPooled(shellInstance);
		if(trajectoryLineInstance != null)
			ObjectPoolManager.DestroyPooled(trajectoryLineInstance);
		// Both references are reset even when they were already null, leaving the object ready for
		// another SpawnShell.
		shellInstance = null;
		trajectoryLineInstance = null;
	}
}
