using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This frame's touches; on a platform without touch, the left mouse button as one touch while it is
/// held or released. Gathered by the first read of each frame and handed to the UI elements before it is
/// returned, so input a button used is already marked processed when gameplay scripts read it.
/// </summary>
public static class InputManager {
	private static List<InputData> data = new List<InputData>();
	private static int frame = -1;
	private static Vector3 lastMousePosition;
	private static float lastMouseTime;

	public static List<InputData> inputData {
		get {
			if (frame != Time.frameCount) {
				frame = Time.frameCount;
				Gather();
				UIElementManager.ProcessInput(data);
			}
			return data;
		}
	}

	private static void Gather() {
		data = new List<InputData>();
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			foreach (Touch touch in Input.touches) {
				InputData input = new InputData();
				input.fingerId = touch.fingerId;
				input.position = touch.position;
				input.phase = touch.phase;
				input.deltaTime = touch.deltaTime;
				input.valid = true;
				data.Add(input);
			}
			return;
		}
		if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
			InputData input = new InputData();
			input.position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				input.phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0)) {
				input.phase = TouchPhase.Ended;
			}
			else if (input.position != lastMousePosition) {
				input.phase = TouchPhase.Moved;
			}
			else {
				input.phase = TouchPhase.Stationary;
			}
			// Like a touch's deltaTime, real time since the last sample, so it keeps counting while paused.
			input.deltaTime = Time.realtimeSinceStartup - lastMouseTime;
			input.valid = true;
			data.Add(input);
		}
		lastMousePosition = Input.mousePosition;
		lastMouseTime = Time.realtimeSinceStartup;
	}
}
