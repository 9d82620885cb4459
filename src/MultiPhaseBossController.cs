/*
 * Sets up a boss that spawns hidden, plays one main animation and steps through an ordered array
 * of phases. Awake initialises every phase, makes sure the main and end-loop clips are registered
 * on the Animation component, and then deactivates the object. StartSpawn reactivates it and plays
 * the main clip. StartPhase freezes the main clip while a phase is running. OnKill lets the clip
 * run on and schedules the end loop to start when the clip finishes.
 */
using UnityEngine;

public class MultiPhaseBossController : MonoBehaviour 
{	
	public BossPhase[] phases;
	public Animation animationNode;
	public AnimationClip mainAnimation;
	public AnimationClip endLoopingAnimation;
	
	int currentPhase;

	void Awake()
	{
		for (int i = 0; i < phases.Length; i++) 
		{
			phases[i].Initialise(this.gameObject);
		}
		
		if(animationNode == null)
		{
			animationNode = this.animation;
		}
		
		// Clips are added under their own names, because every later lookup indexes animationNode
		// by mainAnimation.name or endLoopingAnimation.name.
		if(mainAnimation != null && animationNode[mainAnimation.name] == null)
		{
			animationNode.AddClip(mainAnimation, mainAnimation.name);
		}	

		if(endLoopingAnimation != null && animationNode[endLoopingAnimation.name] == null)
		{
			animationNode.AddClip(endLoopingAnimation, endLoopingAnimation.name);
		}	

		gameObject.SetActiveRecursively(false);
	}
	
	public void StartSpawn()
	{
		gameObject.SetActiveRecursively(true);
		// The Play call is deferred through Invoke instead of being made directly after the
		// hierarchy is reactivated.
		Invoke("Spawn", 0);
	}

	void Spawn()
	{
		animationNode.Play(mainAnimation.name);
	}

	void Disable()
	{
		transform.parent.gameObject.SetActiveRecursively(false);
	}

	void EndPhase()
	{
		CancelInvoke();
		phases[currentPhase].EndPhase();
	}

	void StartPhase(int newPhase)
	{
		// Clears any pending PlayEndLoop, so the newly chosen phase decides again when the end
		// loop runs.
		CancelInvoke();

		if(newPhase >= phases.Length)
		{
			return;
		}

		if(phases[currentPhase].IsPhaseActive())
		{
			phases[currentPhase].EndPhase();
		}

		currentPhase = newPhase;
		// When the phase starts and the main clip is playing, speed 0 holds the animation on its
		// current frame until OnKill sets it back to 1.
		if(phases[newPhase].StartPhase() && animationNode[mainAnimation.name].enabled)
		{
			animationNode[mainAnimation.name].speed = 0;
		}
		else
		{
			// Delay is the remaining play time of the main clip. For example, normalizedTime 0.25
			// on an 8 s clip gives (1 - 0.25) * 8 = 6 s.
			Invoke("PlayEndLoop", (1.0f - animationNode[mainAnimation.name].normalizedTime) * mainAnimation.length);
		}
	}
	

	void PlayEndLoop()
	{
		if(endLoopingAnimation != null)
		{
			animationNode.CrossFade(endLoopingAnimation.name, 0.5f);
		}
	}
	
	void OnKill(bool gameOver)
	{
		// Only a report that the current phase is dead resumes the frozen clip and reschedules the
		// end loop from its current position.
		if(phases[currentPhase].ReportDead())
		{
			if(animationNode[mainAnimation.name].enabled)
			{
				CancelInvoke();
				animationNode[mainAnimation.name].speed = 1;
				Invoke("PlayEndLoop", (1.0f - animationNode[mainAnimation.name].normalizedTime) * mainAnimation.length);
			}
		}
	}
}
