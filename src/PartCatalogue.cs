using UnityEngine;

/// <summary>
/// Every part the builder offers; an entry's index is its part number.
/// </summary>
public class PartCatalogue : ScriptableObject
{
    public PartCatalogueEntry[] entries;

    public PartCatalogueEntry getEntry(ushort partNumber)
    {
        return entries[partNumber];
    }

    public GameObject getBuildmodePrefab(ushort partNumber)
    {
        return getEntry(partNumber).buildmodePrefab;
    }

    public GameObject getIngamePrefab(ushort partNumber)
    {
        return getEntry(partNumber).ingamePrefab;
    }
}

[System.Serializable]
public class PartCatalogueEntry
{
    public GameObject buildmodePrefab;
    public GameObject ingamePrefab;
    public int buildCost;
    public int unlockCost;
    public bool disabled;

    /// <summary>
    /// Read from the in-game prefab, so the shown stats follow the part's tuning.
    /// </summary>
    public int HealthStat()
    {
        int health = 0;
        foreach (var killable in ingamePrefab.GetComponentsInChildren<Killable>(true))
            health += killable.maxHP;
        return health;
    }

    public int AttackStat()
    {
        int attack = 0;
        foreach (var punch in ingamePrefab.GetComponentsInChildren<PunchAttack>(true))
            attack += punch.damage;
        foreach (var grab in ingamePrefab.GetComponentsInChildren<GrabPlayerAttack>(true))
            attack += grab.damage;
        return attack;
    }
}
