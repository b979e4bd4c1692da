/*
 * Tests the game's economy. Coins are paid, shown and kept by UserContainer, which also unlocks
 * parts. Mana ticks in and is spent through ManaPool. A player spawner spends mana and starts an
 * AI spawner that builds enemy monsters from strings. Design is the smallest full monster and
 * costs 50.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class EconomyTests : GameTest
{
    // A body with an arm snapped onto its socket: 30 + 20 to build.
    const string Design = "0 0|0,0;1,0|0,1,0";

    [Fact]
    public void UserContainerPaysShowsKeepsCoinsAndUnlocksOnce()
    {
        var scene = BuilderScene.Create(100);
        Step();
        var user = scene.user;
        Assert.Equal("$100", user.txt.text);
        user.RecieveCurrency(20);
        // 100 + 20 gives 120, so 121 is refused both as a payment and as a check.
        Assert.False(user.PayCurrency(121) || user.CanBuy(121));
        Assert.True(user.PayCurrency(50));
        Assert.Equal("$70", user.txt.text);

        var arm = scene.catalogue.getEntry(1);
        (arm.unlockCost, arm.disabled) = (40, true);
        Assert.True(user.IsPartUnlocked(0));
        // A disabled part cannot be unlocked even at cost 40.
        Assert.False(user.UnlockPart(1));
        arm.disabled = false;
        // A second unlock of the same part also returns true. The later $30 shows that only one 40
        // was taken from 70.
        Assert.True(user.UnlockPart(1) && user.UnlockPart(1));

        var again = Make<UserContainer>();
        again.txt = again.gameObject.AddComponent<Text>();
        Step();
        // A new container shows $30, so the coins are kept.
        Assert.Equal("$30", again.txt.text);
    }

    static ManaPool Pool(float mana, float perSecond)
    {
        var pool = Make<ManaPool>();
        pool.text = pool.gameObject.AddComponent<Text>();
        (pool.mana, pool.manaPerSecond) = (mana, perSecond);
        return pool;
    }

    [Fact]
    public void ManaPoolTicksEachSecondAndSpendsOnlyWhatItHas()
    {
        var pool = Pool(0, 10);
        Step();
        // The first tick happens at the first step: 0 + 10.
        Assert.Equal("ϟ 10", pool.text.text);
        StepSeconds(0.9f);
        Assert.Equal(10, pool.mana);
        StepSeconds(0.2f);
        // No tick by 0.9 seconds, one more by 1.1 seconds.
        Assert.Equal("ϟ 20", pool.text.text);
        Assert.False(pool.Spend(21));
        Assert.True(pool.Spend(20));
        // 21 is refused with 20 in the pool. Exactly 20 empties it.
        Assert.Equal(0, pool.mana);
    }

    [Fact]
    public void PlayerSpawnPaysAndStartsAiWhichSpawnsAsManaAllows()
    {
        var scene = BuilderScene.Create(0);
        // The spawned arm gets a SpriteRenderer, so the material handed to it can be checked.
        scene.catalogue.getIngamePrefab(1).AddComponent<SpriteRenderer>();
        var player = Make<MonsterSpawnerButton>();
        player.monsterString = Design;
        player.spawnLocation = new GameObject("Spawn").transform;
        player.spawnLocation.position = new Vector3(-40, 1, 0);
        player.manaPool = Pool(60, 0);
        player.spriteMaterial = new Material((Shader)null);
        var ai = Make<MonsterSpawnerAI>();
        ai.monsterTeam = ScriptableObject.CreateInstance<AIMonsterTeam>();
        ai.monsterTeam.monsterStrings = new[] { "", Design };
        ai.manaPool = Pool(100, 0);
        ai.trySpawnInterval = 0.5f;
        int Enemies() => GameObject.FindGameObjectsWithTag("Enemy").Length;
        StepSeconds(2);
        // No enemies after 2 seconds: the AI does not spawn until the player spawns.
        Assert.Equal(0, Enemies());

        Assert.True(player.spawnMonster());
        Assert.False(player.spawnMonster());
        // The spawn costs 50, the design's price. From 60 the second spawn is refused and 10 is
        // left.
        Assert.Equal(10, player.manaPool.mana);
        var mind = Assert.Single(Object.FindObjectsOfType<MonsterMind>());
        Assert.Equal(new Vector3(-40, 1, 0), mind.body.transform.position);
        // The player's monster is tagged Player, targets Enemy, and has layer 8 down to the limb.
        Assert.Equal(("Player", "Enemy", 8, 8), (mind.tag, mind.autoTargetedTag, mind.gameObject.layer, mind.GetComponentInChildren<Limb>().gameObject.layer));
        Assert.Same(player.spriteMaterial, mind.GetComponentInChildren<SpriteRenderer>().sharedMaterial);

        StepSeconds(0.9f);
        Assert.Equal(0, Enemies());
        StepSeconds(0.2f);
        // The AI's first enemy appears between 0.9 and 1.1 seconds after the player's spawn. The
        // second comes after one 0.5 interval.
        Assert.Equal(1, Enemies());
        StepSeconds(0.5f);
        Assert.Equal(2, Enemies());
        StepSeconds(1);
        // Two spawns of 50 use up the 100 mana, so the count stays at 2.
        Assert.Equal(2, Enemies());
        mind = GameObject.FindGameObjectsWithTag("Enemy")[0].GetComponent<MonsterMind>();
        // Enemies target Player and are on layer 9.
        Assert.Equal(("Player", 9), (mind.autoTargetedTag, mind.gameObject.layer));
    }
}
