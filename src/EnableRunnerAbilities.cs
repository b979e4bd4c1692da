/*
 * At start, reads the unlocked tiers of double jump, the first spell and teleport from
 * UnlockManager. Each ability with a tier above zero is enabled at that tier on the sibling
 * UnlockHelper.
 */
using UnityEngine;

[RequireComponent(typeof(UnlockHelper))]
public class EnableRunnerAbilities : MonoBehaviour
{

    private void Start()
    {
        UnlockHelper helper = GetComponent<UnlockHelper>();

        if (helper)
        {
            int tier = UnlockManager.instance.GetAbilityTier(UnlockManager.instance.doubleJump);
            if (tier > 0)
                helper.EnableDoubleJump(tier);

            tier = UnlockManager.instance.GetAbilityTier(UnlockManager.instance.firstSpell);
            if (tier > 0)
                helper.EnableShooting(tier);

            tier = UnlockManager.instance.GetAbilityTier(UnlockManager.instance.teleport);
            if (tier > 0)
                helper.EnableTeleport(tier);
        }
    }

}
