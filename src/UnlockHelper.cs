using UnityEngine;
using UnityEngine.Analytics;

public class UnlockHelper : MonoBehaviour {
    //Double Jump
    public void TempUnlockDoubleJump()
    {
        if (PlatformerCharacter2D.player.numberOfJumpCharges < 2)
        {
            EnableDoubleJump(1);
        }
    }

    public void TempUnlockTeleport()
    {
        if (!PlatformerCharacter2D.player.GetComponent<MobileRunnerControls>().canTeleport)
        {
            EnableTeleport(1);
        }
    }

    public void TempUnlockShooting()
    {
        if (!PlatformerCharacter2D.player.GetComponent<MobileRunnerControls>().canShoot)
        {
            EnableShooting(1);
        }
    }
    
    public void EnableDoubleJump(int tier)
    {
        //1 or 2 charges.
        PlatformerCharacter2D.player.numberOfJumpCharges = 1 + tier;
    }

    //Teleport
    public void EnableTeleport(int tier)
    {
        PlatformerCharacter2D.player.GetComponent<MobileRunnerControls>().canTeleport = true;

        //teleport 0 is logged in spell collection.
        Spell spell0 = SpellCollection.instance.GetSpell(0);
        // Higher tiers give larger cooldown reductions on spell 0. Any other tier value leaves the
        // reduction unchanged.
        if (tier == 1)
        {
            spell0.cooldownReduction = 0f;
        }
        else if (tier == 2)
        {
            spell0.cooldownReduction = 50f;
        } else if (tier == 3)
        {
            spell0.cooldownReduction = 120f;
        }
    }

    //Shooting
    public void EnableShooting(int tier)
    {
        MobileRunnerControls mrc = PlatformerCharacter2D.player.GetComponent<MobileRunnerControls>();
       
        mrc.canShoot = true;


        // The spell index equals the tier; any other tier leaves the previous index.
        if (tier == 1)
        {
            mrc.shootWithSpellIndex = 1; //bad magic number b/c of dumb slider thing- first dash teleport comes at 0 so 1 is shoot
        } else if (tier == 2)
        {
            mrc.shootWithSpellIndex = 2; //bad magic number b/c of dumb slider thing- first dash teleport comes at 0 so 1 is shoot
        } else if (tier == 3)
        {
            mrc.shootWithSpellIndex = 3; //bad magic number b/c of dumb slider thing- first dash teleport comes at 0 so 1 is shoot
        }
    }

    public void UnlockUnlockable(Unlockable unlockable)
    {
        if (!unlockable.IsAvailable())
        {
            // SetTier(1) alone marks the unlockable as owned here; availability is not set
            // separately.
            unlockable.SetTier(1);
            AnalyticsEvent.TutorialComplete(unlockable.uniqueID);
        }
    }
}
