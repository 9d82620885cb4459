using UnityEngine;

// Invoke a blink after some condition. Handles initialisation of blinkers.
public class BlinkerParameters : MonoBehaviour
{
	public AnimationClip animationClip;

    public Renderer[] targets = null;

	public bool blinkOnStart = false;

    public bool recycleAfterBlink = false;

    public bool multiBlink = false;

	public GameObject blinker = null;

    public bool pooled = true;
    
    private bool blinkingStarted = false;

    private GameObject dynamicBin = null;

    public bool startTargetsVisible = true;

	public enum BlinkEvent
	{
		Start,
		OnCollisionEnter,
		OnTimeout,
		OnShot,
		OnBlinkEvent
	}

    // Event required to start the blinker.
    public BlinkEvent startBlinkWhen = BlinkEvent.Start;

    // Timeout before blinking if startBlinkWhen is OnTimeout.
    public float timeout = 1.0f;

    private void Awake()
    {
		dynamicBin = GameObject.FindWithTag("DynamicBin");
    }
    
	void Start()
	{
		// Clears any timers left from an earlier use of this pooled object.
		CancelInvoke();

        blinkingStarted = false;

		if( blinker == null )
		{
			Debug.LogWarning(gameObject.name + " " + GetType().Name +".StartBlink(): no blinker set.");
			enabled = false;
		}

		// blinkOnStart only has effect when the start event is Start.
		if( blinkOnStart && startBlinkWhen == BlinkEvent.Start)
			StartBlink();

		if( startBlinkWhen == BlinkEvent.OnTimeout )
			Invoke("StartBlink", timeout);

        if( startTargetsVisible ) {
            // Throws if targets is null, since the array is never null-checked here.
            for (int i = 0; i < targets.Length; ++i)
            {
                Renderer target = targets[i];

                if (target != null && !target.enabled)
                    target.enabled = true;
            }
        }
	}

    // Event detected by the blink targets
	void OnBlinkEvent()
	{
		if( startBlinkWhen == BlinkEvent.OnBlinkEvent )
			StartBlink();
	}

    void OnLevelWasLoaded()
    {
        // A blink that would recycle this object is cut short on level load so the object is not
        // left behind.
        if (blinkingStarted && recycleAfterBlink)
        {
            CancelInvoke("Disable");
            Disable();
        }
    }

    // Detect START COLLISION event on the blink targets.
    void OnCollisionEnter(Collision collision)
	{
		if( startBlinkWhen == BlinkEvent.OnCollisionEnter )
			StartBlink();
	}

    // Detect RECEIVED DAMAGE event on the blink targets.
	void DamageHealth()
	{
		if( startBlinkWhen == BlinkEvent.OnShot )
			StartBlink();
	}

    /*
     * Play an animation, which moves every child by some amount. Return how long the blink lasts for.
	 */
    public float StartBlink()
	{
        // Only one blink is allowed unless multiBlink is set; blinkingStarted is set before the
        // checks, so a failed attempt also counts.
        if (!enabled || (blinkingStarted && !multiBlink))
            return 0.0f;

        blinkingStarted = true;
		
		if( targets.Length == 0 )
		{
			Debug.LogWarning("There are no targets in BlinkerParameters on " + gameObject.name + ".");
			return 0.0f;
		}
		
		if( blinker == null )
		{
			Debug.LogWarning(gameObject.name + " " + GetType().Name +".StartBlink(): no blinker set.");
			return 0.0f;
		}
		
		// Create a blinker, pass it a copy of the targets array. The targets array will, at some point in the future
		// hold a reference to an instance that no longer exists in the scene.
		GameObject blinkerInstance = ObjectPoolManager.InstantiatePooled(blinker, transform.position, transform.rotation);
		Blinker blinkerScript = blinkerInstance.GetComponent<Blinker>();

        // The Blinker is given the same array, not a copy, and Initialise then replaces its own
        // reference with a new one.
        blinkerScript.targets = targets;
		blinkerScript.Initialise();

        if (dynamicBin != null)
		    blinkerInstance.transform.parent = dynamicBin.transform;

		blinkerInstance.animation.Play(animationClip.name);
		
		float timeToDestroy = animationClip.length;
		// The blinker instance removes itself once the clip ends, and the owner recycles at the
		// same time if asked.
		blinkerScript.Invoke("Disable", timeToDestroy);

        if (recycleAfterBlink)
        {
            Invoke("Disable", timeToDestroy);
        }
		
		return timeToDestroy;
	}

    /// <summary>
    /// Unpooled objects are only deactivated so they can be reused in the scene.
    /// </summary>
    private void Disable()
    {
        if (pooled)
        {
            ObjectPoolManager.DestroyPooled(gameObject);
        }
        else
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
