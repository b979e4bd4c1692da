/*
 * Tests monster attacks in isolation. Monster<T> builds a MonsterMind at the origin that targets
 * "Enemy" on layer 9, with one gravity-free limb carrying attack T, a 0.09 charge time and a
 * feedback prefab. Target places a tagged Killable box collider on the x axis. Each test steps the
 * engine by frames or by seconds and checks charging, cooldown, damage, grabbing or the projectile
 * shot.
 */
using UnityEngine;
using Xunit;
using static UnityEngine.EngineHost;

public class CombatTests : GameTest
{
    // A monster at the origin that targets objects tagged "Enemy", with one limb carrying attack T.
    static T Monster<T>() where T : MonsterAttack
    {
        var mind = Make<MonsterMind>();
        // The mind uses its own object as the body.
        mind.body = mind.gameObject;
        mind.usePlayerTarget = false;
        mind.autoTargetedTag = "Enemy";
        mind.gameObject.layer = 9;
        var limb = new GameObject("Limb");
        limb.transform.SetParent(mind.transform, false);
        // Zero gravity keeps the limb from falling while the test steps.
        limb.AddComponent<Rigidbody2D>().gravityScale = 0;
        var attack = limb.AddComponent<T>();
        attack.chargeTime = 0.09f;
        attack.attackFeedbackPrefab = Prefab("Feedback");
        return attack;
    }

    static GameObject Target(float x, string tag = "Enemy")
    {
        var target = new GameObject("Target") { tag = tag };
        target.transform.position = new Vector3(x, 0, 0);
        target.AddComponent<BoxCollider2D>();
        target.AddComponent<Killable>();
        return target;
    }

    [Fact]
    public void MindChargesAtNearestTargetThenFeedbackFollowsAndCoolsDown()
    {
        var attack = Monster<MonsterAttack>();
        var mind = attack.GetComponentInParent<MonsterMind>();
        mind.aggroRange = 5;
        attack.tag = "Enemy";
        attack.attackFeedbackDuration = 0.2f;
        Target(6);
        Step();
        // The only target is 6 away, beyond the aggro range of 5, so no charge starts.
        Assert.False(attack.isCharging);
        Target(4);
        var near = Target(-3);
        Step(4);
        // The targets at 4 and -3 are both in range. The nearer one, 3 away, is chosen.
        Assert.Same(near, mind.target);
        Assert.True(attack.isCharging);
        // No feedback exists while charging.
        Assert.Null(GameObject.Find("Feedback(Clone)"));
        Step();
        // Once the charge ends, the cooldown reads 2.
        Assert.Equal((false, 2f), (attack.isCharging, attack.cooldownRemaining));
        attack.transform.position = new Vector3(1, 1, 0);
        Step();
        // The limb moves before the next step, and the feedback appears at the limb's position at
        // that step.
        Assert.Equal(new Vector3(1, 1, 0), GameObject.Find("Feedback(Clone)").transform.position);
        StepSeconds(0.2f);
        Assert.Null(GameObject.Find("Feedback(Clone)"));
        StepSeconds(1.5f);
        Assert.False(attack.isCharging || attack.CanAttack());
        StepSeconds(0.5f);
        // More than 2 seconds after the cooldown began, it reads above 1.5, so it has been started
        // again.
        Assert.True(attack.cooldownRemaining > 1.5f);
    }

    [Fact]
    public void PunchDamagesEachKillableInTriggerOnce()
    {
        StepSeconds(0.4f);
        var punch = Monster<PunchAttack>();
        punch.damage = 15;
        // The fist and the limb root are the limb's own body here.
        punch.puncher = punch.limbRoot = punch.GetComponent<Rigidbody2D>();
        punch.damageTrigger = punch.gameObject.AddComponent<BoxCollider2D>();
        punch.damageTrigger.isTrigger = true;
        var near = Target(0.5f).GetComponent<Killable>();
        var alsoNear = Target(-0.5f, "Item").GetComponent<Killable>();
        var far = Target(3).GetComponent<Killable>();
        StepSeconds(1);
        // Both near targets lose 15 exactly once over a full second, including the one tagged
        // "Item". The target at 3 is untouched.
        Assert.Equal((85, 85, 100), (near.hp, alsoNear.hp, far.hp));
    }

