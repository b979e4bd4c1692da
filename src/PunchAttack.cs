/*
 * A limb punch: when the target is in range, roughly along the limb and the limb is slow enough,
 * it charges by pulling the puncher up against the limb root, then drives the puncher toward the
 * target with a spread-out impulse. For damageTimeWindow after the strike, targets overlapping
 * damageTrigger on the target's layer each take damage once. The component removes itself when no
 * MonsterMind is above it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PunchAttack : MonsterAttack {

    [Header("Punch Attack:")]
    [Header("When player comes into range, the limb will")]
    [Header("first lift up then slam towards the player")]
    public int damage = 10;
    public Collider2D damageTrigger;
    public Rigidbody2D puncher;
    public Rigidbody2D limbRoot;
    float damageTimeWindow = 0.3f;
    public float activationRange = 5;
    public bool useTriggerAsRange;
    public float impulseStrength = 210;
    public float impulseDuration = 0.09f;
    public float contractionStrength = 100;

    [Header("Optional counter-force")]
    [Header("To avoid flying towards target:")]
    [Tooltip("Works by adding a backwards force to the root when punching. 0 for no force. 1 for same strength as the forward force.")]
    public float rootBackwardsFactor = 0;

    [Tooltip("If the angle towards the player is more than this it won't attack")]
    public float maxAngleToAttack = 40;
    [Tooltip("If the limb moves faster than this it won't attack. Prevents flying away too fast.")]
    public float maxSpeedToAttack = 4;

    Vector2 targetPosition
    {
        get
        {
            return GetComponentInParent<MonsterMind>().target.transform.position;
        }
    }

    float remainingImpulse;
    /// <summary>
    /// Reusable buffer for OverlapCollider; entries are nulled after each read so a null marks the
    /// end of the next result.
    /// </summary>
    Collider2D[] overlapColliderResults = new Collider2D[500];
    Vector2 lockedTargetPosition;
    float lastAttackTime = 0;

    protected override void Start()
    {
        // Feedback lasts as long as damage can be dealt, and its radius is the trigger's full
        // width; extents.x of 0.5 gives 1.
        attackFeedbackDuration = damageTimeWindow;
        SetFeedbackRadius(damageTrigger.bounds.extents.x * 2);
    }

    public override bool CanAttack()
    {
        if (!base.CanAttack())
            return false;

        bool inRange = Vector2.Distance(puncher.position, targetPosition) < activationRange;

        // With useTriggerAsRange, range is the trigger width measured from this object; otherwise
        // activationRange measured from the puncher.
        if (useTriggerAsRange && Vector2.Distance(transform.position, targetPosition) >= feedbackRadius)
            return false;
        if (!useTriggerAsRange && !inRange)
            return false;

        Vector2 upPosition = puncher.position - limbRoot.position;
        Vector2 targetToPunch = targetPosition - puncher.position;
        // 0 degrees means the target lies straight on from the root through the puncher; 50
        // degrees against the default 40 blocks the attack.
        if (Vector2.Angle(upPosition, targetToPunch) > maxAngleToAttack)
            return false;
        if (puncher.velocity.magnitude > maxSpeedToAttack)
            return false;

        return true;
    }

    protected override void Attack()
    {
        base.Attack();
        float aveMass = (puncher.mass + limbRoot.mass) / 2;
        // Total punch impulse scales with the average of the two masses, e.g. 210 × 2 = 420 for
        // masses 1 and 3.
        remainingImpulse = impulseStrength * aveMass;
        lastAttackTime = Time.time;
        damageTrigger.enabled = true;
    }

    protected override void FixedUpdate()
    {
        if (GetComponentInParent<MonsterMind>() == null)
        {
            // Removes only this component.
            GameObject.Destroy(this);
            return;
        }
        if (GetComponentInParent<MonsterMind>().target == null)
        {
            // Without a target the whole step is skipped, base included, so cooldown and charge
            // timers pause.
            return;
        }

        base.FixedUpdate();

        // Push limb up while charging
        if (isCharging)
        {
            float aveMass = (puncher.mass + limbRoot.mass) / 2;
            // Equal and opposite forces, so the pair contracts without a net push.
            Vector2 addForce = Vector2.up * contractionStrength * aveMass;
            puncher.AddForce(addForce);
            limbRoot.AddForce(-addForce);
        }

        // Apply the punch
        if (remainingImpulse > 0)
        {
            float thisImpulse;
            if (impulseDuration < Time.fixedDeltaTime)
            {
                // A duration shorter than one step delivers the whole impulse at once.
                thisImpulse = remainingImpulse;
            }
            else
            {
                // Spreads the impulse over impulseDuration; with 210, a 0.02 step and 0.09, each
                // step gives about 46.7 times the average mass until remainingImpulse runs out.
                float stepImpulse = impulseStrength * (puncher.mass + limbRoot.mass) / 2 * Time.fixedDeltaTime / impulseDuration;
                thisImpulse = Mathf.Min(remainingImpulse, stepImpulse);
            }

            // Aims midway between the position locked at charge start and the target's current
            // position.
            Vector2 dir = (lockedTargetPosition - puncher.position).normalized;
            dir += (targetPosition - puncher.position).normalized;
            dir.Normalize();

            puncher.AddForce(dir * thisImpulse, ForceMode2D.Impulse);
            // An impulse like the punch, so rootBackwardsFactor 1 pushes back as hard as it.
            limbRoot.AddForce(-dir * thisImpulse * rootBackwardsFactor, ForceMode2D.Impulse);
            // With the example numbers the punch lasts five steps: four full ones and a last one
            // of about half.
            remainingImpulse -= thisImpulse;
        }

        // Check if time since last attack < release time window. If so deal damage.
        if (Time.time - lastAttackTime <= damageTimeWindow && damageTrigger.enabled)
        {
            ContactFilter2D contactFilter = new ContactFilter2D();
            contactFilter.layerMask = 1 << GetComponentInParent<MonsterMind>().target.layer;
            contactFilter.useLayerMask = true;
            int hitCount = damageTrigger.OverlapCollider(contactFilter, overlapColliderResults);
            if (hitCount > 0)
            {
                List<Killable> hit = new List<Killable>();
                for (int i = 0; i < overlapColliderResults.Length; i++)
                {
                    if (overlapColliderResults[i] == null) break;

                    Killable killable = overlapColliderResults[i].GetComponentInParent<Killable>();
                    // Several colliders of one Killable count as one hit.
                    if (killable != null && !hit.Contains(killable))
                    {
                        hit.Add(killable);
                    }
                    overlapColliderResults[i] = null;

                }
                foreach (Killable oneHit in hit)
                {
                    oneHit.Damage(damage);
                }
                // Disabling the trigger ends the window, so each punch damages at most once; a
                // miss keeps checking until damageTimeWindow ends.
                damageTrigger.enabled = false;
            }
        }
    }

    public override void ChargeAndAttack()
    {
        // Taken before the base checks, so even a call the base ignores updates the locked
        // position.
        lockedTargetPosition = targetPosition;
        base.ChargeAndAttack();
    }

}
