/*
 * Hides physics-step jumps by offsetting the target's local position. FixedUpdate stores minus one
 * step of rigidbody travel in local space, and Update blends it to zero across the step, halving
 * it at mid-step. rigidbodyNode must be assigned.
 */
using UnityEngine;

public class InterpolateMovement : MonoBehaviour
{
    public Transform target;
    public Rigidbody rigidbodyNode;

    private Vector3 localPositionBlend = Vector3.zero;

    void Start()
    {
        if (target == null)
        {
            target = transform;
        }
    }

    void Update()
    {
        target.localPosition = Vector3.Lerp(localPositionBlend, Vector3.zero, (Time.time - Time.fixedTime) / Time.fixedDeltaTime);
    }

    void FixedUpdate()
    {
        localPositionBlend = target.worldToLocalMatrix.MultiplyVector(-rigidbodyNode.velocity) * Time.fixedDeltaTime;
    }
}
