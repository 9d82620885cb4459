/// <summary>
/// Used to create particle effects synchronised with one another and with the given music.
/// The effects are spawned at given transforms (considered spawn points) with values corresponding to their spawn delay.
/// Does this by keeping the time of the last spawn and spawning each effect in turn once its delay has passed.
/// Version 1.2
/// </summary>

using System;
using UnityEngine;

/// <summary>
/// Effects fire strictly in array order, and each delay counts from when the previous effect
/// spawned, not from Start.
/// </summary>
public class EffectsChoreograph : MonoBehaviour
{
    /// <summary>
    /// An effect to spawn at a point after a delay
    /// </summary>
    [Serializable]
    public class ChoreographedEffect
    {
        public Transform spawn;			// The spawn point
        public float delay;				// The delay to spawn this particle
        public GameObject effect;		// The particle to instantiate
    }
    // The list of the particles to instantiate with their values
    public ChoreographedEffect[] choreographedEffects;
    // The time when the last effect was spawned
    private float lastTime;
    // The index for the choreographed effects
    private int index;

    // The container for the spawned particles used to pool effects
    private GameObject dynamicBin;

    /// <summary>
    /// The bin is looked up once here, so a bin tagged later is never used; spawning still works
    /// without it and just leaves effects unparented.
    /// </summary>
    void Awake()
    {
        if (dynamicBin == null)
        {
            dynamicBin = GameObject.FindWithTag("DynamicBin");
        }
    }

    void Start()
    {
        // Turn the component on and set the firest overrides to 0
        enabled = true;
        index = 0;
        // The first effect's delay counts from this moment.
        lastTime = Time.time;
    }

    void Update()
    {
        // Disable the component when there is nothing left to spawn
        if (choreographedEffects == null || choreographedEffects.Length <= index)
        {
            enabled = false;
            return;
        }

        // Looping lets several effects spawn in one frame when their delays are zero or already
        // used up, rather than one per frame.
        while (true)
        {
            // Disable the object when it has finish
            if (choreographedEffects.Length <= index)
            {
                enabled = false;
                return;
            }

            // Calculate the time since the last spawn
            float diff = Time.time - lastTime;
            // If the effect spawns and the delay since last is correct spawn the effect
            if (diff >= choreographedEffects[index].delay)
            {
                // Restarting from Time.time drops any overshoot, so a late frame pushes every
                // later effect back by that much.
                lastTime = Time.time;
                SpawnEffect(choreographedEffects[index]);
                index++;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// This function is called to instantiate the effect
    /// </summary>
    /// <param name="effect">This is the effect to instantiate.</param>
    private void SpawnEffect(ChoreographedEffect effect)
    {
        // Instantiate the effect from the Object Pool
        GameObject effectInstance = ObjectPoolManager.InstantiatePooled(effect.effect, effect.spawn.position, effect.spawn.rotation);
        // Reparenting happens after the pooled instance is placed at the spawn point.
        if (dynamicBin != null)
        {
            // Have all spawned poolable effects be under a certain object in the hierachy
            effectInstance.transform.parent = dynamicBin.transform;
        }
    }
}