    [Fact]
    public void PunchHoldsForATargetOffItsAngleOrAFastFist()
    {
        var punch = Monster<PunchAttack>();
        punch.puncher = punch.GetComponent<Rigidbody2D>();
        punch.damageTrigger = punch.gameObject.AddComponent<BoxCollider2D>();
        (punch.limbRoot = new GameObject("Root").AddComponent<Rigidbody2D>()).gravityScale = 0;
        punch.limbRoot.transform.position = new Vector3(-1, 0, 0);
        Target(-2);
        Step(3);
        // A target at -2, behind the root, does not start a punch.
        Assert.False(punch.isCharging);
        Target(1.5f);
        punch.puncher.velocity = new Vector2(0, 5);
        Step();
        // The target at 1.5 is on the fist's side, but the fist moving at 5 upward holds the
        // charge back. At rest it charges.
        Assert.False(punch.isCharging);
        punch.puncher.velocity = Vector2.zero;
        Step();
        Assert.True(punch.isCharging);
    }

    [Fact]
    public void GrabHoldsThePlayerUntilGrabDurationOrReleaseRange()
    {
        PlatformerCharacter2D player = null;
        Build(() =>
        {
            var target = Target(1, "Player");
            target.layer = LayerMask.NameToLayer("Player");
            target.AddComponent<Rigidbody2D>().gravityScale = 0;
            player = target.AddComponent<PlatformerCharacter2D>();
            player.playerSound = target.AddComponent<AudioSource>();
            player.enabled = false;
        });
        var grab = Monster<GrabPlayerAttack>();
        // This monster targets the player instead of the "Enemy" tag.
        grab.GetComponentInParent<MonsterMind>().usePlayerTarget = true;
        grab.grabber = grab.GetComponent<Rigidbody2D>();
        grab.grabDuration = 0.1f;
        grab.cooldownMin = grab.cooldownMax = 0.5f;
        var hp = player.GetComponent<Killable>();

        Step(6);
        Assert.Equal(90, hp.hp);
        // The grab has done 10 damage and joins the limb to the player's body with a
        // DistanceJoint2D.
        Assert.Same(player.GetComponent<Rigidbody2D>(), grab.GetComponent<DistanceJoint2D>().connectedBody);
        Step(6);
        // Six more steps pass the 0.1 grab duration, and the hold ends.
        Assert.False(grab.isGrabbing);

        Step(20);
        Assert.True(grab.isCharging);
        player.transform.position = new Vector3(4, 0, 0);
        Step();
        // Moving the player to 4 cancels the charge and leaves no cooldown.
        Assert.Equal((false, 0f), (grab.isCharging, grab.cooldownRemaining));
        player.transform.position = new Vector3(1, 0, 0);
        Step(6);
        Assert.True(grab.isGrabbing);
        player.transform.position = new Vector3(4, 0, 0);
        Step();
        // Moving the player away again releases the new grab. Two grabs of 10 leave 80.
        Assert.False(grab.isGrabbing);
        Assert.Equal(80, hp.hp);
    }

    [Fact]
    public void ProjectileFiresOnMonsterLayerWithRecoilOnlyAtATarget()
    {
        var attack = Monster<MonsterProjectileAttack>();
        attack.projectileToSpawn = Prefab("Projectile");
        attack.projectileToSpawn.AddComponent<Rigidbody2D>().gravityScale = 0;
        Step();
        // With no target the attack cannot fire.
        Assert.False(attack.CanAttack());

        Target(5);
        Step(6);
        var fired = GameObject.Find("Projectile(Clone)");
        Assert.Equal(9, fired.layer);
        Assert.True(fired.GetComponent<Rigidbody2D>().velocity == new Vector2(-100, 0));
        // The projectile is on the monster's layer 9 and flies at (-100, 0). The limb gets the
        // opposite velocity as recoil.
        Assert.True(attack.GetComponent<Rigidbody2D>().velocity == new Vector2(100, 0));
    }
}
