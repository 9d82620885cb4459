/*
 * Gives a rigidbody a preset linear and angular velocity, either at Start or when the object is
 * killed. The velocities either overwrite the current motion or are added as impulses. The body
 * can also be turned to a fixed world rotation from Euler angles.
 */
using UnityEngine;

public class InitialVelocity : MonoBehaviour
{
    public enum SetVelocityWhen
    {
        Start = 0,
        OnKill,
    };

    public SetVelocityWhen setVelocityWhen;
    public Rigidbody rigidbodyNode;
    public Vector3 initialLinearVelocity = Vector3.zero;
    public Vector3 initialAngularVelocity = Vector3.zero;

    public bool additionalVelocity;

    public bool useInitialAngle = true;
    public Vector3 initialAngle = Vector3.zero;

    private void Start()
    {
        if (rigidbodyNode == null)
        {
            rigidbodyNode = rigidbody;
        }

        if (setVelocityWhen == SetVelocityWhen.Start)
        {
            SetVelocity();
        }
    }

    public void SetVelocity()
    {
        if (rigidbodyNode == null)
        {
            return;
        }

        // In impulse mode the linear change is the impulse divided by mass: mass 2 and an impulse
        // of (0, 10, 0) add (0, 5, 0) to the velocity.
        if (!additionalVelocity)
        {
            rigidbodyNode.velocity = initialLinearVelocity;
            rigidbodyNode.angularVelocity = initialAngularVelocity;
        }
        else
        {
            rigidbodyNode.AddForce(initialLinearVelocity, ForceMode.Impulse);
            rigidbodyNode.AddTorque(initialAngularVelocity, ForceMode.Impulse);
        }

        if (useInitialAngle)
        {
            Quaternion rot = Quaternion.identity;
            rot.eulerAngles = initialAngle;
            // Turns the body to the world rotation given by initialAngle, in degrees.
            rigidbodyNode.MoveRotation( rot);
        }
    }

    void OnKill()
    {
        if (setVelocityWhen == SetVelocityWhen.OnKill)
        {
            SetVelocity();
        }
    }
}
