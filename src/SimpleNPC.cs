using UnityEngine;

/// <summary>
/// Walks by a constant force and turns back after a random interval, or while an enemy-layer
/// trigger overlaps it, whenever it walks towards that enemy.
/// </summary>
public class SimpleNPC : MonoBehaviour
{
    private bool fleeing = false;
    public ConstantForce2D force;
    public GameObject swapObject;
    public Vector3 swapAxis = new Vector3(1, 0, 0);
    public LayerMask enemyLayers;
    public float minSwapTime;
    public float maxSwapTime;
    private float currentTime;
    private float cooldown;
    private GameObject fleeFromObject;

    void Start()
    {
        cooldown = Random.Range(minSwapTime, maxSwapTime);
    }

    void FixedUpdate()
    {
        if (currentTime > cooldown && !fleeing)
        {
            // Turning back is a mirror of the visual plus a reversed force; swapAxis should hold
            // -1 on the flipped axis and 1 elsewhere, or the scale collapses or stops toggling.
            swapObject.transform.localScale = Vector3.Scale(swapObject.transform.localScale, swapAxis);
            force.force *= -1;
            currentTime = 0;
            cooldown = Random.Range(minSwapTime, maxSwapTime);
        }
        else if(fleeing)
        {
            var angle = Vector3.Angle(force.force, fleeFromObject.transform.position - transform.position);
            // Only while heading at the enemy, so one flip sends it away; currentTime is reset so
            // the wander timer restarts after fleeing.
            if(angle < 90)
            {
                swapObject.transform.localScale = Vector3.Scale(swapObject.transform.localScale, swapAxis);
                force.force *= -1;
                currentTime = 0;
            }
        }

        currentTime += Time.fixedDeltaTime;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // Layer index converted to a bit and tested against the mask.
        if((1 << collision.gameObject.layer & enemyLayers) != 0)
        {
            fleeing = true;
            fleeFromObject = collision.gameObject;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if ((1 << collision.gameObject.layer & enemyLayers) != 0)
        {
            // Any one enemy leaving clears fleeing, even if another enemy is still inside.
            fleeing = false;
        }
    }

}
