/*
 * Handles a collectable: a PickedUp call or a DamageHealth message spawns pooled effects, hides
 * its renderers unless infinitePickups is set, runs the PickedUpSpecific hook, shows pickupMessage
 * and broadcasts OnPickedUp on its own GameObject. Awake caches the UI message display, the
 * player's Health and the DynamicBin object. The pickedUp flag blocks repeat pickups and lets
 * Disable switch the object off only after a real pickup.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour {
	
	public GameObject pickupEffect;
	public GameObject pickupEffect2;
	public string pickupMessage = string.Empty;
	public bool infinitePickups;
	public Renderer[] renderers;
	
	public Transform[] fakeScaleLayers;
	
	public LookAtXYZ lookAt;
	
	private InfoMessage infoMessage;
	private Health playerHealth;
	private GameObject dynamicBin;
	private bool pickedUp;
	
	protected virtual void Awake() {
		GameObject uiManager = GameObject.FindWithTag("UIManager");
		if (uiManager != null) {
			// Takes the first InfoMessage under the UI manager, inactive ones included.
			infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
		}
		
		GameObject player = GameObject.FindWithTag("Player");
		if (player != null) {
			playerHealth = player.GetComponent<Health>();
		}
		
		dynamicBin = GameObject.FindWithTag("DynamicBin");
	}
	
	void Start() {
		pickedUp = false;
		
		if (lookAt != null) {
			lookAt.LookAt();
		}
		
		// Moves each fake-scale layer to minus half the pickup's world z; with z = 10, every layer
		// sits at local z -5.
		float zOffset = -transform.position.z * 0.5f;
        for (int i = 0; i < fakeScaleLayers.Length; ++i) {
			
			Transform layer = fakeScaleLayers[i];
			layer.localPosition = new Vector3(layer.localPosition.x, layer.localPosition.y, zOffset);
			
		}
	}
	
	public virtual void PickedUp() {
		
		// Once pickedUp is set, later calls stop here, so a finite pickup plays its effects only
		// once.
		if (playerHealth.Alive() == false || pickedUp) {
			return;
		}
		
		if (pickupEffect != null) {
			GameObject pickupEffectInstance = ObjectPoolManager.InstantiatePooled(pickupEffect, transform.position, transform.rotation);
			if (dynamicBin != null) {
				// Effects are parented to the DynamicBin's parent, not to the bin itself.
				pickupEffectInstance.transform.parent = dynamicBin.transform.parent;
			}
		}
		
		if (pickupEffect2 != null) {
			GameObject pickupEffect2Instance = ObjectPoolManager.InstantiatePooled(pickupEffect2, transform.position, transform.rotation);
			if (dynamicBin != null) {
				pickupEffect2Instance.transform.parent = dynamicBin.transform.parent;
			}
		}
		
		// With infinitePickups the flag is never set, so every call repeats the effects and
		// Disable leaves the object active.
		if (!infinitePickups) {
			for (int i = 0; i < renderers.Length; ++i) {
				Renderer ren = renderers[i];
				if (ren != null) {
					ren.gameObject.active = false;
				}
			}
			pickedUp = true;
		}
		
		// Runs after the shared effects, before the message and before OnPickedUp is broadcast to
		// other components.
		PickedUpSpecific();
		
		if (infoMessage != null && pickupMessage != string.Empty) {
			infoMessage.Display(pickupMessage, true, false);
		}
		
		SendMessage("OnPickedUp", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void Disable() {
		if (pickedUp) {
			gameObject.SetActiveRecursively(false);
		}
	}
	
    protected virtual void PickedUpSpecific() {
		
	}

	/// <summary>
	/// A DamageHealth message takes the same pickup path as a direct call.
	/// </summary>
	private void DamageHealth() {
        PickedUp();
    }
}
