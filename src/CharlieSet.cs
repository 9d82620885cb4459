/*
 * Groups enemies under one object and turns them on and off together. Awake registers this object
 * as kill listener on every child Health tagged Charlie, including inactive ones, and collects the
 * shooting, animation and Animation behaviours to toggle. Enabling also starts the spawn of each
 * CharlieAnimation and boss. OnKill counts down the registered enemies and, at zero, rescues
 * living hostages and reports the set finished.
 */
using UnityEngine;
using System.Collections.Generic;


public class CharlieSet : MonoBehaviour {

    public InvokerComponent onEnabledInvoker;
    public InvokerComponent onDisabledInvoker;
    List<Behaviour> charlieScripts = new List<Behaviour>();
    CharlieAnimation[] charlieAnimations;
    MultiPhaseBossController[] bosses;
    /// <summary>
    /// Number of Charlie-tagged Health components registered in Awake; OnKill counts it down.
    /// </summary>
    int charlieCount = 0;
    public bool resetableSet;
	// Use this for initialization
	void Awake () {
        foreach(Health h in GetComponentsInChildren<Health>(true))
        {
            if(h.gameObject.tag == "Charlie")
            {
                h.AddKillListener(gameObject);
                charlieCount++;
            }
        }

        charlieScripts.AddRange(GetComponentsInChildren<CharlieShooting>(true));
        charlieScripts.AddRange(GetComponentsInChildren<CharlieAnimation>(true));
        charlieScripts.AddRange(GetComponentsInChildren<Animation>(true));
        
        charlieAnimations = GetComponentsInChildren<CharlieAnimation>(true);

        bosses = GetComponentsInChildren<MultiPhaseBossController>(true);
	}

    public void DisableCharlies(bool fireEvent)
    {
        EnableCharlies(false);
		if(onDisabledInvoker != null && fireEvent)
		{
        	onDisabledInvoker.FireDebug(false);
		}

        // Only resetable sets re-initialise their animations; other sets keep their current
        // animation state.
        if (resetableSet)
        {
            for (int i = 0; i < charlieAnimations.Length; i++)
            {
                CharlieAnimation charlieAnim = charlieAnimations[i];
                if (charlieAnim != null)
                {
                    charlieAnim.Initialise();
                }
            }
        }
    }
	
	public void EnableCharlies()
    {
        EnableCharlies(true);
        if(onEnabledInvoker != null)
        {
        	onEnabledInvoker.FireDebug(false);
        }
    }

    private void EnableCharlies(bool enableCharlies)
    {
        for (int i = 0; i < charlieScripts.Count; i++)
        {
            Behaviour charlieScript = charlieScripts[i];
            if (charlieScript != null)
            {
                charlieScript.enabled = enableCharlies;
            }
        }

        if (enableCharlies)
        {
            for (int i = 0; i < charlieAnimations.Length; i++)
            {
                CharlieAnimation charlieAnim = charlieAnimations[i];
                if (charlieAnim != null)
                {
                    charlieAnim.SetStarted();
                    charlieAnim.StartSpawn();
                }
            }

            for (int i = 0; i < bosses.Length; i++)
            {
                MultiPhaseBossController boss = bosses[i];
                if (boss != null)
                {
                    boss.StartSpawn();
                }
            }
        }
    }

    void OnKill()
    {
        charlieCount--;

        // The test is <= 0, so any OnKill arriving after the count reaches zero repeats the rescue
        // and the finish events.
        if(charlieCount <= 0)
        {
            // Without the include-inactive flag, only active hostages are found, and each of them
            // must carry a Health component.
            HostageFree[] hostages = GetComponentsInChildren<HostageFree>();
            foreach(HostageFree h in hostages)
            {
                Health health = h.gameObject.GetComponent<Health>();
                if(health.Alive())
                {
                    h.Rescued();
                }
            }
            SendMessageUpwards("OnCharlieSetFinished");
            if(onDisabledInvoker != null)
            {
                onDisabledInvoker.FireDebug(false);
            }
        }
    }  
}
