using UnityEngine;

/// <summary>
/// The player's spell slots and the loot each spell came from. Slot 0 is teleport, the others shoot.
/// </summary>
public class SpellCollection : MonoBehaviour
{
    public static SpellCollection instance;

    public Spell[] spells = new Spell[4];
    public Loot[] SpellLoot = new Loot[4];

    void Awake()
    {
        instance = this;
    }

    public Spell GetSpell(int slot)
    {
        return slot >= 0 && slot < spells.Length ? spells[slot] : null;
    }

    public void SetSpell(int slot, Spell spell, Loot loot)
    {
        spells[slot] = spell;
        SpellLoot[slot] = loot;
    }
}
