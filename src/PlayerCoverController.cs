/*
 * Decides whether the hero's physics layers collide with a second set of layers, and switches that
 * globally through Physics.IgnoreLayerCollision. Camera, movement, visibility and death messages
 * each set one flag and then recompute ShouldCollideWithBullets, so collision is on only while
 * every flag allows it. Leaving cover and taking invulnerable damage open timed windows, ended by
 * an Invoke or a coroutine, which recompute in the same way. ignoreCollisionTime counts seconds
 * since the last recompute.
 */
using UnityEngine;
using System.Collections;

public class PlayerCoverController : MonoBehaviour
{
    public LayerMask heroLayers;
    public LayerMask filterLayers;

    public BlinkerParameters invulnerabilityEffect;
    public string mainRendererName;

    /// <summary>
    /// Seconds the hero stays out of collision after leaving cover.
    /// </summary>
    public float leaveCoverDelay = 0.3f;
    private bool leaveCoverProtection;

    private PlayerMovement.MovementState currentMovementState = PlayerMovement.MovementState.Run;
    private bool inCover;
    private bool exposed;
    private bool invulnerable;
    private bool onScreen = true;
    private bool dead;
    private bool jumping;

    private float ignoreCollisionTime;
    public float IgnoreCollisionTime { get { return ignoreCollisionTime; } }

    private bool ignoreCollision;
    public bool IgnoreCollision { get { return ignoreCollision; } }

    void Update()
    {
        // Seconds since the last toggle; IgnoreLayerMaskCollision sets it back to zero.
        ignoreCollisionTime += Time.deltaTime;
    }

    /// <summary>
    /// Sets the flag for every pair made of one layer from each mask. The setting is global to the
    /// physics world, not tied to this object. Example: two layers in each mask give four pairs.
    /// </summary>
    void IgnoreLayerMaskCollision(LayerMask layers1, LayerMask layers2, bool ignore)
    {
        int[] layersIndicies1 = LayerMaskUtility.MaskToIndcies(layers1);
        int[] layersIndicies2 = LayerMaskUtility.MaskToIndcies(layers2);
        for (int i = 0; i < layersIndicies1.Length; ++i)
        {
            for (int j = 0; j < layersIndicies2.Length; ++j)
            {
                Physics.IgnoreLayerCollision(layersIndicies1[i], layersIndicies2[j], ignore);
            }
        }
        ignoreCollision = ignore;
        ignoreCollisionTime = 0.0f;
    }

    /// <summary>
    /// True only while not jumping, not in the leave-cover window, out of cover or exposed by
    /// aiming, not invulnerable, not dead and on screen. Aiming is the one way to be hit while in
    /// cover.
    /// </summary>
    bool ShouldCollideWithBullets
    {
        get 
        {
            return !jumping && !leaveCoverProtection && (!inCover || exposed) && !invulnerable && !dead && onScreen; 
        }
    }

    #region Camera event callbacks

    void OnAim()
    {
        exposed = true;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnAimOver()
    {
        exposed = false;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnJump()
    {
        jumping = true;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnGrounded()
    {
        jumping = false;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void LeaveCoverDelay()
    {
        leaveCoverProtection = false;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnPlayerMovementStateChange(PlayerMovement.MovementState state) 
    {
        // Leaving cover opens a protection window. Any pending Invoke is cancelled first, so the
        // window restarts from the full delay. Example: going from Cover to Run with a 0.3 delay
        // keeps collision off for 0.3 seconds.
        if (currentMovementState == PlayerMovement.MovementState.Cover)
        {
            inCover = false;
            leaveCoverProtection = true;
            this.CancelInvoke("LeaveCoverDelay");
            Invoke("LeaveCoverDelay", leaveCoverDelay);
        }
        
        // Moving into cover, including from cover to cover, drops any pending window so it cannot
        // end while the hero is in cover.
        if (state == PlayerMovement.MovementState.Cover)
        {
            this.CancelInvoke("LeaveCoverDelay");
            inCover = true;
            leaveCoverProtection = false;
        }
        currentMovementState = state;

        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnDamaged(Health.OnDamagedParameters parameters) 
    {
        // A hit that kills starts no invulnerability; OnKill handles the death state.
        if (!parameters.killed && parameters.invulnerable)
        {
            StartCoroutine(Invulnerability());
        }
    }

    void OnBecameVisible() 
    {
        onScreen = true;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    void OnBecameInvisible() 
    {
        onScreen = false;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }
    #endregion

    #region Player event callbacks

    public void OnKill()
    {
        dead = true;
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
    }

    public void OnRespawnLate()
    {
        dead = false;
        StartCoroutine(Invulnerability());
    }

    #endregion
    /// <summary>
    /// The window lasts as long as the value StartBlink returns, and without an effect it ends in
    /// the same frame it starts. Invincible is sent to this object's components at both ends.
    /// </summary>
    IEnumerator Invulnerability()
    {
        invulnerable = true;
        SendMessage("Invincible", true);
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);

        if (invulnerabilityEffect != null)
        {
            // Blinks every renderer under the hero, collected again each time the window starts.
            invulnerabilityEffect.targets = GetComponentsInChildren<Renderer>();
            yield return new WaitForSeconds(invulnerabilityEffect.StartBlink());
        }

        invulnerable = false;
        SendMessage("Invincible", false);
        IgnoreLayerMaskCollision(heroLayers, filterLayers, !ShouldCollideWithBullets);
        
        yield break;
    }
}
