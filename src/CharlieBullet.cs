/*
 * Drives one pooled enemy projectile from launch to removal. ShootAt picks a flight speed, leads
 * the target along x only, and derives a predicted flight time. That flight time paces the
 * optional path animation, the warning effect handed over through SetDangerEffect, the shrinking
 * follow smoothing and the warning beeps in Update. SetDangerEffect reads the flight time, so it
 * must be called after ShootAt. The bullet leaves through DestroyPooled when it hits something,
 * when its life timer runs out, or when DamageHealth is called with explodeOnShot set; a
 * deflectable bullet is instead knocked aside onto another collision layer.
 */
using UnityEngine;

public class CharlieBullet : Bullet
{
    public float speed = 1;
    public float lifeTime = 10;
    public float timeToPlayer = 1;
    public GameObject collisionEffect;
    public Transform effectSpawn;
    public Collider bulletCollider;
    private GameObject dangerEffect;
    private Animation dangerAnimation;
    private FollowXYZ dangerFollow;
    private float lifeTimer = 0;
    /// <summary>
    /// Reciprocal of predictedFlightTime, used to turn time left into a fraction of the flight;
    /// ShootAt updates it only for positive flight times.
    /// </summary>
    private float inversePredictedFlightTime = 1;
    private float predictedFlightTime = 0;
    private float predictedFlightTimeLeft;
    private Transform dynamicBin;
    public LayerMask bulletDeflectionLayer;
    private int deflectionLayer;
    public bool deflectable;
    public float deflectionTimer = 0.05f;
	public bool explodeOnShot;
    public GameObject deflectionCallout;
    private int defaultLayer;
    const float deflectionForce = 10;
    float deflectTime;

    public AnimationClip flightPathAnimation;
    public bool dieAtEndOfFlightTime;

    public Rigidbody rigidbodyNode;
    public Animation animationNode;


    public bool warningBeeps;
    public float warningBeepTimeDecay = 0.9f;
    private float beepDelay;
    private float minBeepTime = 0.1f;
    public float warningBeepTime = 0.5f;
    /// <summary>
    /// Static, so a beep from any bullet restarts the interval that every bullet measures against.
    /// </summary>
    private static float lastTimeWarningBeep = 0;
    private float adjustedSpeed;

    public float AdjustedSpeed { get { return adjustedSpeed; }}

    void Awake()
    {
        GameObject dBin = GameObject.FindWithTag("DynamicBin");
        if (dBin != null)
        {
            dynamicBin = dBin.transform;
        }

        // Only the first layer in the mask is used; with an empty mask deflectionLayer keeps its
        // default of 0.
        int[] layers = LayerMaskUtility.MaskToIndcies(bulletDeflectionLayer);
        if (layers != null && layers.Length > 0)
        {
            deflectionLayer = layers[0];
        }
        if (rigidbodyNode == null)
        {
            rigidbodyNode = rigidbody;
        }
        if (bulletCollider == null)
        {
            bulletCollider = GetComponentInChildren<Collider>();
        }
        // Remembered so DestroyPooled can undo a deflection's layer change before the object is
        // reused.
        defaultLayer = bulletCollider.gameObject.layer;
        if (animationNode == null)
        {
            animationNode = animation;
        }
        if (effectSpawn == null)
        {
            effectSpawn = transform;
        }
    }
    public override float GetSpeed()
    {
        return speed;
    }

    /// <summary>
    /// Extrapolates only along x: a target moving at (3, 5, 0) over 2 seconds is led by 6 units in
    /// x and not at all in y or z.
    /// </summary>
    Vector3 PredictedTargetPosition(float time, Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 predictedPosition = targetPosition;
        predictedPosition.x += targetVelocity.x * time;
        return predictedPosition;
    }

