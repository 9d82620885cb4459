/*
 * Orbits the camera around the world origin and moves it along its own forward axis, using mouse
 * or touch input. Each LateUpdate uses touch handling when any finger is down, and mouse handling
 * otherwise. Yaw, pitch and depth each have their own configuration, which decides from buttons,
 * modifier keys, touch count and gesture whether that action runs. Start aims the camera at the
 * origin, and RotateAround turns the camera as it moves it, so it keeps facing the origin. Depth
 * steps are scaled by the distance to the origin.
 */
using UnityEngine;

///<summary>
/// This script rotates the camera around given pivot point depending from 
/// values of delta of mouse axes' values or touches' gestures.	
///</summary>
[AddComponentMenu("Camera-Control/Orbit")]
public class CameraControlOrbit : MonoBehaviour {
    public enum GestureType
    {
        Invalid=0,
        Swipe=1,
        Pinch=2
    };

    public enum MouseButton
    {
        Left=0,
        Right=1,
        Middle=2,
        None=3
    };

    [System.Serializable]
    public class Modifiers
    {
        public bool leftAlt = false;
        public bool leftControl = false;
        public bool leftShift = false;

        public bool checkModifiers() {
            // XOR is true when the setting and the key state differ. So each key must be held
            // exactly when its flag is set, and must not be held when it is clear.
            if (leftAlt ^ Input.GetKey(KeyCode.LeftAlt))
                return false;
            if (leftControl ^ Input.GetKey(KeyCode.LeftControl))
                return false;
            if (leftShift ^ Input.GetKey(KeyCode.LeftShift))
                return false;

            return true;
        }
    }

    [System.Serializable]
    public class MouseControlConfiguration
    {
        public bool activate = false;
        public MouseButton mouseButton;
        public Modifiers modifiers;
        public float sensitivity;

        public bool isActivated() {
            // The enum value is cast to the mouse button index, so Left, Right and Middle map to
            // 0, 1 and 2.
            return activate && Input.GetMouseButton((int)(mouseButton)) && modifiers.checkModifiers();
        }
    }

    [System.Serializable]
    public class MouseScrollConfiguration
    {
        public bool activate = false;
        public Modifiers modifiers;
        public float sensitivity;

        public bool isActivated() {
            return activate && modifiers.checkModifiers();
        }
    }

    [System.Serializable]
    public class TouchControlConfiguration
    {
        public bool activate;
        public GestureType gesture;
        public int touchCount;
        public float sensitivity;

        public bool isActivated(GestureType currentGesture) {
            // Runs only when the finger count matches exactly; a one-finger swipe setting ignores
            // a two-finger swipe.
            return activate && Input.touches.Length == touchCount && currentGesture != GestureType.Invalid
                   && currentGesture == gesture;
        }
    }

    ///<summary>
    /// The controller of camera yaw speed
    ///<summary>
    public MouseControlConfiguration yaw = new MouseControlConfiguration() {mouseButton = MouseButton.Right, sensitivity = 1};

    ///<summary>
    /// The controller of camera pitch speed
    ///<summary>
    public MouseControlConfiguration pitch = new MouseControlConfiguration() {mouseButton = MouseButton.Right, sensitivity = 1};

    ///<summary>
    /// The controller of camera translation speed
    ///<summary>
    public MouseControlConfiguration depthTranslation = new MouseControlConfiguration() {sensitivity = 0.2f};

    ///<summary>
    /// The axis name in input settings whose value will rotate the camera around given pivot point by Y (up) axis
    ///<summary>
    public string mouseHorizontalAxisName = "Mouse X";

    ///<summary>
    /// The axis name in input settings whose value will rotate the camera around given pivot point by X (right) axis
    ///<summary>
    public string mouseVerticalAxisName = "Mouse Y";

    public MouseScrollConfiguration scroll = new MouseScrollConfiguration() {sensitivity = 2};
    public string scrollAxisName = "Mouse ScrollWheel";

    public TouchControlConfiguration yawTouch = new TouchControlConfiguration() {gesture = GestureType.Swipe, touchCount = 1, sensitivity = 1};
    public TouchControlConfiguration pitchTouch = new TouchControlConfiguration() {gesture = GestureType.Swipe, touchCount = 1, sensitivity = 1};
    public TouchControlConfiguration depthTranslationTouch = new TouchControlConfiguration() {gesture = GestureType.Pinch, touchCount = 2, sensitivity = 0.01f};

    void MouseUpdate()
    {
        if (yaw.isActivated()) {
            // Axis values are per frame, so the yaw angle in degrees is the mouse delta times the
            // sensitivity.
            var yawAngle = Input.GetAxis(mouseHorizontalAxisName) * yaw.sensitivity;

            //assign to camera
            transform.RotateAround(Vector3.zero, Vector3.up, yawAngle);
        }
        if (pitch.isActivated()) {
            var pitchAngle = Input.GetAxis(mouseVerticalAxisName) * pitch.sensitivity;

            //assign to camera
            transform.RotateAround(Vector3.zero, transform.right, -pitchAngle);
        }
        if (depthTranslation.isActivated()) {
            // Driven by the vertical mouse axis, scaled by the distance to the origin. For
            // example, at distance 20 with axis 0.5 and sensitivity 0.2, the camera moves 2 units
            // forward.
            var offset = Input.GetAxis(mouseVerticalAxisName) * depthTranslation.sensitivity * transform.position.magnitude;

            transform.Translate(0, 0, offset);
        }
        if (scroll.isActivated()) {
            var offset = Input.GetAxis(scrollAxisName) * scroll.sensitivity * transform.position.magnitude;

            transform.Translate(0, 0, offset); 
        }
    }

