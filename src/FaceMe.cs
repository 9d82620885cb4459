/*
 * In the editor, outside play mode, turns this object so that its forward axis points directly
 * away from target, and records the resulting distance. Setting setNow moves the object along that
 * line to setDistance once, after which the flag is cleared.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FaceMe : MonoBehaviour {
    public Transform target;
    public float distance = 50f;
    public bool setNow;
    public float setDistance = 50f;

    void Update()
    {
        if (!Application.isPlaying && target != null)
        {
            FaceTarget(setNow);
            setNow = false;
        }
    }

    public void FaceTarget(bool setDistanceNow)
    {


        Vector3 dif = transform.position - target.position;
        // Below 0.1 units the direction is unreliable, so both the rotation and the distance
        // update are skipped.
        if (dif.magnitude > 0.1f)
        {
            transform.LookAt(transform.position + (dif));
            if (setDistanceNow)
            {
                setDistanceNow = false;
                // For example, with a setDistance of 50 the object lands exactly 50 units from
                // target, in its current direction.
                transform.position = target.position + dif.normalized * setDistance;
            }

            distance = Vector3.Distance(transform.position, target.position);
        }
    }
}
