using UnityEngine;

public class SpearHit : MonoBehaviour
{
    public float thrustCooldown = 0.7f;
    public float thrustSpeed = 5f;
    public float thrustRange = 0.7f;
    public Rigidbody2D vikingBody;

    private float ignoreImpulsesBelow = 20;   // impulses below this will be discarded (like small glancing hits)
    private float impulseMultiplier = 30;     // at impact, this impulse is multiplied by speed to get the actual impulse - try 1 to 100 process
    private float maxImpulseSwinging = 100;       // don't apply more than this impulse (bricksare probably 1-5 kg, if weapon is somewhat heavy then they break)
    private float maxImpulseThrusting = 100;       // don't apply more than this impulse (bricksare probably 1-5 kg, if weapon is somewhat heavy then they break)

    private SpringJoint2D joint;
    private float lastSpearJumpTime;
    private float lastThrustTime;
    private bool thrusting;
    private float thrustOffset;
    private Vector2 originalJointAnchor;

    void Start()
    {
        joint = GetComponent<SpringJoint2D>();
        originalJointAnchor = joint.anchor;
    }

    void Update()
    {
        if (Input.GetButton("Fire1") && Time.time - lastThrustTime > thrustCooldown)
        {
            lastThrustTime = Time.time;
            // The initial push is 70% of thrustSpeed along the spear's own right axis.
            GetComponent<Rigidbody2D>().velocity = transform.right * thrustSpeed * .7f;
            thrusting = true;
            thrustOffset = 0;
        }

        if (thrusting)
        {
            // thrustSpeed is reused as a signed direction: positive extends, negative retracts.
            thrustOffset += thrustSpeed * Time.deltaTime;

            // if reached end of range, move back
            if (thrustSpeed > 0 && thrustOffset >= thrustRange)
            {
                // Retracts at half speed; restored by doubling at the end, so the magnitude
                // returns to its starting value, e.g. 5 becomes -2.5 then 5.
                thrustSpeed = -thrustSpeed / 2;
            }

            // if moving back and reached 0, end it
            if (thrustSpeed < 0 && thrustOffset < 0)
            {
                thrusting = false;
                thrustOffset = 0;
                thrustSpeed = -thrustSpeed * 2;
            }
            // Shifting the spring anchor backwards makes the joint pull the spear forward by
            // thrustOffset.
            joint.anchor = originalJointAnchor - Vector2.right * thrustOffset;
        }

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        lastSpearJumpTime = Time.time;

        var maxImpulse = thrusting?maxImpulseThrusting:maxImpulseSwinging;

        // Relative speed times 30 minus 20, e.g. 2 units per second gives 40; speeds under about
        // 0.67 give nothing after clamping.
        float impulse = collision.contacts[0].relativeVelocity.magnitude * impulseMultiplier - ignoreImpulsesBelow;
        var clamped = Mathf.Clamp(impulse, 0, maxImpulse);
        // Clamped impulses of 1 or less are ignored.
        if (clamped > 1)
        {
            // Skips this spear's own body and kinematic bodies, which AddForce would not move.
            if (collision.rigidbody != null && collision.rigidbody.gameObject != this.gameObject && !collision.rigidbody.isKinematic)
            {
                // Pushes opposite the relative velocity, with the clamped impulse as magnitude.
                collision.rigidbody.AddForce(-collision.contacts[0].relativeVelocity.normalized * clamped, ForceMode2D.Impulse);
            }
        }
    }

}
