/*
 * Copies selected Euler axes of followObject's rotation onto target, which defaults to this
 * transform, and can add an offset measured at Start. followObject comes from the inspector;
 * otherwise it is searched for by tag, then by name under searchRoot or across the whole scene. In
 * play mode the rotation is applied in LateUpdate, after other scripts' Update calls have moved
 * the followed object. In the editor, with executeInEditMode set, Update repeats the lookup and
 * applies the rotation itself. Axes that are not followed keep the target's own values.
 */
using UnityEngine;

/// <summary>
/// Follow the rotation of something in the X, Y or Z axis or some combination thereof.
/// </summary>
[ExecuteInEditMode]
public class FollowRotationXYZ : MonoBehaviour
{
    public Transform target;
    public Transform followObject;

    public string followObjectTag;
    public string followObjectName;
    public Transform searchRoot;

    public bool x = true;
    public bool y = true;
    public bool z = true;

    public bool useOffset;
    private Vector3 offset;

    public bool executeInEditMode;
    public bool executeInGameMode = true;

    public Vector3 Offset
    {
        get { return offset; }
        set { offset = value; }
    }

    /// <summary>
    /// These setters switch axes at run time, and each change takes effect on the next application
    /// of the rotation.
    /// </summary>
    public void FollowX(bool follow)
    {
        x = follow;
    }
    public void FollowY(bool follow)
    {
        y = follow;
    }
    public void FollowZ(bool follow)
    {
        z = follow;
    }
    public void Follow(bool followX, bool followY, bool followZ)
    {
        x = followX;
        y = followY;
        z = followZ;
    }

    void Awake()
    {
        if (target == null)
        {
            target = transform;
        }

        // FindGameObjectWithTag throws for an undefined tag and returns null for an unused one,
        // which leaves followObject empty for the name search below.
        if (followObjectTag != string.Empty && followObject == null)
        {
            try
            {
                GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
                if (go != null)
                {
                    followObject = go.transform;
                }
            }
            catch (UnityException)
            {
                Debug.LogError(gameObject.name + " " + GetType().Name + ".Start(): " +
                    "followObjectTag " + followObjectTag + " does not exist.");
            }
            
        }
        // The name search runs only when no object was assigned and the tag search found nothing.
        // searchRoot limits it to that transform's descendants.
        if (followObjectName != string.Empty && followObject == null)
        {
            if (searchRoot != null)
            {
                followObject = searchRoot.FindChildRecursive(followObjectName);
            }
            else
            {
                GameObject go = GameObject.Find(followObjectName);
                if (go != null)
                {
                    followObject = go.transform;
                }
            }
        }
    }

    void Start()
    {
        if (followObject == null || target == null)
            return;

        // The offset is the per-axis Euler difference at Start. For example, a target yaw of 30
        // and a followed yaw of 10 give an offset of 20, which keeps that gap while following.
        offset = target.rotation.eulerAngles - followObject.rotation.eulerAngles;

        // The offset is measured before the component disables itself, so turning it back on later
        // reuses that value.
        if (!executeInGameMode && Application.isPlaying)
        {
            enabled = false;
        }
    }

    void LateUpdate()
    {
        if (followObject == null || target == null)
            return;

        // Outside play mode this path does nothing unless executeInEditMode is set. Edit-mode
        // following is handled by Update.
        if (!executeInEditMode && !Application.isPlaying)
            return;

        // Starting from the target's current angles leaves unfollowed axes unchanged. Angles read
        // back from eulerAngles lie between 0 and 360, so a sum such as 350 plus an offset of 20
        // gives 370, which is equivalent to 10.
        Vector3 rotationEuler = target.rotation.eulerAngles;

        if (x)
        {
            float newX = followObject.rotation.eulerAngles.x;
            if (useOffset)
            {
                newX += offset.x;
            }
            rotationEuler.x = newX;
        }
        if (y)
        {
            float newY = followObject.rotation.eulerAngles.y;

            if (useOffset)
            {
                newY += offset.y;
            }

            rotationEuler.y = newY;
        }
        if (z)
        {
            float newZ = followObject.rotation.eulerAngles.z;

            if (useOffset)
            {
                newZ += offset.z;
            }
            rotationEuler.z = newZ;
        }

        // The edited angles are rebuilt into a quaternion and assigned in one step.
        Quaternion rot = Quaternion.identity;
        rot.eulerAngles = rotationEuler;

        target.rotation = rot;
    }

    void Update()
    {
        // In the editor, the lookup is repeated every Update until it succeeds, so a target or
        // followed object assigned after Awake is still picked up.
        if (executeInEditMode && !Application.isPlaying)
        {
            if (target == null)
            {
                target = transform;
            }

            if (followObjectTag != string.Empty && followObject == null)
            {
                try
                {
                    GameObject go = GameObject.FindGameObjectWithTag(followObjectTag);
                    if (go != null)
                    {
                        followObject = go.transform;
                    }
                }
                catch (UnityException)
                {
                    Debug.LogError(GetType().Name + ".Update(): " +
                        "followObjectTag " + followObjectTag + " does not exist.");
                }

            }
            if (followObjectName != string.Empty && followObject == null)
            {

                if (searchRoot != null)
                {
                    followObject = searchRoot.FindChildRecursive(followObjectName);
                }
                else
                {

                    GameObject go = GameObject.Find(followObjectName);
                    if (go != null)
                    {
                        followObject = go.transform;
                    }
                }
            }

            // target was filled in above, so only followObject can still be missing at this point.
            if (followObject == null)
                return;

            Vector3 rotationEuler = target.rotation.eulerAngles;

            if (x)
            {
                float newX = followObject.rotation.eulerAngles.x;
                if (useOffset)
                {
                    newX += offset.x;
                }
                rotationEuler.x = newX;
            }
            if (y)
            {
                float newY = followObject.rotation.eulerAngles.y;

                if (useOffset)
                {
                    newY += offset.y;
                }

                rotationEuler.y = newY;
            }
            if (z)
            {
                float newZ = followObject.rotation.eulerAngles.z;

                if (useOffset)
                {
                    newZ += offset.z;
                }
                rotationEuler.z = newZ;
            }

            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = rotationEuler;

            target.rotation = rot;
            
        }
    }
}
