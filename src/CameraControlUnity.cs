/*
 * Moves and rotates this object's transform from mouse or touch input once per frame in
 * LateUpdate. Each motion (yaw, pitch, roll, three translations and scroll) has its own
 * configuration object that decides whether it fires this frame. For the mouse, that means a held
 * button plus an exact set of modifier keys. For touch, it means an exact finger count plus a
 * matching detected gesture. Any finger on screen makes touch handling replace mouse handling for
 * that frame, and motions that fire together stack their effects.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Unity")]
public class CameraControlUnity : MonoBehaviour
{
    // Configurations
    public MouseControlConfiguration yaw = new MouseControlConfiguration { mouseButton = MouseButton.Right, sensitivity = 1.0f };
    public MouseControlConfiguration pitch = new MouseControlConfiguration { mouseButton = MouseButton.Right, sensitivity = 1.0f };
    /// <summary>
    /// None of these initializers set activate, so each motion stays off until it is enabled in the
    /// Inspector; roll keeps the default values MouseButton.Left and sensitivity 0, so it has no
    /// effect even when activated.
    /// </summary>
    public MouseControlConfiguration roll = new MouseControlConfiguration();
    public MouseControlConfiguration verticalTranslation = new MouseControlConfiguration { mouseButton = MouseButton.Middle, sensitivity = 2.0f };
    public MouseControlConfiguration horizontalTranslation = new MouseControlConfiguration { mouseButton = MouseButton.Middle, sensitivity = 2.0f };
    public MouseControlConfiguration depthTranslation = new MouseControlConfiguration { sensitivity = 2.0f };
    public MouseScrollConfiguration scroll = new MouseScrollConfiguration { sensitivity = 20.0f };
    public string mouseHorizontalAxisName = "Mouse X";
    public string mouseVerticalAxisName = "Mouse Y";
    public string scrollAxisName = "Mouse ScrollWheel";

    /// <summary>
    /// With these defaults a one-finger swipe drives yaw and pitch, a two-finger swipe drives both
    /// screen-plane translations, and a two-finger pinch drives depth; rollTouch keeps gesture
    /// Invalid and touchCount 0, which isActivated can never match.
    /// </summary>
    public TouchControlConfiguration yawTouch = new TouchControlConfiguration { gesture = GestureType.Swipe, touchCount = 1, sensitivity = 1.0f };
    public TouchControlConfiguration pitchTouch = new TouchControlConfiguration { gesture = GestureType.Swipe, touchCount = 1, sensitivity = 1.0f };
    public TouchControlConfiguration rollTouch = new TouchControlConfiguration();
    public TouchControlConfiguration verticalTranslationTouch = new TouchControlConfiguration { gesture = GestureType.Swipe, touchCount = 2, sensitivity = 1.0f};
    public TouchControlConfiguration horizontalTranslationTouch = new TouchControlConfiguration { gesture = GestureType.Swipe, touchCount = 2, sensitivity = 1.0f };
    public TouchControlConfiguration depthTranslationTouch = new TouchControlConfiguration { gesture = GestureType.Pinch, touchCount = 2, sensitivity = 1.0f };

    // Mouse update
    void MouseUpdate()
    {
        // Rotation
        if (yaw.isActivated())
        {
            float val = Input.GetAxis(mouseHorizontalAxisName) * yaw.sensitivity;
            // Yaw turns about the world up axis, so the horizon stays level; the Deg2Rad
            // conversion means the axis value times sensitivity acts as degrees.
            transform.RotateAround(Vector3.up, Mathf.Deg2Rad * val);
        }
        if (pitch.isActivated())
        {
            float val = Input.GetAxis(mouseVerticalAxisName) * pitch.sensitivity;
            // Rotate turns about the local X axis, and the sign is flipped so that moving the
            // mouse up tilts the view upward.
            transform.Rotate(-val, 0.0f, 0.0f);
        }
        if (roll.isActivated())
        {
            float val = Input.GetAxis(mouseHorizontalAxisName) * roll.sensitivity;
            transform.Rotate(0.0f, 0.0f, val);
        }

        // Translation
        if (verticalTranslation.isActivated())
        {
            float val = Input.GetAxis(mouseVerticalAxisName) * verticalTranslation.sensitivity;
            // Translate works in local space by default, so these moves follow the camera's
            // current orientation.
            transform.Translate(0.0f, val, 0.0f);
        }
        if (horizontalTranslation.isActivated())
        {
            float val = Input.GetAxis(mouseHorizontalAxisName) * horizontalTranslation.sensitivity;
            transform.Translate(val, 0.0f, 0.0f);
        }
        if (depthTranslation.isActivated())
        {
            float val = Input.GetAxis(mouseVerticalAxisName) * depthTranslation.sensitivity;
            transform.Translate(0.0f, 0.0f, val);
        }

        // Scroll
        if(scroll.isActivated())
        {
            // Scroll needs no mouse button; for example, an axis reading of 0.1 with sensitivity
            // 20 moves the camera 2 units along its local forward axis.
            float val = Input.GetAxis(scrollAxisName) * scroll.sensitivity;
            transform.Translate(0.0f, 0.0f, val);
        }
    }

    // Touch update
    GestureType CurrentGesture()
    {
        // No touches
        if (Input.touches.Length == 0)
        {
            return GestureType.Invalid;
        }


        // 1 touch
        if (Input.touches[0].phase == TouchPhase.Moved)
        {
            // Check the direction
            Vector3 initialDir = Input.touches[0].deltaPosition;
            // Every touch must be in the Moved phase, and its delta must have a dot product of at
            // least 0.3 with the first touch's delta. The first touch is dotted with itself, so a
            // first delta shorter than about 0.55 pixels fails on its own.
            bool validMove = true;

            // Check the move for all touches
            for(int i=0; i<Input.touches.Length; ++i)
            {
                Touch touch = Input.touches[i];
                if(touch.phase != TouchPhase.Moved)
                {
                    validMove = false;
                }
                else if (Vector3.Dot(initialDir, touch.deltaPosition) < 0.3f)
                {
                    validMove = false;
                }
            }

            if(validMove)
            {
                return GestureType.Swipe;
            }
        }

        // 2 touches
        if(Input.touches.Length == 2)
        {
            // Pinch
            Touch touch0 = Input.touches[0];
            Touch touch1 = Input.touches[1];

            // dir0 is the current vector between the fingers, and dir1 is last frame's vector,
            // rebuilt by subtracting each delta; comparing squared lengths orders them without a
            // square root, and Pinch results only when the current separation is shorter.
            Vector3 dir0 = touch1.position - touch0.position;
            Vector3 dir1 = (touch1.position - touch1.deltaPosition) - (touch0.position - touch0.deltaPosition);
                
            // Check if distance increased
            if (dir0.sqrMagnitude < dir1.sqrMagnitude)
            {
                return GestureType.Pinch;
            }
        }

        // Invalid gesture
        return GestureType.Invalid;
    }

    /// <summary>
    /// Classifies the frame into at most one gesture, trying swipe first and pinch only if no swipe
    /// qualified, then applies every touch configuration that matches it. touches[0] is read
    /// unconditionally, so callers must ensure a touch exists, as LateUpdate does.
    /// </summary>
    void TouchUpdate()
    {
        // Cheking the gesture
        GestureType gesture = GestureType.Invalid;

        // Move 
        Vector3 moveDir = Vector3.zero;

        // Zoom factor
        float zoomFactor = 0.0f;

        // Check move
        if (Input.touches[0].phase == TouchPhase.Moved)
        {
            // Check the direction
            Vector3 initialDir = Input.touches[0].deltaPosition;
            // Same swipe test as above, where the first finger's pixel delta becomes the move
            // direction; for example, deltas (3,0) and (2,1) pass with a dot of 6, while (3,0) and
            // (-1,4) fail with -3.
            bool validMove = true;

            // Check the move for all touches
            for (int i = 0; i < Input.touches.Length; ++i)
            {
                Touch touch = Input.touches[i];
                if (touch.phase != TouchPhase.Moved)
                {
                    validMove = false;
                }
                else if (Vector3.Dot(initialDir, touch.deltaPosition) < 0.3f)
                {
                    validMove = false;
                }
            }

            if (validMove)
            {
                gesture = GestureType.Swipe;
                moveDir = initialDir;
            }
        }

        // Check pinch
        if (Input.touches.Length == 2 && gesture == GestureType.Invalid)
        {
            // Pinch
            Touch touch0 = Input.touches[0];
            Touch touch1 = Input.touches[1];
            // The difference in magnitudes below is the change in finger separation since last
            // frame: positive when spreading and negative when closing. For example, 100 px apart
            // before and 110 now gives 10. Any non-zero change counts as a pinch.
            Vector2 dir0 = touch1.position - touch0.position;
            Vector2 dir1 = (touch1.position - touch1.deltaPosition) - (touch0.position - touch0.deltaPosition);

            // Check the difference in magnitude
            float diff = dir0.magnitude - dir1.magnitude;

            // Do something
            if(Mathf.Abs(diff) > 0.0f)
            {
                gesture = GestureType.Pinch;
                zoomFactor = diff;
            }
        }

        // Yaw
        if (yawTouch.isActivated(gesture))
        {
            // A swipe uses one component of the first finger's delta (dot with right picks x, dot
            // with up picks y), while a pinch uses the separation change, so any configuration
            // works with either gesture.
            float val = 0.0f;
            if(yawTouch.gesture == GestureType.Swipe)
            {
                val = Vector4.Dot(moveDir, Vector3.right) * yawTouch.sensitivity;
            }
            else if (yawTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * yawTouch.sensitivity;
            }
            transform.RotateAround(Vector3.up, Mathf.Deg2Rad * val);
        }

        // pitch
        if (pitchTouch.isActivated(gesture))
        {
            float val = 0.0f;
            if (pitchTouch.gesture == GestureType.Swipe)
            {
                val = Vector4.Dot(moveDir, Vector3.up) * pitchTouch.sensitivity;
            }
            else if (pitchTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * pitchTouch.sensitivity;
            }
            transform.Rotate(-val, 0.0f, 0.0f);
        }

        // roll
        if (rollTouch.isActivated(gesture))
        {
            float val = 0.0f;
            if (rollTouch.gesture == GestureType.Swipe)
            {
                val = Vector4.Dot(moveDir, Vector3.right) * rollTouch.sensitivity;
            }
            else if (rollTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * rollTouch.sensitivity;
            }
            transform.Rotate(0.0f, 0.0f, val);
        }

        // Vertical Translation
        if (verticalTranslationTouch.isActivated(gesture))
        {
            float val = 0.0f;
            if (verticalTranslationTouch.gesture == GestureType.Swipe)
            {
                val = Vector4.Dot(moveDir, Vector3.up) * verticalTranslationTouch.sensitivity;
            }
            else if (verticalTranslationTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * verticalTranslationTouch.sensitivity;
            }
            transform.Translate(0.0f, val, 0.0f);
        }

        // Horitzontal Translation
        if (horizontalTranslationTouch.isActivated(gesture))
        {
            float val = 0.0f;
            if (horizontalTranslationTouch.gesture == GestureType.Swipe)
            {
                val = Vector4.Dot(moveDir, Vector3.right) * horizontalTranslationTouch.sensitivity;
            }
            else if (horizontalTranslationTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * horizontalTranslationTouch.sensitivity;
            }
            transform.Translate(val, 0.0f, 0.0f);
        }

        // Depth Translation
        if (depthTranslationTouch.isActivated(gesture))
        {
            float val = 0.0f;
            if (depthTranslationTouch.gesture == GestureType.Swipe)
            {
                // Depth swipes use vertical finger motion, so dragging upward moves the camera
                // forward along its local Z.
                val = Vector4.Dot(moveDir, Vector3.up) * depthTranslationTouch.sensitivity;
            }
            else if (depthTranslationTouch.gesture == GestureType.Pinch)
            {
                val = zoomFactor * depthTranslationTouch.sensitivity;
            }
            transform.Translate(0.0f, 0.0f, val);
        }
    }

    void LateUpdate()
    {
        // Running in LateUpdate applies camera motion after other scripts' Update calls.
        if (Input.touches.Length > 0)
        {
            TouchUpdate();
        }
        else
        {
            MouseUpdate();
        }
    }

    public enum MouseButton
    {
        Left = 0,
        Right,
        Middle,
        None,
    };

    public enum GestureType
    {
        Invalid = 0,
        Swipe,      // 1 fingers
        Pinch,      // 2 Fingers
    };
    
    // Modifiers for keyboard
    [System.Serializable]
    public class Modifiers
    {
        public bool leftAlt;
        public bool leftControl;
        public bool leftShift;

        /// <summary>
        /// Each term is (!flag) XOR keyHeld, which is true exactly when the key's state equals the
        /// flag. For example, leftAlt false with Alt held gives true ^ true = false, so the control
        /// does not fire.
        /// </summary>
        public bool checkModifiers()
        {
            return (!leftAlt ^ Input.GetKey(KeyCode.LeftAlt) && 
                    !leftControl ^ Input.GetKey(KeyCode.LeftControl) && 
                    !leftShift ^ Input.GetKey(KeyCode.LeftShift) );
        }
    }

    // Mouse configuration
    [System.Serializable]
    public class MouseControlConfiguration
    {
        public bool activate;
        public MouseButton mouseButton;     // left, middle, right button of the mouse
        public Modifiers modifiers;         // additional simultaneous keys
        public float sensitivity;

        public bool isActivated()
        {
            return (activate && Input.GetMouseButton((int)mouseButton) && modifiers.checkModifiers());
        }
    }

    [System.Serializable]
    public class MouseScrollConfiguration
    {
        public bool activate;
        public Modifiers modifiers;         // additional simultaneous keys
        public float sensitivity;

        public bool isActivated()
        {
            return (activate && modifiers.checkModifiers());
        }
    }

    // Touch configuration
    [System.Serializable]
    public class TouchControlConfiguration
    {
        public bool activate;
        public GestureType gesture;
        public int touchCount;
        public float sensitivity;

        public bool isActivated(GestureType currentGesture)
        {
            // The finger count must match exactly, so a one-finger control ignores two-finger
            // frames even when a swipe is detected.
            return (activate && Input.touches.Length == touchCount && currentGesture != GestureType.Invalid && currentGesture == gesture);
        }
    }
}
