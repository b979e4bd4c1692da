/*
 * Each physics step applies a damped, clamped torque that turns the body's right axis toward the
 * mouse.
 */
using UnityEngine;

public class SpearTowardsMouse : MonoBehaviour
{
    public float lookAtTorqueLimit = 200f;
    public float lookAtTorqueMultiplier = 20f;
    public float damping = 3f;
    Rigidbody2D body;
    SpringJoint2D joint;
    Transform tip;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        joint = GetComponent<SpringJoint2D>();

        tip = transform.Find("Tip");
    }

    void FixedUpdate()
    {
        Vector3 lookAt = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // The angle is measured from the connected body's position, not this object's, and is
        // positive when the mouse lies counterclockwise of transform.right.
        var angle = Vector2.SignedAngle(transform.right, lookAt - joint.connectedBody.transform.position);
        var relativeTorque = angle * lookAtTorqueMultiplier;

        relativeTorque -= body.angularVelocity * damping;

        // Either side within 15 degrees takes the reduced torque.
        if (Mathf.Abs(angle) < 15)
        {
            relativeTorque *= .4f;
        }

        // Scaling by inertia makes the limit bound angular acceleration rather than raw torque.
        body.AddTorque(Mathf.Clamp(relativeTorque, -lookAtTorqueLimit, lookAtTorqueLimit) * body.inertia);
    }
}
