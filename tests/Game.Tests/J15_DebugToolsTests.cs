/*
 * Exercises the debug tools with keys, mouse axes and touches fed through Host. The asset viewer
 * shows one child at a time and steps with the arrow keys or a three-finger swipe, wrapping at
 * both ends. The level name label is blanked and hidden, and WarmShaders runs without logging an
 * error. The free and orbit cameras turn and move only for the inputs whose activate flag each
 * test sets.
 */
using UnityEngine;
using Xunit;

/// <summary>J15: the debug tools: asset viewer, level name label, shader warm-up, free and orbit cameras.</summary>
public class J15_DebugToolsTests : GameTest
{
	static Touch Finger(int id, TouchPhase phase, float x, float y, float dx = 0f, float dy = 0f)
	{
		return new Touch { fingerId = id, phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy) };
	}

	/// <summary>
	/// The key is down for one frame and up for the next, so the tool sees a single press.
	/// </summary>
	static void Press(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
		Host.Frame();
	}

	// Three fingers swiping the same way, held for two frames, then lifted.
	static void Swipe(float dx)
	{
		Host.SetTouches(Finger(0, TouchPhase.Moved, 300, 300, dx), Finger(1, TouchPhase.Moved, 400, 300, dx), Finger(2, TouchPhase.Moved, 500, 300, dx));
		// The fingers are held for two frames at 60 fps; the viewer steps once per swipe, not once
		// per frame.
		Host.Run(2f / 60f);
		Host.SetTouches();
		Host.Frame();
	}

	static GameObject[] Viewer(int count)
	{
		var viewer = Inactive("AssetViewer");
		var children = new GameObject[count];
		for (int i = 0; i < count; i++) children[i] = Inactive("Asset" + i, viewer.transform);
		// The children are active before the viewer wakes, and the viewer then leaves only the
		// first shown.
		foreach (var child in children) child.active = true;
		viewer.AddComponent<AssetViewer>();
		viewer.active = true;
		Host.Frame();
		return children;
	}

	/// <summary>
	/// Returns the index of the only active asset, or -1 if none; the assert fails if two are
	/// active.
	/// </summary>
	static int Shown(GameObject[] assets)
	{
		int shown = -1;
		for (int i = 0; i < assets.Length; i++) if (assets[i].active) { Assert.Equal(-1, shown); shown = i; }
		return shown;
	}

	[Fact]
	public void J15_DebugTools_AssetViewerStepsByKeysAndThreeFingerSwipes()
	{
		var assets = Viewer(3);
		Assert.Equal(0, Shown(assets));
		Press(KeyCode.RightArrow);
		Assert.Equal(1, Shown(assets));
		Swipe(12f);
		Assert.Equal(2, Shown(assets));
		// The swipe left goes back to 1, then the left arrow goes to 0.
		Swipe(-12f);
		Press(KeyCode.LeftArrow);
		Assert.Equal(0, Shown(assets));
	}

	[Fact]
	public void J15_DebugTools_AssetViewerWrapsAtBothEndsAndSkipsOddSwipes()
	{
		var assets = Viewer(3);
		// Left from the first asset wraps to the last (2), and right from the last wraps to 0.
		Press(KeyCode.LeftArrow);
		Assert.Equal(2, Shown(assets));
		Press(KeyCode.RightArrow);
		Assert.Equal(0, Shown(assets));
		// Two fingers, or a finger going the other way, is no swipe.
		Host.SetTouches(Finger(0, TouchPhase.Moved, 300, 300, 12f), Finger(1, TouchPhase.Moved, 400, 300, 12f));
		Host.Frame();
		Host.SetTouches(Finger(0, TouchPhase.Moved, 300, 300, 12f), Finger(1, TouchPhase.Moved, 400, 300, 12f), Finger(2, TouchPhase.Moved, 500, 300, -12f));
		Host.Frame();
		Assert.Equal(0, Shown(assets));
	}

	[Fact]
	public void J15_DebugTools_LevelNameHiddenInThisReleaseBuildAndShadersWarmed()
	{
		Host.Scenes = new[] { "Menu", "Jungle01" };
		var label = Inactive("LevelName");
		var text = label.AddComponent<TextMesh>();
		label.AddComponent<MeshRenderer>();
		text.text = "LEVEL: ";
		label.AddComponent<ShowLevelName>().textMesh = text;
		label.AddComponent<WarmShaders>();
		label.active = true;
		Host.Frame();
		Assert.Equal("", text.text);
		Assert.False(label.renderer.enabled);
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error"));
	}

	static Transform Camera<T>(Vector3 position, System.Action<T> setup) where T : MonoBehaviour
	{
		// The camera is tagged MainCamera, and the setup callback runs while the object is still
		// inactive, so the control wakes with its flags set.
		var cam = Inactive("Camera", null, "MainCamera");
		cam.transform.position = position;
		cam.AddComponent<Camera>();
		setup(cam.AddComponent<T>());
		cam.active = true;
		Host.Frame();
		return cam.transform;
	}

	[Fact]
	public void J15_DebugTools_FreeCameraTurnsWithTheRightMouseButtonAndSlidesWithTwoFingers()
	{
		var cam = Camera<CameraControlUnity>(Vector3.zero, c => { c.yaw.activate = true; c.horizontalTranslationTouch.activate = true; });
		// Mouse X alone turns nothing; only with the right button held do the 30 units turn the
		// camera 30 degrees.
		Host.SetAxis("Mouse X", 30f);
		Host.Frame();
		Assert.Equal(0f, cam.eulerAngles.y, 3);
		Host.SetMouseButton(1, true);
		Host.Frame();
		Assert.Equal(30f, cam.eulerAngles.y, 3);
		Host.SetMouseButton(1, false);

		// Two fingers sliding right move the camera along its own right axis (now turned 30 degrees).
		Host.SetTouches(Finger(0, TouchPhase.Moved, 300, 300, 4f), Finger(1, TouchPhase.Moved, 400, 300, 4f));
		Host.Frame();
		// After a 30 degree yaw the camera's right axis is (cos 30, 0, -sin 30), so 4 units along
		// it give x ≈ 3.464 and z = -2.
		Assert.Equal(4f * Mathf.Cos(30f * Mathf.Deg2Rad), cam.position.x, 3);
		Assert.Equal(-4f * Mathf.Sin(30f * Mathf.Deg2Rad), cam.position.z, 3);
	}

	[Fact]
	public void J15_DebugTools_OrbitCameraCirclesTheOriginAndPinchesCloser()
	{
		var cam = Camera<CameraControlOrbit>(new Vector3(0f, 0f, -10f), c => { c.yaw.activate = true; c.depthTranslationTouch.activate = true; c.depthTranslationTouch.sensitivity = 0.01f; });
		Host.SetMouseButton(1, true);
		Host.SetAxis("Mouse X", 90f);
		Host.Frame();
		// A 90 unit turn swings the camera a quarter circle around the origin, from (0, 0, -10) to
		// (-10, 0, 0), keeping its distance of 10.
		Assert.Equal(-10f, cam.position.x, 3);
		Assert.Equal(0f, cam.position.z, 3);
		Host.SetMouseButton(1, false);

		// Fingers 100 px apart spreading to 120: 20 px at 0.01 per px and per unit of distance moves 2 units closer.
		Host.SetTouches(Finger(0, TouchPhase.Moved, 290, 300, -10f), Finger(1, TouchPhase.Moved, 410, 300, 10f));
		Host.Frame();
		// 20 × 0.01 × 10 = 2 units closer, leaving a distance of 8, so x = -8.
		Assert.Equal(-8f, cam.position.x, 3);
	}

	[Fact]
	public void J15_DebugTools_OrbitCameraZoomsAFifthOfItsDistanceAtDefaultSensitivities()
	{
		var cam = Camera<CameraControlOrbit>(new Vector3(0f, 0f, -10f), c => { c.scroll.activate = c.depthTranslation.activate = c.depthTranslationTouch.activate = true; });
		// One notch of the wheel, a drag up with the left button, then fingers 100 px apart spreading to 120.
		Host.SetAxis("Mouse ScrollWheel", 0.1f);
		Host.Frame();
		Host.SetAxis("Mouse ScrollWheel", 0f);
		// Each input cuts the distance by a fifth, so z goes 10 → 8 → 6.4 → 5.12 behind the
		// origin.
		Assert.Equal(-8f, cam.position.z, 3);
		Host.SetMouseButton(0, true);
		Host.SetAxis("Mouse Y", 1f);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Assert.Equal(-6.4f, cam.position.z, 3);
		Host.SetTouches(Finger(0, TouchPhase.Moved, 290, 300, -10f), Finger(1, TouchPhase.Moved, 410, 300, 10f));
		Host.Frame();
		Assert.Equal(-5.12f, cam.position.z, 3);
	}
}
