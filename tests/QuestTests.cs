/*
 * Tests for the monster-builder quest flow: building a monster in a builder scene and spawning it
 * into a loaded quest scene, quest conditions that finish on death or on a timer, the manager
 * helper's rewards and events, and scene transitions. Builder registers a "Quest" scene, assembles
 * and optionally buys a monster, then loads that scene, handing its MonsterQuestSetup to the test
 * through the callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class QuestTests : GameTest
{
    // A body with an arm built for slot 1 (bought first or not), then a "Quest" scene loaded with a setup at (5, 2).
    static BuilderScene Builder(System.Action<MonsterQuestSetup> quest, bool buy = true)
    {
        // The scene callback runs when the scene loads, after LoadAndRemove below.
        AddScene("Quest", () =>
        {
            var setup = new GameObject("Quest").AddComponent<MonsterQuestSetup>();
            setup.transform.position = new Vector3(5, 2, 0);
            quest(setup);
        });
        var scene = BuilderScene.Create(100);
        Step();
        var body = scene.Place(0, Vector2.zero);
        var arm = scene.Place(1, new Vector2(3, -2));
        Step();
        // Drags the arm by the offset from its snapper to the body's first socket, so the snapper
        // ends on the socket.
        scene.Drag(arm.transform.position, arm.transform.position + body.sockets[0].transform.position - arm.snapper.position);
        scene.manager.SetActiveMonsterSlot(1);
        if (buy)
            scene.buyButton.BuyIfPossible();
        scene.manager.SetNextScene("Quest");
        scene.manager.LoadAndRemove();
        // Two frames for the quest scene to load and its setup to run.
        Step(2);
        return scene;
    }

    [Fact]
    public void QuestSetupSpawnsActiveSlotIntoLoadedScene()
    {
        MonsterQuestSetup setup = null;
        Builder(s => setup = s);
        var mind = setup.monsterObject.GetComponent<MonsterMind>();
        Assert.Equal(new Vector3(5, 2, 0), mind.body.transform.position);
        // The monster spawns in the quest scene as a Player-tagged mind on layer 8, limbs
        // included, targeting Enemy tags with a 10000 aggro range.
        Assert.Equal(("Quest", "Enemy", false, 10000f, "Player", 8, 8), (mind.gameObject.scene.name, mind.autoTargetedTag,
            mind.usePlayerTarget, mind.aggroRange, mind.tag, mind.gameObject.layer, mind.GetComponentInChildren<Limb>().gameObject.layer));
    }

    [Fact]
    public void WaitingQuestSetupSpawnsOnceOnTheFirstBuy()
    {
        MonsterQuestSetup setup = null;
        var scene = Builder(s => { setup = s; s.waitForMonsterBuilder = true; }, false);
        // A waiting setup spawns nothing before a buy.
        Assert.Null(setup.monsterObject);
        // A second waiting setup is destroyed before the buy; the single mind found later shows it
        // spawned nothing and that two buys spawned only once.
        var gone = Make<MonsterQuestSetup>();
        gone.waitForMonsterBuilder = true;
        Step();
        Object.Destroy(gone.gameObject);
        Step();

        scene.buyButton.BuyIfPossible();
        scene.buyButton.BuyIfPossible();
        Step();
        Assert.Single(Object.FindObjectsOfType<MonsterMind>());
    }

    [Fact]
    public void DeathConditionIsDoneOnceWholeMonsterIsKilled()
    {
        DeathCondition death = null;
        int done = 0;
        Builder(s =>
        {
            death = s.gameObject.AddComponent<DeathCondition>();
            death.setup = s;
            death.OnDone.AddListener(() => done++);
        });
        var mind = death.setup.monsterObject.GetComponent<MonsterMind>();

        // Losing a limb does not count as the monster's death.
        mind.GetComponentInChildren<Limb>().GetComponent<Killable>().Kill();
        Step(2);
        Assert.Equal(0, done);
        var body = mind.GetComponent<Killable>();
        // 99 damage leaves the body alive and 1 more kills it.
        body.Damage(99);
        Assert.False(body.dead);
        body.Damage(1);
        Step(2);
        Assert.True(done > 0);
        // The killed monster's object ends up inactive.
        Assert.False(mind.gameObject.activeSelf);
    }

    /// <summary>
    /// A timer condition with a text display and optional sub-conditions, kept in list order.
    /// </summary>
    static TimerCondition Timer(float seconds, params QuestCondition[] conditions)
    {
        var timer = Make<TimerCondition>();
        timer.timeToComplete = seconds;
        timer.TimeText = timer.gameObject.AddComponent<Text>();
        timer.conditions.AddRange(conditions);
        return timer;
    }

    [Fact]
    public void TimerEndsOnceByFirstConditionAndNeverWithout()
    {
        var met = Timer(0.05f);
        var unmet = Timer(12.34f);
        var calls = "";
        // won lists the 0.05 s timer first, lost lists the 12.34 s one first, endless has no
        // conditions.
        foreach (var (timer, name) in new[] { (Timer(0.1f, met, unmet), "won"), (Timer(0.1f, unmet, met), "lost"), (Timer(0.1f), "endless") })
        {
            timer.OnDone.AddListener(() => calls += name + " done,");
            timer.OnFail.AddListener(() => calls += name + " failed,");
        }
        Step(2);
        // Remaining time shows with one decimal; nothing has ended yet.
        Assert.Equal(("12.3 s", ""), (unmet.TimeText.text, calls));
        Step(20);
        // won reports done and lost reports fail, once each; endless reports nothing.
        Assert.Equal("won done,lost failed,", calls);
    }

    [Fact]
    public void HelperPaysQuestRewardAndSendsEventsAndQuestsCopy()
    {
        var scene = BuilderScene.Create(0);
        Step();
        var helper = Make<MM_ManagerHelper>();
        var quest = scene.manager.activeQuest;

        helper.AddQuestRewardMoney(20);
        helper.SetQuestDone(false);
        // Failing pays nothing; success pays the quest's reward with the added 20, shown as $120.
        Assert.Equal(("$0", false), (scene.user.txt.text, quest.Completed()));
        helper.SetQuestDone(true);
        Assert.Equal(("$120", true), (scene.user.txt.text, quest.Completed()));
        helper.GiveMeMoney(5);
        Assert.Equal(125, scene.user.amountOfCurrency);

        helper.SetEvent("Won");
        // Events go to the manager's root FSM.
        Assert.Equal(new[] { "Won" }, scene.manager.rootPlaymaker.receivedEvents);

        var from = Make<MM_Quest>();
        (from.QuestName, from.QuestDescription, from.VictoryText, from.FailText, from.scene, from.reward, from.id) = ("N", "D", "V", "F", "S", 7, 3);
        from.conditionFulfilled = true;
        var to = Make<MM_Quest>();
        // CopyQuest copies names, texts, scene, reward and id, while the fulfilled flag stays
        // unset.
        to.CopyQuest(from);
        Assert.Equal(("N", "D", "V", "F", "S", 7, 3), (to.QuestName, to.QuestDescription, to.VictoryText, to.FailText, to.scene, to.reward, to.id));
        Assert.False(to.Completed());
    }

    [Fact]
    public void ManagerWipesSavesAndSendsTransitionDoneOnce()
    {
        AddScene("A", () => { });
        AddScene("B", () => { });
        PlayerPrefs.SetString("saved", "yes");
        var scene = BuilderScene.Create(0);
        // Creating the builder scene clears PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("saved"));
        Step();
        var manager = scene.manager;
        var events = manager.transitionPlaymaker.receivedEvents;
        // With no next scene set, the transition event is sent at once.
        manager.LoadAndRemove();
        Assert.Single(events);

        Make<MM_ManagerHelper>().SetNextScene("A");
        manager.LoadAndRemove();
        Step();
        Assert.Equal(2, events.Count);
        manager.SetNextScene("B");
        manager.LoadAndRemove();
        // Loading B sends nothing until the scene has loaded a few frames later; A is unloaded
        // meanwhile.
        Assert.Equal(2, events.Count);
        Step(3);
        Assert.Equal(3, events.Count);
        Assert.False(SceneManager.GetSceneByName("A").isLoaded);
        Assert.Equal(("B", "B"), (manager.GetLastLoadedScene().name, SceneManager.GetActiveScene().name));
        // An empty name still sends one more event after the steps.
        manager.SetNextScene("");
        manager.LoadAndRemove();
        Step(3);
        Assert.Equal(4, events.Count);
        // layermask_to_layer gives the index of the set bit, 3 for 0b1000, and -1 for an empty
        // mask.
        Assert.Equal((3, -1), (MM_Manager.layermask_to_layer(0b1000), MM_Manager.layermask_to_layer(0)));
    }
}
