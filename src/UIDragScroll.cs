using UnityEngine;

/// <summary>
/// Moves its rigidbody along scrollAxis while dragged, keeps sliding with decaying velocity after
/// release, and clamps the local position to the scroll limits.
/// </summary>
public class UIDragScroll : MonoBehaviour {
	// The scroll will be completly contrained withing the rectangular cube formed by
	// the upperVisibleArea and lowerVisibleArea, and in local space
	public Vector3 upperVisibleArea = new Vector3(0, 0, 0);
	public Vector3 lowerVisibleArea = new Vector3(0, -20, 0);
	
	// These are the absolute scroll limits in local space of the content not the object for the point of view
	// of the point of view
	public Vector3 upperScrollLimit = new Vector3(0, 20, 0);
	public Vector3 lowerScrollLimit = new Vector3(0, 0, 0);
	
	// If lockToLimits is true then the object will be constrained by upper and lower limits
	// otherwise it will just be constrained by the scroll axis - so that it only scrolls in x, y or z directions
	public bool lockToLimits = true;
	
	// If true the extents of all the renderer's in the object this script is attached is calculated and used to set the scroll limits
	// when GenerateScrollLimit() is called.
	public bool dynamicExtents = true;
	
	public Vector3 scrollAxis = Vector3.up;
	public float scrollThreshold;
	
	public bool inerita = true;
	public float friction = .1f;
	
	// These are set per frame in Update()
	// the velocity is how fast the object will move and is set in OnInputMoved()
	private Vector3 velocity = Vector3.zero;
	private Vector3 lastVelocity = Vector3.zero;
	// localTravel is how far the drag in input has moved the object
	private Vector3 localTravel = Vector3.zero;
	
	private UIElementInputData lastInput = new UIElementInputData();

	 // Determines if dragging
	private bool scrolling;
	private Camera scrollCam;
	
	/// <summary>
	/// Only runs when dynamicExtents is true; otherwise the inspector limits stand. With no
	/// renderers both extents stay zero.
	/// </summary>
	public void GenerateScrollLimit() {
		if (dynamicExtents == false) {
			return;
		}
		// these are in the local space of the object the renderers are children of
		bool start = true;
		Vector3 extentsMax = Vector3.zero;
		Vector3 extentsMin = Vector3.zero;
		
		// get all the renderers
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>(true);
		
		// now look at all the renderers calculating the min and max extents
		foreach (Renderer renderer in renderers) {
			
			// the extents of this renderer rotated, scaled and offset by the renderes transfrom
			Vector3 rendererMaxExtents = renderer.transform.position - this.transform.position + renderer.bounds.extents;
			Vector3 rendererMinExtents = renderer.transform.position - this.transform.position - renderer.bounds.extents;
			
			// transform these back into the local space of the object we are in
			rendererMinExtents = this.transform.worldToLocalMatrix * rendererMinExtents;
			rendererMaxExtents = this.transform.worldToLocalMatrix * rendererMaxExtents;
			
			if (start) {
				extentsMax = rendererMaxExtents;
				extentsMin = rendererMinExtents;
				start = false;
			}
			else {
				//  merge min and max calculates this renderer with the max and min
				// of the whole bounding cube of all renderers
				extentsMax.x = Mathf.Max(extentsMax.x, rendererMaxExtents.x);
				extentsMax.y = Mathf.Max(extentsMax.y, rendererMaxExtents.y);
				extentsMax.z = Mathf.Max(extentsMax.z, rendererMaxExtents.z);
				
				extentsMin.x = Mathf.Min(extentsMin.x, rendererMinExtents.x);
				extentsMin.y = Mathf.Min(extentsMin.y, rendererMinExtents.y);
				extentsMin.z = Mathf.Min(extentsMin.z, rendererMinExtents.z);
			}
			
		}
		
		// An axis whose content already fits inside the visible area keeps both limits at zero, so
		// it cannot scroll on that axis.
		lowerScrollLimit = Vector3.zero;
		upperScrollLimit = Vector3.zero;
		
		// set the scroll limits
		if (extentsMin.x < lowerVisibleArea.x) {
			// Example: lowerVisibleArea.y = -20 and content reaching down to -50 gives an upper
			// limit of 30, lifting the bottom of the content to the visible edge.
			upperScrollLimit.x = lowerVisibleArea.x - extentsMin.x;
		}
		if (extentsMax.x > upperVisibleArea.x ){
			lowerScrollLimit.x = upperVisibleArea.x - extentsMax.x;
		}
		
		if (extentsMin.y < lowerVisibleArea.y) {
			upperScrollLimit.y = lowerVisibleArea.y - extentsMin.y;
		}
		if (extentsMax.y > upperVisibleArea.y ){
			lowerScrollLimit.y = upperVisibleArea.y - extentsMax.y;
		}
		
		if (extentsMin.z < lowerVisibleArea.z) {
			upperScrollLimit.z = lowerVisibleArea.z - extentsMin.z;
		}
		if (extentsMax.z > upperVisibleArea.z ){
			lowerScrollLimit.z = upperVisibleArea.z - extentsMax.z;
		}
	}
		
