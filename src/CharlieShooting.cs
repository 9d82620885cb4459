/*
 * Schedules and fires an enemy's shots in sprays. A PrepareShot call with a matching index starts
 * PrepareShotInternal, which decides whether this is a danger shot, shows a warning for it, and
 * invokes ShootDanger or ShootHarmless after a delay. It then reschedules itself until the spray's
 * randomly chosen bullet count is used up. Bullets come from the pool and are aimed at the target,
 * with the hero's velocity passed for lead, and a danger bullet takes over the warning effect.
 * OnKill cancels everything pending and returns any leftover warning to the pool.
 */
using UnityEngine;

public class CharlieShooting : MonoBehaviour 
{

    public GameObject target;
    public GameObject heroNode;
    public Transform bulletSpawn;
    public GameObject bulletPrefab;
    public GameObject dangerEffect;
    public Transform dangerEffectSpawn;
    public GameObject dangerBulletPrefab;
    public float dangerShotPercentage = 0;
    public Vector3 inaccuracy = Vector3.zero;
    public GameObject muzzleFlashEffect;
	public AnimationClip shootDetailAnimation;
    public bool firstShotAlwaysDangerShot;

    public int maxBulletsPerSpray = 1;
    public int minBulletsPerSpray = 1;
    public int bulletsPerBurst = 1;

    public float bulletsPerSecond = 1;
    public float bulletSpawnRotation = 0;
    /// <summary>
    /// Delay between preparing a shot and firing it: dangerEffectLength for the first shot of a
    /// spray and 0 for the rest.
    /// </summary>
    private float shotDelay = 0;

    private Transform dynamicBin;

    private GameObject dangerEffectInstance;
    private bool hadDangerEffect;

    /// <summary>
    /// Declared with new to hide the inherited camera property; Awake fills it from the MainCamera
    /// tag.
    /// </summary>
    private new Camera camera;

    private bool hasShot = false;
    
    /// <summary>
    /// Also true after death, because OnKill records a live warning in hadDangerEffect before
    /// clearing the instance.
    /// </summary>
    public bool HadDangerEffectOnDeath { get { return dangerEffectInstance != null || hadDangerEffect; } }

    public bool HasShot
    {
        get
        {
            return hasShot;
        }
    }

    private int bulletsLeftInSpray = 1;
    public float dangerEffectLength = 0.5f;

    /// <summary>
    /// Index this enemy answers to in PrepareShot; a value of 0 answers to every index.
    /// </summary>
    public int prepareShotIndex = -1;
    void Awake()
    {
		// The detail clip is added if missing and put on layer 1 so it plays over the base
		// animations. This needs an Animation component whenever the clip is set.
		if(shootDetailAnimation != null && animation[shootDetailAnimation.name] == null)
		{
			animation.AddClip(shootDetailAnimation, shootDetailAnimation.name);
		}

		if(shootDetailAnimation != null)
		{
			animation[shootDetailAnimation.name].layer = 1;
		}
        if (bulletSpawn == null)
        {
            bulletSpawn = gameObject.transform.FindChild("BulletSpawn");
            {
                if (bulletSpawn == null)
                {
                    Debug.LogError("CharlieShooting.Start() There is no locatator to spawn bullets.");
                }
            }
        }
 
        if (bulletPrefab == null)
        {
            bulletPrefab = Resources.Load("DefaultBullet") as GameObject;
        }
        if (target == null)
        {
            GameObject aimNode = GameObject.FindGameObjectWithTag("CharlieAimNode");
            if (aimNode != null)
            {
                target = aimNode;
            }
            else
            {
                Debug.LogError("CharlieShooting.Start() There is no target.");
            }
        }
        if (heroNode == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                heroNode = player;
            }
            else
            {
                Debug.LogError("CharlieShooting.Start() There is no heroNode.");
            }
        }
        if (camera == null)
        {
            camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
            if (camera == null)
            {
                Debug.LogError("CharlieShooting::Start() There is no camera set");
            }
        }
        dynamicBin = GameObject.FindWithTag("DynamicBin").transform;

        // Guards the 1 / bulletsPerSecond delay used between shots of a spray.
        if(bulletsPerSecond <= 0)
        {
            Debug.LogError("CharlieShooting.Start() bulletsPerSecond must be > 0.");
            bulletsPerSecond = 1;
        }
        
