/*
 * A monster attack that grabs the player: once charged in range, it damages the first player
 * collider within grabRange and ties the grabber to the player's body with a distance joint. Each
 * physics step it pulls the grabber toward the player while charging, and while holding drags the
 * player toward the limb root until grabDuration passes or the player is beyond releaseRange.
 */
using UnityEngine;

public class GrabPlayerAttack : MonsterAttack
{

    [Header("GrabPlayerAttack Settings")]
    public int damage = 10;

    public Rigidbody2D grabber = null;
    public float grabRange = 1.5f;
    public float grabDuration = 0.5f;
    public float releaseRange = 3f;
    [Tooltip("Pull the grabber towards the player while an attack is charging.")]
    public float pullForceWhileCharging;

    /// <summary>
    /// Created by Attack and destroyed by Release; isGrabbing also needs it to still have a
    /// connected body.
    /// </summary>
    DistanceJoint2D grabJoint = null;

    public bool isGrabbing
    {
        get
        {
            return grabber != null && grabJoint != null && grabJoint.connectedBody != null;
        }
    }

    float grabbedForSeconds = 0;

    Vector2 playerPosition
    {
        get
        {
            return PlatformerCharacter2D.player.transform.position;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Computed once per step and used both to abort a charge and to end a grab.
        bool releaseAttack = Vector2.Distance(grabber.position, playerPosition) > releaseRange;

        if (isCharging)
        {
            if (releaseAttack)
            {
                AbortCharging();
            }
            else
            {
                Vector2 toPlayer = (playerPosition - grabber.position);
                toPlayer.Normalize();
                grabber.AddForce(toPlayer * pullForceWhileCharging);
            }
        }
        if (isGrabbing)
        {
            grabbedForSeconds += Time.fixedDeltaTime;
            // Release resets the timer, so the next grab again lasts grabDuration.
            if (grabbedForSeconds > grabDuration || releaseAttack)
            {
                Release();
            }
            else
            {
                // Pull back on the limb
                Limb limb = GetComponentInParent<Limb>();
                if (limb != null)
                {
                    Vector2 playerToRoot = limb.root.position - playerPosition;
                    // The impulse grows with distance: a player 2 units from the root is pushed
                    // with magnitude 200 each step.
                    grabJoint.connectedBody.AddForce(playerToRoot * 100, ForceMode2D.Impulse);
                }
            }
        }
    }

    public override bool CanAttack()
    {
        if (!base.CanAttack()) return false;
        if (isGrabbing) return false;
        if (Vector2.Distance(grabber.position, playerPosition) >= grabRange) return false;
        return true;
    }

    protected override void Attack()
    {
        base.Attack();

        // A mask holding only the Player layer.
        var layerMask = 1 << LayerMask.NameToLayer("Player");
        var colliders = Physics2D.OverlapCircleAll(grabber.position, grabRange, layerMask);
        foreach (var col in colliders)
        {
            var player = col.GetComponent<PlatformerCharacter2D>();
            if (player != null)
            {
                // Damage goes to the Killable above the collider; the break below means at most
                // one player is grabbed per attack.
                col.GetComponentInParent<Killable>().Damage(damage);

                // Do the grabbing
                var grab = grabber.gameObject.AddComponent<DistanceJoint2D>();
                // maxDistanceOnly lets the player come closer but not move further than 0.01 from
                // the grabber.
                grab.maxDistanceOnly = true;
                grab.distance = 0.01f;
                grab.autoConfigureConnectedAnchor = true;
                grab.connectedAnchor = Vector3.zero;
                grab.connectedBody = player.GetComponent<Rigidbody2D>();
                grabJoint = grab;
                break;
            }
        }
    }

    protected void Release()
    {
        grabbedForSeconds = 0;
        if (grabJoint)
        {
            Destroy(grabJoint);
        }
    }

    void OnDrawGizmos()
    {
        if (grabJoint)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(grabber.position, 0.5f);
        }
        if (isCharging)
        {
            Gizmos.color = Color.grey;
            Gizmos.DrawSphere(grabber.position, 0.4f);
        }
    }
}