    public override void ShootAt(Vector3 targetPosition, Vector3 targetVelocity)
    {
        beepDelay = warningBeepTime;

        // The bullet cannot be deflected until deflectionTimer seconds after launch.
        deflectTime = Time.time + deflectionTimer;
        Vector3 diff = targetPosition - transform.position;
        // Speed is halfway between speed and the speed needed to cover the gap in timeToPlayer,
        // and it is never below speed. With speed 10, timeToPlayer 1 and a 30 unit gap, the needed
        // speed is 30 and adjustedSpeed is 20; with a 5 unit gap it stays 10.
        adjustedSpeed = speed + (Mathf.Max(speed, (diff / timeToPlayer).magnitude) - speed) * 0.5f; // allow bullets to pick their own speed if the default is too annoying
        // Flight time comes from the unled distance, 30 / 20 = 1.5 seconds in the example above.
        // It is then used both to lead the target and to pace the effects.
        predictedFlightTimeLeft = diff.magnitude / adjustedSpeed;
        predictedFlightTime = predictedFlightTimeLeft;

        targetPosition = PredictedTargetPosition(predictedFlightTime, targetPosition, targetVelocity);
             
		diff = targetPosition - transform.position;

		if(predictedFlightTime > 0)
        {
			inversePredictedFlightTime = 1.0f / predictedFlightTime;
		}

        // The direction points at the led position, but the speed stays adjustedSpeed, so the real
        // flight time can differ from predictedFlightTime.
        rigidbodyNode.velocity = (diff.normalized) * adjustedSpeed;
        transform.rotation = Quaternion.LookRotation(rigidbodyNode.velocity);
        rigidbodyNode.angularVelocity = Vector3.zero;

        // These are reset on every launch because the pooled object keeps the previous flight's
        // values.
        lifeTimer = lifeTime;
        rigidbodyNode.drag = 0;
        if (flightPathAnimation != null && animationNode != null)
        {
            animationNode.Stop();
            animationNode.Play(flightPathAnimation.name);
            // Playback is stretched so the whole path clip ends at the predicted arrival: a 3
            // second clip over a 1.5 second flight plays at speed 2.
            animationNode[flightPathAnimation.name].speed = flightPathAnimation.length / predictedFlightTime;
            animationNode.Sample();
        }

        // With dieAtEndOfFlightTime the bullet is removed at the predicted arrival, and Update
        // spawns the collision effect at that moment.
        if(dieAtEndOfFlightTime)
        {
            lifeTimer = predictedFlightTime;
        }
    }

    /// <summary>
    /// Takes over a warning effect from the shooter, makes it follow effectSpawn and times its clip
    /// to the flight; a null effect is ignored.
    /// </summary>
    public void SetDangerEffect(GameObject dangerEffect)
    {       
        if(dangerEffect == null)
        {
            return;
        }

        this.dangerEffect = dangerEffect;
        dangerFollow = dangerEffect.GetComponent<FollowXYZ>();
        dangerFollow.followObject = effectSpawn;
        dangerFollow.enabled = true;
        
        // A zero flight time leaves the follow unsmoothed; otherwise Update recalculates the
        // weight every frame.
        if(predictedFlightTime > 0)
        {
            dangerFollow.smoothingWeight = 0.05f;
        }
        else
        {
            dangerFollow.smoothingWeight = 0f;
        }

		dangerAnimation = dangerEffect.GetComponent<AnimationSetup>().animationComponent;
        if (predictedFlightTime > 0)
        {
            // Plays the rest of the clip over the flight: a 2 second clip already at 0.5 seconds,
            // with a 1.5 second flight, gets speed (2 - 0.5) / 1.5 = 1.
            dangerAnimation[dangerAnimation.clip.name].speed = 
                    (dangerAnimation.clip.length - dangerAnimation[dangerAnimation.clip.name].time) / predictedFlightTime;
        }
    }

