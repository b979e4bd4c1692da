/*
 * Attack that fires a projectile from its own body when the parent MonsterMind has a target.
 */
using UnityEngine;

public class MonsterProjectileAttack : MonsterAttack
{

    public GameObject projectileToSpawn;

    Vector2 targetPosition
    {
        get
        {
            return GetComponentInParent<MonsterMind>().target.transform.position;
        }
    }

    public override bool CanAttack()
    {
        if (!base.CanAttack())
            return false;
        if (GetComponentInParent<MonsterMind>().target == null)
            return false;
        return true;
    }

    protected override void Attack()
    {
        base.Attack();
        var newProjectile = Instantiate(projectileToSpawn, GetComponent<Rigidbody2D>().position, Quaternion.identity);
        // The projectile shares the monster's layer.
        newProjectile.layer = GetComponentInParent<MonsterMind>().gameObject.layer;
        newProjectile.GetComponent<Rigidbody2D>().AddForce(-transform.right * forceStrength, ForceMode2D.Impulse);
        // The attacker gets the opposite impulse, along +right, as recoil.
        GetComponent<Rigidbody2D>().AddForce(-transform.right * -forceStrength, ForceMode2D.Impulse);
    }
    
    public float forceStrength = 100.0f;
}
