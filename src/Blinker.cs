/*
 * Initialise widens targets to include every renderer under each target. Update then copies
 * targetsEnabled onto every renderer each frame, writing only where the value differs. Disable
 * resets the animation bounds and returns this object to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class Blinker : MonoBehaviour {
	
	public Renderer[] targets;
	
	public bool targetsEnabled = true;

    public bool blinkChildren = true;

	public void Initialise()
	{
		List<Renderer> renderers = new List<Renderer>();
		
		// direct renderers on the targets
		for( int i = 0; i < targets.Length; ++i )
		{
			Renderer target = targets[i];

			if( target != null )
			{
				renderers.Add(target);
			}
		}

        // GetComponentsInChildren also returns the target itself, so each direct target appears
        // twice in the list. This is harmless, since Update only sets a flag.
        if (blinkChildren)
        {
            // Renderers on the object's children
            for (int i = 0; i < targets.Length; ++i)
            {
                Renderer target = targets[i];

                if (target != null)
                {
                    renderers.AddRange(target.gameObject.GetComponentsInChildren<Renderer>());
                }
            }
        }

        targets = renderers.ToArray();

        // Sets bounds of 10000 units per side, centred on the origin; Disable swaps them for
        // zero-size bounds.
        animation.localBounds = fakeBounds;

		// Applies targetsEnabled at once, so the renderers match it before the next frame.
		Update();
	}
	
	static Bounds fakeBounds = new Bounds(Vector3.zero, new Vector3(10000.0f, 10000.0f, 10000.0f));
	static Bounds noBounds = new Bounds(Vector3.zero, Vector3.zero);
	
	public void Update()
	{
		if( targets == null || targets.Length == 0 )
			return;
		
		for( int i = 0; i < targets.Length; ++i )
		{
			Renderer target = targets[i];
			
			if( target != null && target.enabled != targetsEnabled )
			{
				target.enabled = targetsEnabled;
			}
		}
	}
	
	public void Disable()
	{
		animation.localBounds = noBounds;
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
