using UnityEngine;

/// <summary>
/// Hit points of the player or of a monster part. A monster part that dies is removed, and a monster
/// whose body dies is removed whole; the player stays in place for the death screen.
/// </summary>
public class Killable : MonoBehaviour
{
    public int maxHP = 100;
    public int hp;

    public bool dead { get; private set; }

    void Awake()
    {
        hp = maxHP;
    }

    public void Damage(int amount)
    {
        if (dead)
            return;
        hp -= amount;
        if (hp <= 0)
            Kill();
    }

    public void Kill()
    {
        if (dead)
            return;
        dead = true;
        hp = 0;

        var mind = GetComponentInParent<MonsterMind>();
        if (mind != null)
            Destroy(mind.body == gameObject ? mind.transform.root.gameObject : gameObject);
    }

    public void RestoreToMaxHP()
    {
        hp = maxHP;
    }
}
