/*
 * Rotates target, which defaults to this transform, so that its forward axis points away from
 * followObject, or toward it when reverse is set. Axes whose x, y or z flag is false keep target's
 * current Euler angle. lookAtOn picks when LookAt runs: once at Start, every Update, every
 * LateUpdate, at Start and every Update, or on each enable and every Update. followObject can be
 * found by tag in Awake, and again in Start when intialiseOnStart is set. With LookAtWhenVisible,
 * the component is disabled in Start and toggled by renderer visibility, so per-frame aiming only
 * happens while visible.
 */
using UnityEngine;

// rotate an object on one axis so it is facing away from / to another object.. .usefull for destroyers facing ships, unit mounted 
// guns facing direction of fire
public class LookAtXYZ : MonoBehaviour
{

    public bool x = true, y = true, z = true;
    public enum LookAtOn
    {
        Start, Update, LateUpdate, StartUpdate, EnableUpdate
    }

    public LookAtOn lookAtOn = LookAtOn.Update;

    public bool LookAtWhenVisible = true;
    public Transform target;
    public Transform followObject;
    public string followObjectTag;
    public bool reverse;
    public bool intialiseOnStart;

    // ATTACH THIS TO THE MoveableObject, OR OBJECT YOU WANT TO BE LOOKING AT TARGET

    void Awake()
    {
        if (target == null)
            target = transform;

        // FindGameObjectWithTag throws UnityException for an undefined tag. That is caught and
        // logged, and any followObject already assigned is kept.
        if (followObjectTag != string.Empty)
        {
            try
            {
                GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
                if (go != null)
                    followObject = go.transform;
            }
            catch (UnityException)
            {
                Debug.LogError(GetType().Name + ".Awake(): followObjectTag " + followObjectTag + " does not exist.");
            }
        }

        // This also warns when followObjectTag is empty and followObject was assigned directly,
        // because its tag will not equal the empty string.
        if (followObject != null && followObject.gameObject.tag != followObjectTag)
        {
            Debug.LogWarning(GetType().Name + ".Awake(): followObjectTag: " + followObjectTag + " followObject.tag " + followObject.gameObject.tag + " do not match.");
        }
    }


    public void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so followObject from Awake is already in
        // place here.
        if (lookAtOn == LookAtOn.EnableUpdate)
        {
            LookAt();
        }
    }

    // Use this for initialization
    public void Start()
    {
        // Repeats the Awake lookup at Start time; the log messages still name Awake.
        if (intialiseOnStart == true)
        {
            if (target == null)
                target = transform;

            if (followObjectTag != string.Empty)
            {
                try
                {
                    GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
                    if (go != null)
                        followObject = go.transform;
                }
                catch (UnityException)
                {
                    Debug.LogError(GetType().Name + ".Awake(): followObjectTag " + followObjectTag + " does not exist.");
                }
            }

            if (followObject != null && followObject.gameObject.tag != followObjectTag)
            {
                Debug.LogWarning(GetType().Name + ".Awake(): followObjectTag: " + followObjectTag + " followObject.tag " + followObject.gameObject.tag + " do not match.");
            }
        }

        // Starts disabled until OnBecameVisible turns it on. The Start-time LookAt below still
        // runs.
        if (LookAtWhenVisible == true)
        {
            enabled = false;
        }

        if (lookAtOn == LookAtOn.StartUpdate || lookAtOn == LookAtOn.Start)
        {
            LookAt();
        }
    }

    void OnBecameInvisible()
    {
        if (LookAtWhenVisible == true)
        {
            enabled = false;
        }
    }

    void OnBecameVisible()
    {
        if (LookAtWhenVisible == true)
        {
            enabled = true;
        }
    }

    public void LookAt()
    {
        if (target == null || followObject == null)
            return;

        Vector3 relativePos = reverse == false ? target.position - followObject.position : followObject.position - target.position;

        // When the two positions coincide there is no direction to face, so the rotation is left
        // unchanged.
        if (relativePos.magnitude == 0)
            return;

        Quaternion finalRot = Quaternion.LookRotation(relativePos);
        Vector3 euler = finalRot.eulerAngles;

        // For example, with only y true, just the yaw turns toward the result while pitch and roll
        // keep target's current values, as for a turret on a flat mount.
        if (!x) euler.x = target.rotation.eulerAngles.x;
        if (!y) euler.y = target.rotation.eulerAngles.y;
        if (!z) euler.z = target.rotation.eulerAngles.z;

        finalRot.eulerAngles = euler;
        target.rotation = finalRot;
    }

    // Update is called once per frame
    void Update()
    {
        if (lookAtOn == LookAtOn.Update || lookAtOn == LookAtOn.StartUpdate || lookAtOn == LookAtOn.EnableUpdate)
        {
            LookAt();
        }
    }

    void LateUpdate()
    {
        if (lookAtOn == LookAtOn.LateUpdate)
        {
            LookAt();
        }
    }
}
