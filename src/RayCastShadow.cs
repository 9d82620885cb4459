/*
 * Each frame this sphere-casts straight down from a named node found once under the parent, and
 * places this shadow object on the surface it hits, facing along that surface's normal. When
 * nothing is hit within maxDistance, the shadow renderer is hidden.
 */
using UnityEngine;

public class RayCastShadow : MonoBehaviour
{
	private GameObject rayOriginNode;
	public LayerMask shadowHitLayers;
	public Renderer shadowRenderer;
	private Ray ray;
	public float distanceAboveGround = 0.1f;
	public string shadowRayOriginNodeName = "Hip";
	public float maxDistance = 10f;
	
	private void Awake(){
		ray = new Ray( Vector3.zero, Vector3.down );
		rayOriginNode = transform.parent.FindChildRecursive( shadowRayOriginNodeName ).gameObject;
	}
	
	private void Update() {
		if( rayOriginNode == null || shadowRenderer == null ){
			return;
		}
		
		// Ray cast
		ray.origin = rayOriginNode.transform.position;
		RaycastHit hit;
		bool hitSomething = Physics.SphereCast( ray, 0.1f, out hit, maxDistance, shadowHitLayers );
		
		if( !hitSomething ) {
			shadowRenderer.enabled = false;
			return;
		}
		shadowRenderer.enabled = true;
		// The lift along the normal keeps the shadow just above the surface, for example 0.1 units
		// with the default distanceAboveGround.
		transform.position = hit.point + hit.normal * distanceAboveGround;
		transform.LookAt( transform.position + hit.normal );
	}
}
