using UnityEngine;

/// <summary>
/// One touch of this frame, or the mouse standing in for one. A script that uses it sets processed,
/// so scripts reading it later in the frame leave it alone.
/// </summary>
public class InputData {
	/// <summary>
	/// The finger this touch belongs to, the same from its Began to its Ended; the mouse is finger 0.
	/// </summary>
	public int fingerId;
	public Vector3 position;
	public TouchPhase phase;
	public float deltaTime;
	public bool valid;
	public bool processed;

	public InputData() {
	}

	public InputData(InputData other) {
		fingerId = other.fingerId;
		position = other.position;
		phase = other.phase;
		deltaTime = other.deltaTime;
		valid = other.valid;
		processed = other.processed;
	}
}