	void Update() {
		Vector3 travel = Vector3.zero;
		Vector3 localNewPosition;
		
		// If it has input, scroll.
		if(lastInput != null && lastInput.valid) {		
			travel = localTravel;
			localTravel = velocity = Vector3.zero;
		}
		else if(inerita) {
			// Example: friction 0.1 keeps 90% of the velocity each frame; after 10 frames about
			// 35% remains.
			travel = velocity * DeltaRealtime.deltaRealtime;
			Vector3 lastVel = velocity;
			velocity = velocity -(velocity * friction);
			// Stops the slide once friction would reverse or zero the direction, e.g. if friction
			// is 1 or more.
			if (Vector3.Dot(velocity, lastVel) <= 0f) {
				velocity = Vector3.zero;
			}
		}
		else {
			velocity = Vector3.zero;
		}
		
		// Get the local space transform position
		localNewPosition = transform.localPosition + travel;
		
		// we should lock the position within the limits
		if (lockToLimits == true) {
			// Only positive axis components are clamped; a negative scrollAxis component scrolls
			// without limits.
			if (scrollAxis.x > 0) {
				localNewPosition.x = Mathf.Clamp(localNewPosition.x, lowerScrollLimit.x, upperScrollLimit.x);
			}
			if (scrollAxis.y > 0) {
				localNewPosition.y = Mathf.Clamp(localNewPosition.y, lowerScrollLimit.y, upperScrollLimit.y);
			}
			if (scrollAxis.z > 0) {
				localNewPosition.z = Mathf.Clamp(localNewPosition.z, lowerScrollLimit.z, upperScrollLimit.z);
			}
		}
		
			// determine how much to translate the moving object
		Vector3 localDeltaTranslation = localNewPosition - transform.localPosition;

			// transform this into global space
		Vector3 worldDelta = transform.localToWorldMatrix * localDeltaTranslation;

			// determine the new positon
		Vector3 newPos = rigidbody.position + worldDelta;

			// move the rigidbody which the collider is attached
		rigidbody.MovePosition(newPos);
	}
	
	private void OnInputCanceled(UIElementInputData inputData) {
		
		if (enabled == false) {
			return;
		}
		
		lastInput = inputData;
		lastInput.valid = false;
		// Hand the last drag velocity to Update so inertia continues after release.
		velocity = lastVelocity;
		scrolling = false;
	}
	
	private void OnInputUp(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		lastInput = inputData;
		lastInput.valid = false;
		velocity = lastVelocity;
		scrolling = false;
	}
	
	private void OnInputDown(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		lastInput = inputData;
		scrollCam = inputData.cam;
		// A new press starts with no drag travel or velocity, so releasing it without moving does not fling.
		localTravel = lastVelocity = Vector3.zero;
	}
	
	private void OnInputStationary(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		lastInput = inputData;
		// Holding still zeroes all velocity, so releasing after a pause does not fling the
		// content.
		localTravel = lastVelocity = velocity = Vector3.zero;
		// Input is only claimed if a drag had already started.
		inputData.processed = scrolling;
	}
	
	private void OnInputMoved(UIElementInputData inputData) {
		if (enabled == false) {
			return;
		}
		if (inputData.cam != null) {
			scrollCam = inputData.cam;
		}
		// Needs a valid previous sample to measure travel; the first move after a press only
		// records the position.
		if(lastInput != null && lastInput.valid && scrollCam != null) {
		
			// get the last input and the input now as world points
			Vector3 lastUIWorld = lastInput.worldPoint;
			Vector3 currentUIWorld = inputData.worldPoint;
			
			// how much did it travel in local space?
			Vector3 localTravelUncorrected = currentUIWorld - lastUIWorld;
			localTravel = transform.worldToLocalMatrix * localTravelUncorrected;

			//	Constrain the travel to the scrollangle
			localTravel.x*=scrollAxis.x;
			localTravel.y*=scrollAxis.y;
			localTravel.z*=scrollAxis.z;
		
			// calculate the velocity for when the movement ends
			float timeFactor = 0;
			// A zero deltaTime gives zero velocity rather than dividing by zero.
			if (inputData.deltaTime > 0) {
				timeFactor = 1/inputData.deltaTime;
			}

			lastVelocity = velocity = localTravel * timeFactor;
		}
		scrolling = true;
		lastInput = inputData;
		inputData.processed = scrolling;
	}
	
}
