/*
 * Base for monster attacks, run as a charge-then-strike cycle on the physics step. ChargeAndAttack
 * starts charging when idle and off cooldown; FixedUpdate counts the charge up and, at chargeTime,
 * starts a random cooldown and calls Attack, which subclasses extend. Optional prefabs show
 * charging and striking, follow the attacker, and are sized from feedbackRadius.
 */
using UnityEngine;

public class MonsterAttack : MonoBehaviour {

    // Public fields
    public float cooldownMin = 2;
    public float cooldownMax = 2;
    public float chargeTime = 1;
    public GameObject chargeFeedbackPrefab;
    public GameObject attackFeedbackPrefab;
    public float attackFeedbackDuration = 0.3f;
    public float feedbackRadius { get; private set; }

    // Private fields
    GameObject chargeFeedbackInstance;
    GameObject attackFeedbackInstance;

    // Readonly properties
    public float cooldownRemaining { get; private set; }
    public float chargedForSeconds { get; private set; }
    public bool isCharging { get; private set; }

    // Initialization
    public MonsterAttack()
    {
        // Radius stays 1 until SetFeedbackRadius changes it.
        feedbackRadius = 1;
    }

    // Unity overrides
    protected virtual void Start()
    {

    }

    protected virtual void FixedUpdate()
    {
        // Count down cooldown
        if (cooldownRemaining > 0)
        {
            cooldownRemaining -= Time.fixedDeltaTime;
            // Clamped so the remaining cooldown never goes below zero.
            if (cooldownRemaining < 0)
                cooldownRemaining = 0;
        }

        // Count up while charging
        if (isCharging)
        {
            chargedForSeconds += Time.fixedDeltaTime;
            updateFeedbackInstance();
            // With chargeTime 1 and a 0.02 step, the attack fires on about the 50th step.
            if (chargedForSeconds >= chargeTime)
            {
                chargedForSeconds = 0;
                isCharging = false;
                // Random.Range for floats may return either bound; with the defaults of 2 and 2
                // the cooldown is always 2 seconds.
                cooldownRemaining = Random.Range(cooldownMin, cooldownMax);
                destroyChargeFeedback();
                // State is reset before Attack runs, so an override sees isCharging false and the
                // cooldown already started.
                Attack();
            }
        }
    }

    // Utility methods
    public virtual void SetFeedbackRadius(float radius)
    {
        feedbackRadius = radius;
    }

    public virtual void ChargeAndAttack()
    {
        // Calls while charging or on cooldown are ignored.
        if (isCharging || cooldownRemaining > 0)
            return;
        isCharging = true;
        chargedForSeconds = 0;

        if (chargeFeedbackPrefab)
        {
            chargeFeedbackInstance = Instantiate(chargeFeedbackPrefab, transform.position, Quaternion.identity);
            var follow = chargeFeedbackInstance.AddComponent<FollowParent>();
            follow.parentTransform = transform;
            follow.offset_initial = Vector3.zero;

            var particles = chargeFeedbackInstance.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                var main = particles.main;
                // startSize is a diameter, hence twice the radius.
                main.startSize = feedbackRadius * 2;
            }
            updateFeedbackInstance();
        }
    }

    public void AbortCharging()
    {
        // Aborting starts no cooldown, so charging can begin again on the next call.
        if (isCharging)
        {
            isCharging = false;
            chargedForSeconds = 0;
            destroyChargeFeedback();
        }
    }

    // Attack code
    public virtual bool CanAttack()
    {
        // A disabled component never reports ready.
        if (!enabled)
            return false;
        return (cooldownRemaining <= 0 && !isCharging);
    }

    protected virtual void Attack()
    {
        // Show attack feedback
        if (attackFeedbackPrefab)
        {
            attackFeedbackInstance = Instantiate(attackFeedbackPrefab, transform.position, Quaternion.identity);
            var follow = attackFeedbackInstance.AddComponent<FollowParent>();
            follow.parentTransform = transform;
            follow.offset_initial = Vector3.zero;

            var particles = attackFeedbackInstance.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                var shape = particles.shape;
                shape.radius = feedbackRadius;
            }
        }

        // Scheduled even with no prefab; destroyAttackFeedback then finds nothing to remove.
        Invoke("destroyAttackFeedback", attackFeedbackDuration);
    }

    // Descendants may clean up extra objects here
    protected virtual void OnDestroy()
    {
        destroyChargeFeedback();
        destroyAttackFeedback();
    }

    // Utility methods for descendants:
    private void destroyChargeFeedback()
    {
        if (chargeFeedbackInstance)
        {
            Destroy(chargeFeedbackInstance);
            chargeFeedbackInstance = null;
        }
    }

    private void destroyAttackFeedback()
    {
        if (attackFeedbackInstance)
        {
            Destroy(attackFeedbackInstance);
            attackFeedbackInstance = null;
        }
    }

    private void updateFeedbackInstance()
    {
    }
}
