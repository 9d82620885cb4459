/*
 * Tracks a float hit-point value for a game object, applies damage and healing, and drives hurt
 * and death feedback. DamageHealth subtracts the damage and sends an OnDamaged message to sibling
 * components. It then spawns effects and sounds, and calls Kill on the hit that takes health from
 * above zero to zero or below. Kill notifies components and registered listeners with OnKill and
 * starts the death animation or blink. It then schedules Death, which applies the chosen
 * DeathOptions. Regeneration is a flag set by a delayed Invoke after each damaging hit and
 * consumed every frame in Update. Awake must run first so health and the tagged scene objects are
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Health : MonoBehaviour
{
    /// <summary>
    /// Fall takes the value 4 implicitly, so All = 5 follows directly after it; this class never
    /// reads damageType.
    /// </summary>
    public enum DamageType
    {
        Bullet = 0,
        Explosion,
        BarrelExplosion,
        Spikes,

        Fall,
        All = 5,
    }

    public enum DeathOptions
    {
        Deactivate = 0,
        Respawn,
        Destroy,
        Nothing,
    }

    /// <summary>
    /// Passed by value, so DamageHealth fills killed and healthLeft on its own copy before sending
    /// it, and the caller's struct keeps its values.
    /// </summary>
    public struct OnDamagedParameters
    {
        public DamageType damageType;
        public bool killed;
        public int  damage;
        public bool invulnerable;
        public int  sprayId;
        public bool chainReaction;
        public Vector3 point;
        public float healthLeft;
    };

    public GameObject damageEffect;
    public GameObject deathEffect;
    public bool spawnDamageEffectOnShotPoint;
    public BlinkerParameters blinkerParameters;

    public bool playHurtAfterDeath = true;
    public AnimationClip deathAnimation;
    public AnimationClip hurtAnimation;
    public bool stopAnimationsOnDeath;
    public Animation deathAnimationNode;

    public bool isKinematicOnDeath;
    public Rigidbody rigidbodyNode;

    /// <summary>
    /// Copied into health in Awake; maxHealth caps Heal and regeneration but does not clamp this
    /// starting value.
    /// </summary>
    public int startingHealth = 1;
    public int maxHealth = 1;

    public bool regenerateHealth;
    public float regenerationDelay;
    /// <summary>
    /// When false, regeneration refills straight to maxHealth in a single frame instead of adding
    /// regenerationRate per second.
    /// </summary>
    public bool useRegenerationRate;
    public float regenerationRate;

    public DeathOptions deathOption;

    /// <summary>
    /// Each listener receives OnKill through SendMessage without DontRequireReceiver, so Unity
    /// reports an error for a listener with no OnKill handler.
    /// </summary>
    public GameObject[] killListeners;

    public AudioClip deathSound;
    public AudioClip[] deathSounds;
    public float pitchRangeMin = 1f;
    public float pitchRangeMax = 1f;
    public AudioClip hurtSound;

    public bool killComboOnDeath;
    public bool finishComboOnDamage;

    public float deathDelayAddition;

    private ComboCounter comboCounter;

    public float HealthPoints { get { return health; } }

    /// <summary>
    /// Kept as a float so rate-based regeneration can add fractional amounts per frame, while
    /// damage and healing arrive as ints.
    /// </summary>
    private float health;
    public bool invincible;

    private bool regenerating;

    private GameObject dynamicBin;

    /// <summary>
    /// Rebuilds the array with the new listener appended; killListeners must not be null, since
    /// AddRange throws on a null collection.
    /// </summary>
    public void AddKillListener(GameObject newListener)
    {
        List<GameObject> killListenersList = new List<GameObject>();
        killListenersList.AddRange(killListeners);
        killListenersList.Add(newListener);
        killListeners = killListenersList.ToArray();
    }

    void Awake()
    {
        health = startingHealth;

        // The combo counter is optional; when no object carries the tag, every combo call below is
        // skipped.
        GameObject comboCounterGO = GameObject.FindWithTag("ComboCounter");
        if (comboCounterGO)
        {
            comboCounter = comboCounterGO.GetComponent<ComboCounter>();
        }

        // Spawned effects are parented under this object, when it exists, so they do not clutter
        // the scene root.
        dynamicBin = GameObject.FindWithTag("DynamicBin");

        if (deathAnimationNode != null)
        {
            if (deathAnimation != null)
            {
                // The clip is added only if the Animation does not already hold one under that
                // name. Layer 31 then makes death and hurt clips take precedence over clips on
                // lower layers.
                if (deathAnimationNode[deathAnimation.name] == null)
                {
                    deathAnimationNode.AddClip(deathAnimation, deathAnimation.name);
                }
                deathAnimationNode[deathAnimation.name].layer = 31;
            }

            if (hurtAnimation != null)
            {
                if (deathAnimationNode[hurtAnimation.name] == null)
                {
                    deathAnimationNode.AddClip(hurtAnimation, hurtAnimation.name);
                }
                deathAnimationNode[hurtAnimation.name].layer = 31;
            }
        }

        // deathSound is merged in front of deathSounds so the random pick in DamageHealth includes
        // it; with one deathSound and two extras, each of the three clips has a one in three
        // chance.
        if (deathSound != null)
        {
            List<AudioClip> auxDeathSounds = new List<AudioClip>();
            auxDeathSounds.Add(deathSound);
            if (deathSounds != null && deathSounds.Length > 0)
            {
                auxDeathSounds.AddRange(deathSounds);
            }
            deathSounds = auxDeathSounds.ToArray();
        }
    }

    /// <summary>
    /// Health of exactly zero counts as dead.
    /// </summary>
    public bool Alive()
    {
        return health > 0f;
    }

    public void DamageHealth( OnDamagedParameters parameters )
    {
        // An invincible or disabled component ignores the hit entirely: no message, no effect, no
        // sound, and no change to regeneration.
        if (invincible || !enabled)
        {
            return;
        }

        // Alive is captured before subtracting so a kill is recognised only on the transition.
        // Health 3 with damage 5 gives alive true, health -2 and killed true. A later hit of 1
        // gives alive false, health -3 and killed false.
        bool alive = Alive();

        health -= parameters.damage;

        parameters.killed = alive && !Alive();
        parameters.healthLeft = health;

        // The combo is finished on every damaging hit, except a killing one when killComboOnDeath
        // is set; Kill calls KillCombo in that case instead.
        if (!parameters.killed || !killComboOnDeath)
        {
            if (finishComboOnDamage && comboCounter)
            {
                comboCounter.FinishCombo();
            }
        }

        // Sent before the zero-damage return, so listeners also see hits that deal no damage and
        // carry healthLeft unchanged.
        SendMessage("OnDamaged", parameters, SendMessageOptions.DontRequireReceiver);

        if (parameters.damage == 0)
        {
            return;                       
        }

        if (damageEffect != null)
        {
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;

            // The effect appears at the hit point when requested; otherwise it appears at the
            // rigidbody's pose if one is assigned, or at this object's pose.
            if (spawnDamageEffectOnShotPoint)
            {
                pos = parameters.point;
            }
            else
            {
                if (rigidbodyNode != null)
                {
                    pos = rigidbodyNode.transform.position;
                    rot = rigidbodyNode.transform.rotation;
                }
            }

            GameObject dmgEf = ObjectPoolManager.InstantiatePooled(damageEffect, pos, rot);
            if (dynamicBin != null && dmgEf.transform.parent == null)
            {
                dmgEf.transform.parent = dynamicBin.transform;
            }
            dmgEf.transform.rotation = Quaternion.identity;
        }

        // Same transition test as parameters.killed, so only the killing hit plays a death sound
        // and calls Kill; later hits on the body take the hurt branch.
        if (alive && !Alive())
        {
            // Skipped while the source is already playing, so rapid hits do not stack sounds; the
            // pitch is randomised between pitchRangeMin and pitchRangeMax.
            if (audio != null && deathSounds != null && deathSounds.Length > 0 && !audio.isPlaying)
            {
                int index = UnityEngine.Random.Range(0, deathSounds.Length);
                audio.pitch = UnityEngine.Random.Range(pitchRangeMin, pitchRangeMax);
                audio.PlayOneShot(deathSounds[index]);
            }
            Kill(deathAnimation);
        }
        else
        {
            if (audio != null && hurtSound != null && !audio.isPlaying)
            {
                // This branch also runs for hits on an already dead body, where the hurt sound
                // plays only if playHurtAfterDeath is set.
                if (playHurtAfterDeath || Alive()) { 
                    audio.pitch = UnityEngine.Random.Range(pitchRangeMin, pitchRangeMax);
                    audio.PlayOneShot(hurtSound);
                }
            }

            if (hurtAnimation != null && deathAnimationNode != null)
            {
                // Stopping first makes the hurt clip restart from its beginning on every hit,
                // rather than continue a playback already in progress.
                deathAnimationNode.Stop(hurtAnimation.name);
                deathAnimationNode.Play(hurtAnimation.name);
            }
        }

        // Any damage taken while alive halts regeneration; it starts again after regenerationDelay.
        if (Alive() && regenerateHealth)
        {
            // Cancelling before invoking keeps a single pending start; with a delay of 3, hits at
            // 0 s and 2 s start regeneration at 5 s.
            StopRegeneration();
            CancelInvoke("StartRegeneration");
            Invoke("StartRegeneration", regenerationDelay);
        }
    }

    /// <summary>
    /// Heal does no alive check: healing a body at zero or below can bring health back above zero
    /// without any respawn logic running.
    /// </summary>
    public void Heal(int aid)
    {
        health += aid;

        if (health > maxHealth)
        {
            health = maxHealth;
        }
    }

    private void StopRegeneration()
    {
        regenerating = false;
    }

    private void StartRegeneration()
    {
        regenerating = true;
    }

    /// <summary>
    /// In rate mode, health 95 of 100 with rate 10 and a 0.6 s frame reaches 101. The check below
    /// clamps that to 100 and ends regeneration.
    /// </summary>
    void Update()
    {
        if (regenerating)
        {
            if (useRegenerationRate)
            {
                health += regenerationRate * Time.deltaTime;
            }
            else
            {
                health = maxHealth;
            }

            if (health >= maxHealth)
            {
                health = maxHealth;
                StopRegeneration();
            }
        }
    }

    /// <summary>
    /// Returns when already at or below zero, so Kill runs at most once through this path; setting
    /// zero makes Alive false afterwards.
    /// </summary>
    public void ForceKill()
    {
        if (health <= 0f)
        {
            return;
        }

        health = 0f;

        Kill(deathAnimation);
    }

    /// <summary>
    /// Kill leaves health unchanged, so callers other than DamageHealth and ForceKill must lower
    /// health themselves if Alive should report death.
    /// </summary>
    public void Kill(AnimationClip deathAnim)
    {
        float animLength = 0;

        // A dead body does not regenerate, even if a hit just before death scheduled it.
        CancelInvoke("StartRegeneration");
        StopRegeneration();

        if (rigidbodyNode != null)
        {
            rigidbodyNode.isKinematic = isKinematicOnDeath;
        }

        if (killComboOnDeath && comboCounter)
        {
            comboCounter.KillCombo();
        }

        if (deathEffect != null)
        {
            Transform origin = this.transform;
            if (rigidbodyNode != null)
            {
                origin = rigidbodyNode.transform;
            }

            GameObject dmgEf = ObjectPoolManager.InstantiatePooled(deathEffect, origin.position, origin.rotation);
            if (dynamicBin != null && dmgEf.transform.parent == null)
            {
                dmgEf.transform.parent = dynamicBin.transform;
            }
            dmgEf.transform.rotation = Quaternion.identity;
            dmgEf.SendMessage("SpawnedFromDeath", SendMessageOptions.DontRequireReceiver);
        }

        SendMessage("OnKill", true, SendMessageOptions.DontRequireReceiver);
        // Null entries, such as listeners that were destroyed, are skipped.
        for (int i = 0; i < killListeners.Length; i++)
        {
            GameObject go = killListeners[i];
            if (go != null)
            {
                go.SendMessage("OnKill", true);
            }
        }

        if (deathAnimationNode != null && stopAnimationsOnDeath)
        {
            deathAnimationNode.Stop();
        }

        if (deathAnim != null && deathAnimationNode != null)
        {
            deathAnimationNode.CrossFade(deathAnim.name);
            // animLength becomes the longer of the death clip and the blink duration, so Death
            // waits for both.
            animLength = Mathf.Max(animLength, deathAnimationNode[deathAnim.name].length);
        }

        if (blinkerParameters != null)
        {
            animLength = Mathf.Max(animLength, blinkerParameters.StartBlink());
        }

        // With a 1.2 s clip, a 2 s blink and an addition of 0.5, Death runs 2.5 s after Kill.
        Invoke("Death", animLength + deathDelayAddition);
    }

    private void Death()
    {
        switch (deathOption)
        {
            case DeathOptions.Nothing:
                break;
            case DeathOptions.Deactivate:
                // Deactivates this object and all of its children.
                gameObject.SetActiveRecursively(false);
                break;
            case DeathOptions.Destroy:
                Destroy(gameObject);
                break;
            // OnRespawn is sent before OnRespawnLate, and both go to components on this object;
            // the handler in this class only clears the regeneration flag.
            case DeathOptions.Respawn:
                gameObject.SendMessage("OnRespawn");
                gameObject.SendMessage("OnRespawnLate");
                break;
        }
    }

    public void Invincible(bool invincible)
    {
        this.invincible = invincible;
    }

    private void OnRespawn()
    {
        regenerating = false;
    }


    /// <summary>
    /// Standing still makes the character invincible, while running or taking cover makes it
    /// vulnerable again; other states leave the flag unchanged.
    /// </summary>
    private void OnPlayerMovementStateChange(PlayerMovement.MovementState state)
    {
        switch (state)
        {
            case PlayerMovement.MovementState.Run:
            case PlayerMovement.MovementState.Cover:
                Invincible(false);
                break;
            case PlayerMovement.MovementState.Static:
                Invincible(true);
                break;
        }
    }
}