        // The integer overload of Random.Range excludes the upper bound: with 1 and 3 a spray has
        // 1 or 2 bullets, and equal bounds give exactly that number.
        bulletsLeftInSpray = Random.Range(minBulletsPerSpray, maxBulletsPerSpray);

        canDangerShoot = true;
        shotDelay = dangerEffectLength;
    }

    bool canDangerShoot = true;

    void PrepareShotInternal()
    {   
        if(!enabled)
            return;
        bool isDangerShot = IsDangerShot();
        // Only the first shot of a spray can be a random danger shot; canDangerShoot is restored
        // when the spray ends.
        canDangerShoot = false;
        // An off-screen shot schedules nothing but still uses up one bullet of the spray.
        // firstShotAlwaysDangerShot stays set until a shot is prepared on screen.
        if (IsOnScreen(dangerEffectSpawn.position))
        {
            firstShotAlwaysDangerShot = false;
            if (isDangerShot)
            {
                SpawnDangerShotWarning();
                Invoke("ShootDanger", shotDelay);
            }
            else
            {
                Invoke("ShootHarmless", shotDelay);
            }
        }

        bulletsLeftInSpray--;
        if (bulletsLeftInSpray > 0)
        {
            // Example with dangerEffectLength 0.5, bulletsPerSecond 2 and a 3 bullet spray: shots
            // fire at 0.5, 1.0 and 1.5 seconds, because after the first shot only the 0.5 second
            // interval remains.
            Invoke("PrepareShotInternal", shotDelay + 1 / bulletsPerSecond);
            shotDelay = 0;
        }
        else
        {
            bulletsLeftInSpray = Random.Range(minBulletsPerSpray, maxBulletsPerSpray);
            canDangerShoot = true;
            shotDelay = dangerEffectLength;
        }
    }

    void PrepareShot(int index)
    {
        if(prepareShotIndex != 0 && prepareShotIndex != index)
        {
            return; //ignore events for other indices
        }
        PrepareShotInternal();
    }

    bool IsOnScreen(Vector3 point)
    {
        Vector3 screenPosition = camera.WorldToViewportPoint(point);
        if(screenPosition.x < 0 ||
            screenPosition.x > 1 ||
            screenPosition.y < 0 ||
            screenPosition.y > 1)
        {
            return false;
        }
        return true;
    }

    bool IsDangerShot()
    {
        // dangerShotPercentage is a chance from 0 to 1, compared with Random.value. A forced first
        // danger shot bypasses both the chance and canDangerShoot, and a warning still in the
        // scene vetoes any danger shot.
        bool isDangerShot = (Random.value < dangerShotPercentage && canDangerShoot) || firstShotAlwaysDangerShot;
        if (dangerEffectInstance != null)
        {
            isDangerShot = false;
        }
        return isDangerShot;
    }

    void SpawnDangerShotWarning()
    {
        if(dangerEffectInstance != null)
        {
           Debug.LogError("Danger effect is still in use but a new one is about to be spawned");
           SafelyRemoveDangerEffect();
        }
        if (enabled && dangerEffect != null)
        {
            canDangerShoot = false;
            // The warning is parented to dangerEffectSpawn so it moves with the shooter until
            // ShootDanger hands it to a bullet.
            dangerEffectInstance = ObjectPoolManager.InstantiatePooled(dangerEffect, dangerEffectSpawn.position, Quaternion.identity);
            dangerEffectInstance.GetComponent<FollowXYZ>().enabled = false; //CharlieBullet will enable this
            dangerEffectInstance.transform.parent = dangerEffectSpawn;
            dangerEffectInstance.transform.localScale = Vector3.one;
        }
    }
    void ShootDanger()
    {
        // Conditions are checked again at fire time, because the shooter can leave the screen or
        // be disabled during the delay.
        if (enabled && IsOnScreen(dangerEffectSpawn.position) && dangerBulletPrefab != null)
        {
            if (muzzleFlashEffect != null)
            {
                GameObject flash = ObjectPoolManager.InstantiatePooled(muzzleFlashEffect, bulletSpawn.position, bulletSpawn.rotation);
                flash.transform.parent = bulletSpawn;
            }
            GameObject instance = SpawnBullet(dangerBulletPrefab, true);
            if (dangerEffectInstance != null)
            {
                // Ownership passes to the bullet: the warning moves under dynamicBin and the
                // reference is cleared, so the bullet's DestroyDangerEffect returns it to the
                // pool.
                dangerEffectInstance.transform.parent = dynamicBin;
                dangerEffectInstance.transform.localScale = Vector3.one;
                instance.GetComponent<CharlieBullet>().SetDangerEffect(dangerEffectInstance);
                dangerEffectInstance = null;
            }
            // The loop starts at 1 because the danger bullet is the first of the burst; the rest
            // are ordinary bullets.
            for (int i = 1; i < bulletsPerBurst; i++)
            {
                SpawnBullet(bulletPrefab, false);
            }
        }
        else if (dangerEffectInstance != null)
        {
            // If the danger shot is not fired, its warning is detached and returned to the pool.
            dangerEffectInstance.transform.parent = null;
            ObjectPoolManager.DestroyPooled(dangerEffectInstance);
            dangerEffectInstance = null;
        }
    }
    void ShootHarmless()
    {
        if (enabled && bulletPrefab != null)
        {
            if (muzzleFlashEffect != null)
            {
                GameObject flash = ObjectPoolManager.InstantiatePooled(muzzleFlashEffect, bulletSpawn.position, bulletSpawn.rotation);
                flash.transform.parent = bulletSpawn;
            }

            for (int i = 0; i < bulletsPerBurst; i++)
            {
                SpawnBullet(bulletPrefab, false);
            }
        }
    }

    GameObject SpawnBullet(GameObject bulletTemplate, bool dangerShot)
    {       
     		GameObject bulletInstance = ObjectPoolManager.InstantiatePooled(bulletTemplate, bulletSpawn.position, bulletSpawn.rotation);
        
       
           
            if (bulletInstance != null)
            {
                bulletInstance.transform.parent = dynamicBin;
                bulletInstance.transform.position = bulletSpawn.position;
                bulletInstance.SetActiveRecursively(true);
				
				
				
                Vector3 targetPosition = target.transform.position;
                if (!dangerShot)
                {
                    // Ordinary shots scatter around the target, evenly in x and z but only upward
                    // in y, from 0 to inaccuracy.y; danger shots aim exactly.
                    targetPosition += new Vector3(Random.Range(-inaccuracy.x, inaccuracy.x),
                                                   Random.Range(0, inaccuracy.y),
                                                   Random.Range(-inaccuracy.z, inaccuracy.z));
                }
                // ShootAt leads the target by the hero rigidbody's velocity, so heroNode must have
                // a rigidbody.
                bulletInstance.GetComponent<CharlieBullet>().ShootAt(targetPosition, heroNode.rigidbody.velocity);
                // ShootAt has already turned the bullet along its velocity, so this rolls it about
                // its flight direction by bulletSpawnRotation degrees.
                bulletInstance.transform.RotateAroundLocal(Vector3.forward, Mathf.Deg2Rad * bulletSpawnRotation);
            
               if(shootDetailAnimation != null)
               {
                    // Stopping first restarts the clip from the beginning for every bullet.
                    animation.Stop(shootDetailAnimation.name);
                    animation.Play(shootDetailAnimation.name);
               }
               hasShot = true;

            }
           

        return bulletInstance;
    }

    void SafelyRemoveDangerEffect()
    {
        if (dangerEffectInstance != null)
        {
            if (dangerEffectInstance.transform.parent == dangerEffectSpawn)
            {
                //this means that the danger effect hasnt been recycled by charlie bullet
                dangerEffectInstance.transform.parent = null;
            }
            // The effect goes back to the pool only while it is active; the reference is cleared
            // either way.
            if (dangerEffectInstance.active)
            {
                ObjectPoolManager.DestroyPooled(dangerEffectInstance);
            }
        }
        dangerEffectInstance = null;
    }
    
    void OnKill()
    {
        // Cancels every pending invoke on this component: prepared shots, scheduled shots and the
        // next spray step.
        CancelInvoke();
        if (dangerEffectInstance != null)
        {           
            SafelyRemoveDangerEffect();
            hadDangerEffect = true;
        }       
    }

    public bool IsShooting()
    {
        // True only while a later shot of the current spray is scheduled; a pending ShootDanger or
        // ShootHarmless on its own does not count.
        return IsInvoking("PrepareShotInternal");
    }
}
