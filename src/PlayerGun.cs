/*
 * Models one gun's firing: a rate limit, clip and reserve ammo, a warm-up ramp that speeds up
 * fire, and the muzzle flash, casing and sound for each shot. Ammo lives in StatCounter components
 * taken from tagged scene objects when they exist, or else added to this object. A caller calls
 * WarmUp on frames the trigger is held, asks CanFire, then calls Fire or FireEmpty and
 * GetShotRays. LateUpdate cools the gun on any frame after the last WarmUp and restores the flash
 * texture once the flash animation ends. Start must run before GetShotRays and the timing checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGun : MonoBehaviour
{
    public enum ProjectileType
    {
        InstantRay,
        Ballistic
    }

    public string displayName = "Pistol";
    public int level = 0;

    public int clipsLeft;
    public int damage = 1;
    public int roundsPerClip = 30;
    public float rateOfFire = 4.0f;
    /// <summary>
    /// Seconds between shots at full warm-up; Start recomputes it from rateOfFire.
    /// </summary>
    private float fireInterval = 0.25f;
    public bool automatic;
    public bool infinateAmmo = true;
    public int burstNumber = 1;
    public float reloadDelay = 0.3f;
    public float burstSpread = 0.0f;
    public float spread = 0.1f;
    public float autoAimMultiplier = 1.0f;
    public bool canShootDangerBullets = true;
    public bool longReload = false;

    public float warmUpTime = 0.0f;
    public float coolDownTime = 1.0f;
    public bool reloadAfterCoolDown = false;

    public GameObject pickUp;

    private float warmUp;
    /// <summary>
    /// Frame number of the last WarmUp call, used to tell whether warming has stopped.
    /// </summary>
    private int warmingUp = 0;

    public float WarmUpValue { get { return warmUp; } }

    private StatCounter reserveAmmoLeft;
    private StatCounter clipAmmoLeft;
    private float lastFired;
    public float FireInterval { get { return fireInterval; } }
    
    public GameObject muzzleFlashEffect;
    public AudioClip fireSound;
    public AudioClip emptyFireSound;
    public AudioClip reloadSound;
    public string muzzleFlashLocatorName = "MuzzleFlash_Locator";
    private Transform muzzleFlashNode;
    public Transform MuzzleFlashNode { get { return muzzleFlashNode; } }
    private GameObject currentMuzzleFlash;

    public float warmUpMinPitch = 1.0f;
    public float warmUpMaxPitch = 1.0f;
    public AudioSource warmUpAudio;

    public AnimationClip warmUpAnimation;
    public AnimationClip muzzleFlashLightAnimation;
    public Color muzzleFlashLightColour;
    public string muzzleFlashColourVariableName;
    public Texture muzzleFlashTexture;
    public string flashTextureVariableName;
    private Texture originalTexture;

    /// <summary>
    /// Clip names cached in Awake for the animation state lookups.
    /// </summary>
    private string cachedMuzzleFlashAnimationName = string.Empty;
    private string cachedWarmUpAnimationName = string.Empty;

    private Material flashMaterial;

    private EmitOnce bulletCasingEffect;

    private List<Ray> shotRays;

    public ProjectileType projectileType;
    public GameObject projectile;

    void Awake()
    {
        muzzleFlashNode = transform.FindChildRecursive(muzzleFlashLocatorName);
        if (muzzleFlashNode == null)
        {
            Debug.LogWarning(this.GetType() + ".Awake(): No muzzle flash locator found. Searched for node named " + muzzleFlashLocatorName + ".");
            muzzleFlashNode = this.transform;
        }

        // Create and setup the muzzle flash light
		if (muzzleFlashEffect != null && currentMuzzleFlash == null)
        {
            // The flash is built under the locator and zeroed to its local pose so it sits exactly
            // on the muzzle.
            GameObject flashObject = Instantiate(muzzleFlashEffect, Vector3.zero, Quaternion.identity) as GameObject;

            flashObject.transform.parent = muzzleFlashNode;
			flashObject.transform.localPosition = Vector3.zero;
			flashObject.transform.localRotation = Quaternion.identity;
            flashObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            currentMuzzleFlash = flashObject;
        }
		// Ensure the muzzle flash is turned off
        else if (currentMuzzleFlash != null)
        {
            currentMuzzleFlash.animation.Play();
            currentMuzzleFlash.animation[currentMuzzleFlash.animation.clip.name].normalizedTime = 1.0f;
            currentMuzzleFlash.animation.Sample();
            currentMuzzleFlash.animation.Stop();
        }

        // Counters found by tag are used as they are. Without the tag, a counter is added to this
        // object, so ammo is still tracked.
        GameObject poolCounter = GameObject.FindWithTag("AmmoReserveCounter");
        if (poolCounter != null)
        {
            reserveAmmoLeft = poolCounter.GetComponent<StatCounter>();
        }
        else
        {
            reserveAmmoLeft = this.gameObject.AddComponent<StatCounter>();
        }

        GameObject clipCounter = GameObject.FindWithTag("AmmoClipCounter");
        if (clipCounter != null)
        {
            clipAmmoLeft = clipCounter.GetComponent<StatCounter>();
        }
        else
        {
            clipAmmoLeft = this.gameObject.AddComponent<StatCounter>();
        }

        bulletCasingEffect = GetComponentInChildren<EmitOnce>();

        if (muzzleFlashLightAnimation != null)
        {
            cachedMuzzleFlashAnimationName = muzzleFlashLightAnimation.name;
        }

        if (warmUpAnimation != null)
		{
            cachedWarmUpAnimationName = warmUpAnimation.name;
		}

	}

    /// <summary>
    /// An infinite reserve reports int.MaxValue so any comparison treats it as unlimited; otherwise
    /// this is clip plus reserve.
    /// </summary>
    public int TotalAmmoLeft
    {
        get
        {
            if (reserveAmmoLeft.Infinity)
            {
                return int.MaxValue;
            }

            return (clipAmmoLeft.Count + reserveAmmoLeft.Count);
        }
    }

    public int ClipAmmoLeft { get { return (clipAmmoLeft.Count); } }

    public bool NeedsReload { get { return (clipAmmoLeft.Count <= 0); } }

    public bool CanReload { get { return (clipAmmoLeft.Count < roundsPerClip); } }

    public void WarmUp()
    {
        if (warmUpTime > 0.0f)
        {
            // Ramps from 0 to 1 over warmUpTime seconds of held trigger. Example: a warmUpTime of
            // 2 at 50 frames per second adds 0.01 per frame, so full warm-up takes 100 frames. A
            // zero time jumps straight to 1.
            warmUp += Time.deltaTime / warmUpTime;
        }
        else
        {
            warmUp = 1.0f;
        }
        warmUp = Mathf.Clamp(warmUp, 0.0f, 1.0f);

        if (warmUpAudio != null && warmUpAudio.clip != null)
        {
            if (!warmUpAudio.isPlaying)
                warmUpAudio.Play();

            warmUpAudio.pitch = Mathf.Lerp(warmUpMinPitch, warmUpMaxPitch, warmUp);
            // Volume reaches full at a quarter of warm-up, while pitch keeps rising over the whole
            // ramp.
            warmUpAudio.volume = Mathf.Lerp(0.0f, 1.0f, Mathf.Min(1,warmUp*4));
        }

        if (animation != null && warmUpAnimation != null && animation[cachedWarmUpAnimationName] != null)
        {
            animation[cachedWarmUpAnimationName].speed = warmUp;
        }

        // Recorded so LateUpdate skips cooling on this frame and the next.
        warmingUp = Time.frameCount;
    }

    public bool Warm { get { return (warmUp > 0.0f); } }

    public void CoolDown()
    {
        if (coolDownTime > 0.0f)
        {
            warmUp -= Time.deltaTime / coolDownTime;
        }
        else
        {
            warmUp = 0.0f;
        }
        warmUp = Mathf.Clamp(warmUp, 0.0f, 1.0f);

        if (warmUpAudio != null && warmUpAudio.clip != null)
        {
            // Audio stops only once warm-up is fully back at zero.
            if (warmUpAudio.isPlaying && warmUp == 0.0f)
            {
                warmUpAudio.Stop();
            }
            else
            {
                warmUpAudio.pitch = Mathf.Lerp(warmUpMinPitch, warmUpMaxPitch, warmUp);
                warmUpAudio.volume = Mathf.Lerp(0.0f, 1.0f, Mathf.Min(1,warmUp*4));
            }
        }

        if (animation != null && warmUpAnimation != null && animation[cachedWarmUpAnimationName] != null)
        {
            animation[cachedWarmUpAnimationName].speed = warmUp;
        }
       
    }

    public void ResetGunAmmo()
    {
        clipAmmoLeft.Count = roundsPerClip;
        // Example: 30 rounds per clip and 3 clips give a full clip of 30 and 90 in reserve.
        reserveAmmoLeft.Count = roundsPerClip * clipsLeft;
        reserveAmmoLeft.Infinity = infinateAmmo;
    }

    public void Start()
    {
        // Reset lighting animation
        if (currentMuzzleFlash != null)
        {
            // Jumping the flash clip to its end and sampling it applies its last frame, leaving
            // the light in its finished state.
            currentMuzzleFlash.animation.Play(currentMuzzleFlash.animation.clip.name);
            currentMuzzleFlash.animation[currentMuzzleFlash.animation.clip.name].normalizedTime = 1.0f;
            currentMuzzleFlash.animation.Sample();
        }

        // A zero rate means the timing check in CanFire never passes, so only fresh taps on a
        // non-automatic gun fire.
        if (rateOfFire == 0.0f)
	    {
           fireInterval = float.PositiveInfinity;
	    }
	    else
	    {
           fireInterval = 1.0f / rateOfFire;
	    }

        shotRays = new List<Ray>(burstNumber);
    }

    public void SetFlashMaterial(Material newFlashMaterial)
    {
        flashMaterial = newFlashMaterial;
    }

    public void Reload()
    {
        if (reloadSound != null)
        {
            audio.PlayOneShot(reloadSound);
        }

        // Tops the clip up with at most what the reserve holds. Example: with a clip of 10, 30
        // rounds per clip and a reserve of 15, the result is a clip of 25 and a reserve of 0. With
        // a reserve of 100, it is a clip of 30 and a reserve of 80.
        if (reserveAmmoLeft.Count > 0)
        {
            int ammo = clipAmmoLeft.Count + Mathf.Min(roundsPerClip - clipAmmoLeft.Count, reserveAmmoLeft.Count);
            int usedAmmo = ammo - clipAmmoLeft.Count;
            clipAmmoLeft.Count = ammo;
            reserveAmmoLeft.Count -= usedAmmo;
        }
    }

    public bool ShouldFire(InputData input)
    {
        // Began, Moved and Stationary all mean a finger is still down, so holding counts as
        // wanting to fire.
        bool check = (!input.processed &&
          (input.phase == TouchPhase.Began || input.phase == TouchPhase.Stationary || input.phase == TouchPhase.Moved));

        return check;
    }

    private float GetWarmUpFireInterval()
    {
        // The interval shrinks from double to normal as warm-up rises. Example: a 0.25 interval
        // gives 0.5 seconds cold, 0.375 at half warm-up and 0.25 when fully warm.
        return Mathf.Lerp(fireInterval * 2.0f, fireInterval, warmUp);
    }

    public bool CanFire(InputData input)
    {
        bool check = ((Time.time - lastFired) >= GetWarmUpFireInterval()) && ShouldFire(input);

        if (!automatic)
        {
            // A new touch on a non-automatic gun fires even inside the interval, so tapping can
            // outpace the rate of fire.
            check |= (!input.processed && input.phase == TouchPhase.Began);
        }

        return check;
    }

    public void FireEmpty()
    {
        // Empty shots still set the timer, so dry clicks keep the same rate.
        lastFired = Time.time;

        if (emptyFireSound)
        {
            audio.PlayOneShot(emptyFireSound);
        }
    }

    /// <summary>
    /// Builds burstNumber rays around the screen point. Every ray gets an offset of up to spread in
    /// x and y, and rays after the first also get up to burstSpread. The shared list is reused, and
    /// a new array is returned each call.
    /// </summary>
    public virtual Ray[] GetShotRays(Vector3 screenPoint, Camera cam)
    {
        shotRays.Clear();

        for (int i = 0; i < burstNumber; ++i)
        {
            Vector3 bulletScreenPoint = Vector3.zero;

            if (spread > 0.0f)
            {
                bulletScreenPoint.x += Random.Range(-spread, spread);
                bulletScreenPoint.y += Random.Range(-spread, spread);
            }
            if (burstSpread > 0.0f && i > 0)
            {
                bulletScreenPoint.x += Random.Range(-burstSpread, burstSpread);
                bulletScreenPoint.y += Random.Range(-burstSpread, burstSpread);
            }

            // Offsets are in the same screen units as screenPoint, not in world space.
            shotRays.Add(cam.ScreenPointToRay(screenPoint + bulletScreenPoint));
        }

        return shotRays.ToArray();
    }

    public void Fire()
    {
        // Ammo is spent before any effect plays, so the clip count already reflects this shot.
        clipAmmoLeft.Decrement();

        if (fireSound != null)
        {
            audio.PlayOneShot(fireSound);
        }

        if (currentMuzzleFlash != null)
        {
            currentMuzzleFlash.animation.Stop();
            currentMuzzleFlash.animation.Play();
        }

        if (bulletCasingEffect != null)
        {
            bulletCasingEffect.Emit();
        }

        // If the flash animation is still playing, the texture is already swapped, so it is just
        // restarted. Otherwise the original texture is saved before the flash texture goes in.
        // A gun without the light animation or an Animation has no flash to play.
        AnimationState flashLight = (animation != null) ? animation[cachedMuzzleFlashAnimationName] : null;
        if(flashLight != null && flashLight.enabled)
        {
            animation.Stop(cachedMuzzleFlashAnimationName);
        }
        else if(flashLight != null && flashMaterial != null && flashMaterial.HasProperty(flashTextureVariableName))
        {
            originalTexture = flashMaterial.GetTexture(flashTextureVariableName);
            flashMaterial.SetTexture(flashTextureVariableName, muzzleFlashTexture);
        }
                 
        if (flashLight != null)
        {
            animation.Play(cachedMuzzleFlashAnimationName);
        }

        // Set last so CanFire measures the next interval from this shot.
        lastFired = Time.time;
    }

    void LateUpdate()
    {
        // A non-null originalTexture marks a swapped flash texture. Once the flash animation has
        // stopped, the texture is put back and the marker cleared.
        AnimationState flashLight = (animation != null) ? animation[cachedMuzzleFlashAnimationName] : null;
        if(flashLight != null && !flashLight.enabled && originalTexture != null)
        {
            flashMaterial.SetTexture(flashTextureVariableName, originalTexture);           
            originalTexture = null;
        }

        if (flashLight != null && flashLight.enabled && flashMaterial != null)
        {
             // The flash colour is written every frame the flash plays.
             flashMaterial.SetColor(muzzleFlashColourVariableName, muzzleFlashLightColour);
        }

        // Any frame more than one after the last WarmUp call lets the gun cool.
        if (!this.WarmingUp())
        {
            CoolDown();
        }
    }

    private bool WarmingUp()
    {
        // Counts both the current and the previous frame, so a WarmUp call on either still holds
        // off cooling.
        return (Time.frameCount - warmingUp) <= 1;
    }

    void OnDisable()
    {
        // Puts the original texture back so a disabled gun does not leave the flash material
        // showing the flash texture.
        if (originalTexture != null)
        {
            flashMaterial.SetTexture(flashTextureVariableName, originalTexture);
            originalTexture = null;
        }
    }

}
