using UnityEngine;

/// <summary>
/// Tiers of the runner's unlockable abilities, kept in PlayerPrefs under each Unlockable's uniqueID.
/// Tier -1 means not acquired; an ability is available from tier 0 up.
/// </summary>
public class UnlockManager : MonoBehaviour
{
    public static UnlockManager instance;

    public Unlockable doubleJump;
    public Unlockable firstSpell;
    public Unlockable teleport;

    void Awake()
    {
        instance = this;
    }

    public int GetAbilityTier(Unlockable unlockable)
    {
        return PlayerPrefs.GetInt(unlockable.uniqueID, -1);
    }

    public void SetAbilityTier(Unlockable unlockable, int tier)
    {
        PlayerPrefs.SetInt(unlockable.uniqueID, tier);
    }

    public bool IsAbilityAvailable(Unlockable unlockable)
    {
        return GetAbilityTier(unlockable) >= 0;
    }

    public void SetAbilityAvailable(Unlockable unlockable, bool available)
    {
        if (available && !IsAbilityAvailable(unlockable))
            SetAbilityTier(unlockable, 0);
        else if (!available)
            SetAbilityTier(unlockable, -1);
    }
}
