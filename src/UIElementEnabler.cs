using UnityEngine;

/// <summary>
/// A trigger zone that enables its UI elements (an action button) while the hero is inside and tells
/// the hero's PlayerMovement, which sends a two-finger tap here and asks for help after standing still.
/// </summary>
public class UIElementEnabler : MonoBehaviour {
	public UIElement[] uiElements;
	
	/// <summary>
	/// Enabled by ShowHelp and disabled by HideHelp; may be left empty.
	/// </summary>
	public UIElement helpElement;
	
	private void OnTriggerEnter(Collider otherCollider) {
		for (int i = 0; i < uiElements.Length; i++) {
			uiElements[i].Enable();
		}
		otherCollider.gameObject.SendMessageUpwards("OnUIEnablerZoneEnter", this, SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnTriggerExit(Collider otherCollider) {
		Disable();
		otherCollider.gameObject.SendMessageUpwards("OnUIEnablerZoneExit", this, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Disables the elements and hides the help, as when the hero leaves the zone.
	/// </summary>
	public void Disable() {
		for (int i = 0; i < uiElements.Length; i++) {
			uiElements[i].Disable();
		}
		HideHelp();
	}
	
	/// <summary>
	/// The gesture stands for a tap on each element, so their buttons fire their tap listeners.
	/// </summary>
	public void GestureTrigger() {
		for (int i = 0; i < uiElements.Length; i++) {
			uiElements[i].InputTapped(new UIElementInputData());
		}
	}
	
	public void ShowHelp() {
		if (helpElement != null) {
			helpElement.Enable();
		}
	}
	
	public void HideHelp() {
		if (helpElement != null) {
			helpElement.Disable();
		}
	}
}
