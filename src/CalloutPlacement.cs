/*
 * At start, places this object in front of the look-at component's follow object. The distance
 * goes from 45 to 55 units, depending on the object's z position between minZ and maxZ.
 */
using UnityEngine;

public class CalloutPlacement : MonoBehaviour {
    public bool parentToCamera = false;
    public Vector3 offsetAfterCorrection = Vector3.zero;
	
    private LookAtXYZ lookAtComponent;
    private float minZ;
    private float maxZ = 70.0f;
    private float placementMin = 45.0f;
    private float placementMax = 55.0f;

	void Awake()
	{
        lookAtComponent = GetComponentInChildren<LookAtXYZ>();
	}
	
	void Start () {
        if (!enabled)
            return;

        // minZ is never assigned, so it stays 0. InverseLerp clamps, so z = 35 gives t = 0.5 and a
        // distance of 50; z ≤ 0 gives 45, and z ≥ 70 gives 55.
        float t = Mathf.InverseLerp(minZ, maxZ, transform.position.z);
	    // Runs the look-at component's Start directly, so its setup is done before followObject is
	    // read below.
	    lookAtComponent.Start();
		
		if (lookAtComponent.followObject != null)
		{ 
	        if (parentToCamera)
	            transform.parent = lookAtComponent.followObject;

	        lookAtComponent.LookAt();

	        // The direction is the look-at child's forward after LookAt, so the callout sits along
	        // that facing, shifted by offsetAfterCorrection.
	        transform.position = lookAtComponent.followObject.position + 
	            lookAtComponent.transform.forward * Mathf.Lerp(placementMin, placementMax, t) +
	            offsetAfterCorrection;
		}
    }
}
