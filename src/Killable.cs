using UnityEngine;

/// <summary>
/// Hit points of the player or of a monster part. A monster part that dies is removed; a monster whose
/// body dies is switched off whole and its Killables destroyed; the player stays in place for the death screen.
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
        if (mind == null)
            return;
        if (mind.body != gameObject)
        {
            Destroy(gameObject);
            return;
        }

        // The monster's object stays, switched off, for the quest conditions that hold it
        // (DeathCondition waits for its Killables to be destroyed while it still exists).
        var monster = mind.transform.root.gameObject;
        foreach (var killable in monster.GetComponentsInChildren<Killable>(true))
            Destroy(killable);
        monster.SetActive(false);
    }

    public void RestoreToMaxHP()
    {
        hp = maxHP;
    }
}
