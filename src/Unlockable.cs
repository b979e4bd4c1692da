/*
 * ScriptableObject asset for an upgradeable ability. Tier and availability are kept in
 * UnlockManager.instance, keyed by this asset, while the costs and the maximum tier live on the
 * asset itself. A tier of -1 is handled as not yet bought.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Unlockable", menuName = "CarryCastle/Unlockable")]
public class Unlockable : ScriptableObject {
    public string uniqueID; //for reference

    public bool IsAvailable()
    {
        return UnlockManager.instance.IsAbilityAvailable(this);
    }

    public int GetTier()
    {
        return UnlockManager.instance.GetAbilityTier(this);
    }

    public void SetTier(int tier)
    {
        // Only the upper bound is clamped: with the default maxTier, SetTier(5) stores 3.
        if (tier > maxTier)
        {
            tier = maxTier;
        }
        UnlockManager.instance.SetAbilityTier(this, tier);
    }
    
    public void SetAvailable(bool available)
    {
        UnlockManager.instance.SetAbilityAvailable(this, available);
    }

    public void UpgradeToNextTier(bool alsoMakeAvailable = true)
    {
        int currentTier = GetTier();

        // From -1 the asset is first made available. Because the local currentTier is still -1, it
        // is then stored at tier 0.
        if (currentTier < 0)
        {
            if (alsoMakeAvailable)
            {
                SetAvailable(true);
            }
            else
            {
                return;
            }
        }

        if (currentTier < maxTier)
        {
            SetTier(currentTier + 1);
        }
    }

    public int[] costPerTier = { 50, 200, 1000 };
    public int maxTier = 3;

    public int CostForNextTier()
    {
        int currentTier = GetTier();

        // A tier not yet bought costs the same as tier 0, which is costPerTier[0].
        if (currentTier == -1)
            currentTier = 0;

        // With the defaults, tiers -1 and 0 cost 50, tier 1 costs 200, tier 2 costs 1000, and tier
        // 3 returns 0.
        if (currentTier >= costPerTier.Length)
            return 0;

        return costPerTier[currentTier];
    }
}
