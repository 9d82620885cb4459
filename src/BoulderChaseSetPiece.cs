/*
 * Resets the boulder to its parent's origin, frozen, not rolling and silent, then replays this
 * object's default animation from the start.
 */
using UnityEngine;

public class BoulderChaseSetPiece : MonoBehaviour {
	public GameObject boulder;

	void Start () {
		boulder.transform.localPosition = Vector3.zero;
		boulder.rigidbody.isKinematic = true;
		boulder.GetComponent<BoulderRoll>().rolling = false;
		boulder.audio.Stop();
		// Stopping first makes Play restart the clip instead of continuing a run already in
		// progress.
		animation.Stop();
		animation.Play();
	}
}
