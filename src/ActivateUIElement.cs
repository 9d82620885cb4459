/*
 * Shows a UIElement either at Start or after a countdown in game time or DeltaRealtime time, and
 * keeps it disabled until then.
 */
using UnityEngine;

public class ActivateUIElement : MonoBehaviour {
    public bool activateAtStart;
    public UIElement uiElement;
    public float delay = 1.0f;
    public bool useGameTime;
    private bool complete;

    void Awake() {
        if (uiElement == null) {
            uiElement = GetComponent<UIElement>();
        }
        // Without a UIElement here or on this object, the component disables itself so Start and
        // Update never use a null element.
        if (uiElement == null) {
            enabled = false;
        }
    }
	
    void Start() {
        complete = false;
        if (activateAtStart) {
            uiElement.Enable();
            complete = true;
        }
        else {
            uiElement.Disable();
        }
    }

    void Update() {
        if (complete) {
            return;
        }
        if (useGameTime) {
            // The countdown consumes delay in place, so it does not restart.
            delay -= Time.deltaTime;
        }
        else {
            delay -= DeltaRealtime.deltaRealtime;
        }
        if (delay <= 0.0f) {
            uiElement.Enable();
            complete = true;
        }
    }
}
