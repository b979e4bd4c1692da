using UnityEngine;

/// <summary>
/// The monster's brain: each physics step it picks a target within aggroRange of its body and starts
/// every attack in its hierarchy that can attack.
/// </summary>
public class MonsterMind : MonoBehaviour
{
    public string autoTargetedTag = "";
    [Tooltip("Target the player instead of the nearest object tagged autoTargetedTag.")]
    public bool usePlayerTarget = true;
    public GameObject body;
    public GameObject target;
    public float aggroRange = 10;

    void FixedUpdate()
    {
        target = findTarget();
        if (target == null)
            return;

        foreach (var attack in GetComponentsInChildren<MonsterAttack>())
        {
            if (attack.CanAttack())
                attack.ChargeAndAttack();
        }
    }

    GameObject findTarget()
    {
        Vector2 from = body.transform.position;
        if (usePlayerTarget)
        {
            var player = PlatformerCharacter2D.player;
            if (player != null && Vector2.Distance(from, player.transform.position) <= aggroRange)
                return player.gameObject;
            return null;
        }

        GameObject closest = null;
        float closestDistance = aggroRange;
        foreach (var candidate in GameObject.FindGameObjectsWithTag(autoTargetedTag))
        {
            // Parts of this monster are never its own target.
            if (candidate.transform.root == transform.root)
                continue;
            float distance = Vector2.Distance(from, candidate.transform.position);
            if (distance <= closestDistance)
            {
                closest = candidate;
                closestDistance = distance;
            }
        }
        return closest;
    }
}