    /// <summary>
    /// Same gesture test as TouchUpdate. Here pinch is reported only when the current finger gap is
    /// smaller than the gap one frame earlier.
    /// </summary>
    GestureType CurrentGesture()
    {
        if (Input.touches.Length == 0) {
            return GestureType.Invalid;
        }

        if (Input.touches[0].phase == TouchPhase.Moved) {
            Vector3 swipe = Input.touches[0].deltaPosition;

            bool validSwipe = true;
            foreach (var t in Input.touches) {
                if (t.phase != TouchPhase.Moved) {
                    validSwipe = false;
                } else if (Vector3.Dot(swipe, t.deltaPosition) < 0.3f) {
                    validSwipe = false;
                }
            }

            if (validSwipe) {
                return GestureType.Swipe;
            }
        }

        if (Input.touches.Length == 2) {
            Touch t0 = Input.touches[0];
            Touch t1 = Input.touches[1];
            // Despite the names, prev is the current gap between the fingers and curr is the gap
            // in the previous frame.
            Vector3 prev = t1.position - t0.position;
            Vector3 curr = (t1.position - t1.deltaPosition) - (t0.position - t0.deltaPosition);

            if (prev.sqrMagnitude < curr.sqrMagnitude) {
                return GestureType.Pinch;
            }
        }

        return GestureType.Invalid;
    }

    void TouchUpdate()
    {
        var gesture = GestureType.Invalid;
        Vector3 swipe = Vector3.zero;
        float pinch = 0;

        // Only called when at least one touch exists, so indexing touch 0 is within range.
        if (Input.touches[0].phase == TouchPhase.Moved) {
            swipe = Input.touches[0].deltaPosition;

            bool validSwipe = true;
            foreach (var t in Input.touches) {
                if (t.phase != TouchPhase.Moved) {
                    validSwipe = false;
                } else if (Vector3.Dot(swipe, t.deltaPosition) < 0.3f) {
                    validSwipe = false;
                }
            }

            if (validSwipe) {
                gesture = GestureType.Swipe;
            }
        }

        // A valid swipe takes precedence; a two-finger pinch is only checked when no swipe was
        // found.
        if (Input.touches.Length == 2 && gesture == GestureType.Invalid) {
            Touch t0 = Input.touches[0];
            Touch t1 = Input.touches[1];

            Vector3 prev = t1.position - t0.position;
            Vector3 curr = (t1.position - t1.deltaPosition) - (t0.position - t0.deltaPosition);

            // Current gap minus previous gap, so the value is positive when the fingers spread.
            // For example, a gap going from 100 to 120 gives 20.
            float delta = prev.magnitude - curr.magnitude;
            if (Mathf.Abs(delta) > 0f)
            {
                gesture = GestureType.Pinch;
                pinch = delta;
            }
        }

        if (yawTouch.isActivated(gesture))
        {
            float yawDelta = 0;
            if (yawTouch.gesture == GestureType.Swipe)
            {
                // The Vector3 arguments become Vector4 values with w at 0, so this is simply the
                // swipe's x component times the sensitivity.
                yawDelta = Vector4.Dot(swipe, Vector3.right) * yawTouch.sensitivity;
            }
            else if (yawTouch.gesture == GestureType.Pinch)
            {
                yawDelta = pinch * yawTouch.sensitivity;
            }

            transform.RotateAround(Vector3.zero, Vector3.up, yawDelta);
        }

        if (pitchTouch.isActivated(gesture)) {
            float pitchDelta = 0;
            if (pitchTouch.gesture == GestureType.Swipe)
            {
                // Vertical swipe distance in pixels, times the sensitivity, gives the pitch in
                // degrees.
                pitchDelta = Vector4.Dot(swipe, Vector3.up) * pitchTouch.sensitivity;
            }
            else if (pitchTouch.gesture == GestureType.Pinch)
            {
                pitchDelta = pinch * pitchTouch.sensitivity;
            }

            transform.RotateAround(Vector3.zero, transform.right, -pitchDelta);
        }

        if (depthTranslationTouch.isActivated(gesture)) {
            float depthDelta = 0;
            if (depthTranslationTouch.gesture == GestureType.Swipe)
            {
                depthDelta = Vector4.Dot(swipe, Vector3.up) * depthTranslationTouch.sensitivity * transform.position.magnitude;
            }
            else if (depthTranslationTouch.gesture == GestureType.Pinch)
            {
                // A spread of 20 with sensitivity 0.01, at distance 10 from the origin, moves the
                // camera 2 units forward toward the origin.
                depthDelta = pinch * depthTranslationTouch.sensitivity * transform.position.magnitude;
            }

            transform.Translate(0, 0, depthDelta);
        }
    }

    /// <summary>
    /// Aiming at the origin here is what keeps every later RotateAround and forward step centred on
    /// it.
    /// </summary>
    void Start()
    {
        //set the default position
        transform.LookAt(Vector3.zero);
    }

    void LateUpdate()
    {
        // Any touch, even a stationary one, switches off mouse handling for the frame.
        if (Input.touches.Length > 0) {
            TouchUpdate();
        } else {
            MouseUpdate();
        }
    }
}
