using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns each frame's input into calls on the UIElement under each touch, found by a ray from the
/// cameras that draw it (topmost camera first), and puts disabled elements on the "Disabled" layer.
/// Sits on the UI manager object, beside UIMenuManager: its Update reads the input every frame, so the
/// elements get it even when no other script reads InputManager.
/// </summary>
public class UIElementManager : MonoBehaviour {

	/// <summary>
	/// One finger on the screen: the element it is over, whether it went down there, and the elements
	/// that gave this touch up.
	/// </summary>
	private class Contact {
		public int fingerId;
		public UIElement element;
		public bool down;
		public List<UIElement> ignored = new List<UIElement>();
	}

	private static List<Contact> contacts = new List<Contact>();

	void Update() {
		// The first read in a frame gathers the input, which passes it through ProcessInput.
		List<InputData> input = InputManager.inputData;
	}

	/// <summary>
	/// Called by InputManager once a frame with the input it gathered. Input already processed is
	/// skipped; processed set by an element is copied back to the input.
	/// </summary>
	public static void ProcessInput(List<InputData> inputs) {
		List<Contact> held = new List<Contact>();
		foreach (InputData input in inputs) {
			Contact contact = Find(input.fingerId);
			if (contact == null) {
				contact = new Contact();
				contact.fingerId = input.fingerId;
				contacts.Add(contact);
			}
			if (input.phase != TouchPhase.Ended && input.phase != TouchPhase.Canceled) {
				held.Add(contact);
			}
			if (!input.processed) {
				Dispatch(contact, input);
			}
		}
		// Fingers that ended, or left without ending, are forgotten.
		for (int i = contacts.Count - 1; i >= 0; i--) {
			if (!held.Contains(contacts[i])) {
				Leave(contacts[i], new UIElementInputData());
				contacts.RemoveAt(i);
			}
		}
	}

	private static void Dispatch(Contact contact, InputData input) {
		UIElementInputData data;
		UIElement element = ElementAt(input, contact, out data);
		// A touch sliding onto another element leaves the old one and hovers over the new one.
		if (element != contact.element) {
			Leave(contact, data);
			contact.element = element;
			if (element != null && input.phase != TouchPhase.Began) {
				element.InputHoverBegin(data);
			}
		}
		if (element != null) {
			switch (input.phase) {
			case TouchPhase.Began:
				contact.down = true;
				element.InputDown(data);
				break;
			case TouchPhase.Moved:
				element.InputMoved(data);
				break;
			case TouchPhase.Stationary:
				element.InputStationary(data);
				break;
			case TouchPhase.Ended:
				// Released where it went down is a tap. Each step checks the element still holds
				// the touch: a listener may have disabled it.
				element.InputUp(data);
				if (contact.element == element && contact.down) {
					element.InputTapped(data);
				}
				if (contact.element == element) {
					element.InputHoverEnd(data);
				}
				contact.element = null;
				break;
			case TouchPhase.Canceled:
				element.InputCancel(data);
				contact.element = null;
				break;
			}
		}
		input.processed |= data.processed;
		
		// The element gave this touch up (IgnoreUIElement): it is cancelled and the element beneath
		// takes the touch as if pressed there.
		if (contact.element != null && contact.ignored.Contains(contact.element)) {
			Leave(contact, data);
			element = ElementAt(input, contact, out data);
			if (element != null) {
				contact.element = element;
				contact.down = true;
				element.InputDown(data);
				input.processed |= data.processed;
			}
		}
	}

	private static void Leave(Contact contact, UIElementInputData data) {
		if (contact.element != null) {
			if (contact.down) {
				contact.element.InputCancel(data);
			}
			else {
				contact.element.InputHoverEnd(data);
			}
		}
		contact.element = null;
		contact.down = false;
	}

	/// <summary>
	/// The nearest enabled element the touch's ray meets, through each camera's culling mask less the
	/// disabled layer, cameras of greater depth first; data carries that camera and the hit point.
	/// </summary>
	private static UIElement ElementAt(InputData input, Contact contact, out UIElementInputData data) {
		int mask = ~(1 << LayerMask.NameToLayer("Disabled"));
		Camera[] cameras = Camera.allCameras;
		System.Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
		foreach (Camera cam in cameras) {
			RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(input.position), cam.farClipPlane, cam.cullingMask & mask);
			System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach (RaycastHit hit in hits) {
				UIElement element = hit.collider.GetComponent<UIElement>();
				if (element != null && element.State != UIElement.UIElementState.Disabled && !contact.ignored.Contains(element)) {
					data = new UIElementInputData(input, cam, hit.point);
					return element;
				}
			}
		}
		data = new UIElementInputData(input, null, Vector3.zero);
		return null;
	}

	private static Contact Find(int fingerId) {
		foreach (Contact contact in contacts) {
			if (contact.fingerId == fingerId) {
				return contact;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the element on the "Disabled" layer through UIElement.Disable(int), which calls back here
	/// once disabled; then no touch holds it any more.
	/// </summary>
	public static void DisableUIElement(UIElement element) {
		if (element.State != UIElement.UIElementState.Disabled) {
			element.Disable(LayerMask.NameToLayer("Disabled"));
			return;
		}
		foreach (Contact contact in contacts) {
			if (contact.element == element) {
				contact.element = null;
				contact.down = false;
			}
		}
	}

	/// <summary>
	/// The element gives up this touch (a drag meant for a scroll behind it): after its handler returns
	/// it is cancelled, and the touch goes to the element beneath for as long as it lasts.
	/// </summary>
	public static void IgnoreUIElement(UIElement element, UIElementInputData input) {
		Contact contact = Find(input.fingerId);
		if (contact != null && !contact.ignored.Contains(element)) {
			contact.ignored.Add(element);
		}
	}
}
