using UnityEngine;
using System.Collections.Generic;

// Controls the behaviour of phase elements and detects phase completion.
public class BossPhase : MonoBehaviour {

    // Elements which will be animated during the phase.
    public CharlieAnimation[] animatedPhaseComponents;

    // Goals which must be destroyed to complete the phase.
    public Health[] phaseKillGoals;

    // Invokers fired when the phase begins, completes and ends.
    public InvokerComponent onPhaseBegin;
    public InvokerComponent onPhaseComplete;
    public InvokerComponent onPhaseEnd;

    // Stop the phase from making progress during the phase.
    public bool freezeProgress = true;

    // The number of phase goals that must be destroyed before the phase completes.
    private int goalsLeft = 0;

    /// <summary>
    /// Every goal's death sends OnKill to controller; calling this twice registers it twice.
    /// </summary>
    public void Initialise(GameObject controller)
    {
        // Add the controller object to the kill listeners for every goal.
        for (int i = 0; i < phaseKillGoals.Length; ++i)
        {
            Health health = phaseKillGoals[i];
            // One shared list is reused to avoid allocating a new one for each goal.
            killListeners.Clear();

            if (health.killListeners != null)
            {
                killListeners.AddRange(health.killListeners);
            }

            killListeners.Add(controller);

            health.killListeners = killListeners.ToArray();
        }
    }
	
    // Initialise all the phase elements, check how many goals there will be, and return the freeze setting.
	public bool StartPhase()
    {
        // Start animating any animatable scripts
        if (animatedPhaseComponents != null)
        {
            for (int i = 0; i < animatedPhaseComponents.Length; ++i)
            {
                CharlieAnimation animatingScript = animatedPhaseComponents[i];

                if (animatingScript != null)
                {
                    animatingScript.stopSpawn = false;
                    animatingScript.StartSpawn();
                }
            }
        }
        
        // Check how many alive targets there are to destroy
        if (phaseKillGoals != null)
        {
            // Only goals alive at phase start count, so goals already dead do not block
            // completion.
            for (int i = 0; i < phaseKillGoals.Length; ++i)
            {
                Health goal = phaseKillGoals[i];

                if (goal != null && goal.Alive())
                {
                    // goalsLeft is never reset here, so starting the phase again adds onto what is
                    // left from the last time.
                    ++goalsLeft;
                }
            }
        }

        if (onPhaseBegin != null)
        {
            onPhaseBegin.Fire();
        }

        phaseActive = true;

        return freezeProgress;
	}

    public void EndPhase()
    {
        // Start despawning any animatable scripts
        if (animatedPhaseComponents != null)
        {
            for (int i = 0; i < animatedPhaseComponents.Length; ++i)
            {
                CharlieAnimation animatingScript = animatedPhaseComponents[i];

                if (animatingScript != null)
                {
                    animatingScript.Despawn();
                }
            }
        }

        if (onPhaseEnd != null)
        {
            onPhaseEnd.Fire();
        }

        phaseActive = false;
    }

    private bool phaseActive = false;

    public bool IsPhaseActive()
    {
        return phaseActive;
    }
	
    // Called by this phases death zone to synchronise end despawning the phase goals.
    // Return true when the phase end despawning can complete.
    public bool ReportDead()
    {
        // With no living goals, the first report takes goalsLeft below zero and completes the
        // phase straight away.
        --goalsLeft;

        // onPhaseComplete fires on every report once the count is at or below zero, not only the
        // first.
        if (goalsLeft <= 0 && onPhaseComplete != null)
        {
            onPhaseComplete.Fire();
        }

        return goalsLeft <= 0;
    }

    private List<GameObject> killListeners = new List<GameObject>(5);
}
