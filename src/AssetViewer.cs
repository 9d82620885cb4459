/*
 * Shows one child of this object at a time and cycles through them with the arrow keys or a
 * three-finger horizontal swipe. Start picks the visible child and sets currentIndex, which
 * NextAsset and PreviousAsset then use to hide the current child and show its neighbour, wrapping
 * at both ends.
 */
using UnityEngine;

public class AssetViewer : MonoBehaviour {
    public GameObject defaultAsset;
    private int currentIndex;

    private bool newTouch = true;

    void Start() {
        // found means the first active child is still being sought; a defaultAsset turns the
        // search off so every child is hidden before the default is shown.
        bool found = true;
        if (defaultAsset != null) {
            found = false;
        }
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            if (found && child.gameObject.active) {
                found = false;
                currentIndex = i;
            }
            else {
                child.gameObject.SetActiveRecursively(false);
            }
        }
        // With no defaultAsset and no active child, the first child is shown and currentIndex
        // stays at zero.
        if (found && transform.childCount > 0) {
            transform.GetChild(0).gameObject.SetActiveRecursively(true);
        }
        if (defaultAsset != null) {
            defaultAsset.SetActiveRecursively(true);
            int index = 0;
            // If defaultAsset is not a child, it is still activated but currentIndex is left as it
            // was.
            for (int i = 0; i < transform.childCount; i++) {
                Transform child = transform.GetChild(i);
                if (child.gameObject == defaultAsset) {
                    currentIndex = index;
                    break;
                }
                index++;
            }
        }
    }

    void NextAsset() {
        if (transform.childCount > currentIndex) {
            transform.GetChild(currentIndex).gameObject.SetActiveRecursively(false);
        }
        currentIndex++;
        // With three children, stepping forward from index 2 wraps to 0.
        if (currentIndex >= transform.childCount) {
            currentIndex = 0;
        }
        if (transform.childCount > currentIndex) {
            transform.GetChild(currentIndex).gameObject.SetActiveRecursively(true);
        }
    }

    void PreviousAsset() {
        if (transform.childCount > currentIndex) {
            transform.GetChild(currentIndex).gameObject.SetActiveRecursively(false);
        }
        currentIndex--;
        if (currentIndex < 0) {
            currentIndex = transform.childCount - 1;
        }
        if (transform.childCount > currentIndex) {
            transform.GetChild(currentIndex).gameObject.SetActiveRecursively(true);
        }
    }
    void Update() {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            PreviousAsset();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow)) {
            NextAsset();
        }
        // A swipe counts only if all three touches moved roughly along the first touch's delta; a
        // dot product below 0.3 with it rejects the gesture.
        if (Input.touches.Length == 3 && newTouch) {
            Vector3 dir = Input.touches[0].deltaPosition;
            bool nextOrPrev = true;
            for (int i = 0; i < Input.touches.Length; i++) {
                Touch touch = Input.touches[i];
                if (touch.phase != TouchPhase.Moved) {
                    nextOrPrev = false;
                }
                else if (Vector3.Dot(dir, touch.deltaPosition) < 0.3f) {
                    nextOrPrev = false;
                }
            }
            if (nextOrPrev) {
                // newTouch latches so one swipe steps once, and re-arms only after every finger
                // lifts.
                newTouch = false;
                // The sign of the first touch's horizontal movement chooses next or previous.
                bool next = Vector3.Dot(dir, Vector3.right) > 0;

                if (next) {
                    NextAsset();
                }
                else {
                    PreviousAsset();
                }
            }
        }
        if (Input.touches.Length == 0) {
            newTouch = true;
        }
    }
}