    void Update()
    {
        lifeTimer -= Time.deltaTime;
        predictedFlightTimeLeft -= Time.deltaTime;

        // The smoothing weight falls linearly from 0.1 at launch to 0 at arrival; halfway through
        // a 2 second flight it is 0.05. Once the flight time is used up, the warning is removed.
        if (predictedFlightTimeLeft > 0 && dangerFollow != null)
        {
            dangerFollow.smoothingWeight = Mathf.Clamp(predictedFlightTimeLeft * inversePredictedFlightTime * 0.1f, 0, 1);
        }
        else if(predictedFlightTimeLeft <= 0)
        {
            DestroyDangerEffect();
        }
        if (lifeTimer <= 0)
        {
            if (dieAtEndOfFlightTime)
            {
                SpawnCollisionEffect();
            }
            DestroyPooled();
        }

        // The gap between beeps shrinks with the fraction of flight left, from warningBeepTime at
        // launch down to the 0.1 second floor of minBeepTime. The floor also holds after arrival,
        // when the fraction turns negative.
        if(warningBeeps && Time.time - lastTimeWarningBeep > Mathf.Max(minBeepTime, beepDelay * predictedFlightTimeLeft * inversePredictedFlightTime))
        {
            audio.Play();
            lastTimeWarningBeep = Time.time;
        }
    }

    void SpawnCollisionEffect()
    {
        if (collisionEffect != null)
        {
            // The effect is placed at effectSpawn, not at the contact point, and is parented to
            // the dynamic bin when one was found.
            GameObject collisionExplosion = ObjectPoolManager.InstantiatePooled(collisionEffect, effectSpawn.position, Quaternion.identity);
            if (dynamicBin != null)
            {
                collisionExplosion.transform.parent = dynamicBin;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Shootable.OnShotParameters parameters = new Shootable.OnShotParameters();
        // Hit data goes as an OnShot message to the collider that was struck, carrying the
        // bullet's travel direction, and the hit is excluded from accuracy counting.
        parameters.point = collision.contacts[0].point;
        parameters.direction = rigidbodyNode.velocity.normalized;
        parameters.damageType = Health.DamageType.Bullet;
        parameters.countAccuracy = false;
        collision.collider.SendMessage("OnShot", parameters, SendMessageOptions.DontRequireReceiver);

        SpawnCollisionEffect();
        DestroyPooled();
    }

    void DestroyDangerEffect()
    {
        if(dangerEffect != null)
        {
			if(dangerAnimation != null)
			{
				dangerAnimation[dangerAnimation.clip.name].speed = 1.0f;
			}
            ObjectPoolManager.DestroyPooled(dangerEffect);
            dangerEffect = null;
            dangerFollow = null;
        }
        
    }
    void DestroyPooled()
    {
        DestroyDangerEffect();
        // Restores any collider layer a deflection changed before the object goes back to the
        // pool.
        bulletCollider.gameObject.layer = defaultLayer;
        ObjectPoolManager.DestroyPooled(gameObject);       
    }
	
	/// <summary>
	/// explodeOnShot takes priority and removes the bullet at once. Otherwise a deflectable bullet
	/// past its grace time is knocked aside and stays in flight.
	/// </summary>
	public void DamageHealth()
	{
		if(explodeOnShot) 
		{
            SpawnCollisionEffect();
            SpawnDeflectionCallout();
            DestroyPooled();
        }
		else if(deflectable && deflectTime < Time.time)
		{

			Vector3 deflection = rigidbodyNode.velocity;
			float randSide = deflectionForce;
			// This is the integer overload of Random.Range, so the upward push is a whole number
			// from 4 to 9.
			float randUp = UnityEngine.Random.Range(4, 10);

			if(UnityEngine.Random.value > 0.5f)
			{
				randSide = -randSide;
			}

			// The sideways push is always 10 units along x, left or right with equal chance, and
			// it is added to the current velocity.
			deflection += new Vector3(randSide, randUp, 0);

			rigidbodyNode.velocity = deflection;
			transform.rotation = Quaternion.LookRotation(rigidbodyNode.velocity);
            // The collider moves to the deflection layer, which changes what the bullet can
            // collide with until DestroyPooled restores it.
            bulletCollider.gameObject.layer = deflectionLayer;
			SpawnDeflectionCallout();
		}	
	}

    void SpawnDeflectionCallout()
    {
        if (deflectionCallout != null)
        {
            GameObject objectGo = ObjectPoolManager.InstantiatePooled(deflectionCallout, effectSpawn.position, new Quaternion());
            objectGo.transform.parent = dynamicBin;
        }
    }
}
