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
        // The picked loot object goes away, so the slot keeps its data on a Loot of its own, to drop it later.
        if (SpellLoot[slot] == null || SpellLoot[slot].gameObject != gameObject)
            SpellLoot[slot] = gameObject.AddComponent<Loot>();
        SpellLoot[slot].itemName = loot.itemName;
        SpellLoot[slot].flavourText = loot.flavourText;
        SpellLoot[slot].spell = loot.spell;
        SpellLoot[slot].icon = loot.icon;
    }
}
