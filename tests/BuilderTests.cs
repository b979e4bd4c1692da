using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BuilderTests : GameTest
{
    /// <summary>
    /// Set by Scene. Every helper except Release reads it, so each test must call Scene before
    /// using any of them.
    /// </summary>
    BuilderScene s;

    void Scene(int money = 100)
    {
        s = BuilderScene.Create(money);
        // The engine steps once before any input, so the scene has run a frame before the first
        // drag or assertion.
        EngineHost.Step();
    }

    // Presses at from, passes the drag threshold, moves so the dragged thing travels from -> to.
    void Drag(Vector2 from, Vector2 to, bool release = true)
    {
        // The nudge is added to both the threshold point and the last point, so it cancels out of
        // the travel between them. That travel is exactly to - from.
        var nudge = new Vector2(0.25f, 0);
        foreach (var p in new[] { from, from + nudge, to + nudge })
        {
            // All three points are steps of one press, because the button stays down the whole
            // time.
            EngineHost.MousePosition = s.camera.WorldToScreenPoint(p);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
        }
        // With release false the button stays held. The test can then check the state mid-drag,
        // such as the snap line or freed sockets, before it calls Release.
        if (release)
            Release();
    }

    static void Release()
    {
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    // A body at (x, y) turned by rot, with an arm dragged onto its socket.
    (BuilderPart body, BuilderPart arm) Monster(float x, float y, float rot = 0)
    {
        // In these tests, catalogue entry 0 is the part with sockets and entry 1 is the part with
        // a snapper. The arm starts at (4, -4), away from the body.
        var body = s.Place(0, new Vector2(x, y));
        // The body is turned before the drag, so the socket's world position already includes the
        // turn.
        body.transform.rotation = Quaternion.Euler(0, 0, rot);
        var arm = s.Place(1, new Vector2(4, -4));
        // The pointer moves by socket minus snapper, so the arm's snapper ends exactly on socket
        // 0.
        Drag(arm.transform.position, arm.transform.position + body.sockets[0].transform.position - arm.snapper.position);
        return (body, arm);
    }

    void Stats(int cost, int health, int attack)
    {
        var b = BuilderManager.instance;
        // One tuple assert reports all three values when any of them is wrong.
        Assert.Equal((cost, health, attack), (b.currentCost, b.currentHealth, b.currentAttack));
    }

    /// <summary>
    /// Gives the slot a Toggle plus the label, edit button and window toggler it uses. slotIndex
    /// selects the saved slot it shows.
    /// </summary>
    BuilderMonsterSlot Slot(int index)
    {
        var slot = Make<BuilderMonsterSlot>();
        slot.gameObject.AddComponent<Toggle>();
        slot.slotIndex = index;
        slot.monsterLabel = Make<Text>();
        slot.editButton = Make<Button>();
        slot.buildWindowToggler = Make<Toggle>();
        return slot;
    }

    [Fact]
    public void StatsCountTheLargestDesignOnlyAndSkipDisabledParts()
    {
        Scene();
        Monster(-2, 3);
        s.Place(0, new Vector2(-2, 0));
        s.Place(1, new Vector2(4, -2));
        // Only the snapped body-and-arm design counts: 30 + 20 cost, 100 + 40 health, 15 attack.
        // The loose body and the loose arm add nothing.
        Stats(50, 140, 15);
        Assert.Equal("50", s.costText.text);
        s.catalogue.entries[1].disabled = true;
        // After the arm entry is disabled, the recompute drops its 20 cost, 40 health and 15
        // attack, leaving the body's 30/100/0.
        s.builder.RecomputeMonsterStats();
        Stats(30, 100, 0);
        Assert.Equal("30", s.costText.text);
    }

    [Fact]
    public void DropSnapsToClosestFreeSocketInRangeAndRedragUnsnaps()
    {
        Scene();
        // Each arm placed after this has a LineRenderer. The test uses it as the snap preview: on
        // while held within range of a free socket, off after release.
        s.catalogue.getBuildmodePrefab(1).AddComponent<LineRenderer>();
        var a = s.Place(0, new Vector2(-2, 0)).sockets[0];
        var b = s.Place(0, new Vector2(-2, 3)).sockets[0];
        var arms = new[] { s.Place(1, new Vector2(4, -2)), s.Place(1, new Vector2(4, -3)), s.Place(1, new Vector2(4, -4)) };
        var drop = new Vector2(-0.8f, 1.2f); // 1.2 from a's socket, 1.8 from b's, snapRange 2
        // The first arm takes a, which is closest. The second takes b because a is now occupied.
        // The third finds no free socket within 2 and stays at the drop point.
        var expected = new[] { a, b, null };
        for (int i = 0; i < 3; i++)
        {
            var arm = arms[i];
            var line = arm.GetComponent<LineRenderer>();
            Drag(arm.transform.position, (Vector2)arm.transform.position + drop - (Vector2)arm.snapper.position, false);
            Assert.Equal(expected[i] != null, line.enabled);
            Release();
            Assert.False(line.enabled);
            // A snapped arm sits on its socket. An unsnapped arm's snapper stays exactly at the
            // drop point.
            Assert.True((Vector2)arm.snapper.position == (expected[i] ? (Vector2)expected[i].transform.position : drop));
            if (expected[i])
                Assert.True(expected[i].connectedPart == arm && line.GetPosition(1) == expected[i].transform.position);
        }
        // Two designs of 50 each, but the stats show only one of them.
        Stats(50, 140, 15);

        Drag(arms[0].transform.position, arms[0].transform.position + Vector3.right * 4);
        // Picking up the second arm already frees b and lowers the stats while it is still held.
        Drag(arms[1].transform.position, arms[1].transform.position + Vector3.right * 4, false);
        Assert.True(a.Empty && b.Empty);
        Stats(30, 100, 0);
        Release();

        // Its own socket is the closest free one, yet the part stays where it is dropped.
        var own = new GameObject("Socket").AddComponent<BuilderSocket>();
        // A socket on the arm itself, 0.5 to the right of its transform.
        own.transform.SetParent(arms[2].transform, false);
        own.transform.localPosition = new Vector3(0.5f, 0);
        arms[2].sockets = new[] { own };
        Drag(arms[2].transform.position, arms[2].transform.position + Vector3.right * 3);
        // The arm lands 3 to the right of its old spot, and its own socket stays empty.
        Assert.True(own.Empty && (Vector2)arms[2].snapper.position == drop + Vector2.right * 3);
    }

    [Fact]
    public void HandleTurnsPartAboutItsSnapperWithPartsBelowIt()
    {
        Scene();
        // Gives the body prefab a handle at local x 0.5 and the arm prefab one at local x 0.3.
        // Each handle has a 0.4 box collider.
        foreach (var (part, x) in new[] { (0, 0.5f), (1, 0.3f) })
        {
            var prefab = s.catalogue.getBuildmodePrefab((ushort)part);
            var handle = new GameObject("Handle");
            handle.transform.SetParent(prefab.transform, false);
            handle.transform.localPosition = new Vector3(x, 0);
            handle.AddComponent<BoxCollider2D>().size = Vector2.one * 0.4f;
            prefab.GetComponent<BuilderPart>().rotationHandle = handle.AddComponent<RotationHandle>();
        }
        var (body, arm) = Monster(-2, 0);

        // The pointer turns a quarter about the arm's snapper (-1, 0), then about the body (-2, 0).
        Drag(new Vector2(-0.25f, 0), new Vector2(-1.25f, 1));
        // The press is on the body's handle at (-1.5, 0). With the nudge the pointer ends at (-2,
        // 0.75), straight above the body's centre.
        Drag(new Vector2(-1.5f, 0), new Vector2(-2.25f, 0.75f));

        Assert.True(body.transform.position == new Vector3(-2, 0));
        Assert.True(body.transform.rotation == Quaternion.Euler(0, 0, 90));
        // The arm is below the body, so it turns with it: its own 90 plus the body's 90 gives 180.
        Assert.True(arm.transform.rotation == Quaternion.Euler(0, 0, 180));
        Assert.True(arm.snapper.position == body.sockets[0].transform.position);
        Assert.True(arm.transform.position == new Vector3(-2.5f, 1));
    }

    [Fact]
    public void DesignsSaveToSlotsPersistentlyOrInMemoryAndLoadBack()
    {
        Scene();
        var builder = s.builder;
        // Slot 5 is saved in memory only, so a new manager does not see it.
        builder.persistentSave = false;
        Monster(2, 1, 90);
        builder.saveMonster(5);
        Assert.True(builder.hasMonster(5));
        Assert.False(builder.hasMonsterAnySlot()); // slots 0-4 only
        // Slot 1 is saved persistently, and a new BuilderManager instance reads it back below.
        builder.persistentSave = true;
        builder.saveMonster(1);
        builder.destroyCurrentMonster();
        // One step before loading, after the current monster is destroyed.
        EngineHost.Step();

        var fresh = new GameObject().AddComponent<BuilderManager>();
        Assert.False(fresh.hasMonster(5));
        Assert.True(fresh.hasMonsterAnySlot());
        // The static lookup returns the body's position when the design was saved.
        Assert.True(BuilderManager.getSavedSpawnPos(1) == new Vector2(2, 1));
        Assert.True(fresh.loadMonster(1));
        var parts = Object.FindObjectsOfType<BuilderPart>();
        // The body is told apart as the only loaded part without a snapper.
        var body = parts.Single(p => !p.snapper);
        var arm = parts.Single(p => p.snapper);
        Assert.True(body.transform.position == new Vector3(2, 1) && body.transform.rotation == Quaternion.Euler(0, 0, 90));
        // The arm loads with its own saved rotation (identity), not the body's 90, and still sits
        // on the socket.
        Assert.True(arm.transform.rotation == Quaternion.identity && arm.snapper.position == body.sockets[0].transform.position);
        Assert.Equal(arm, body.sockets[0].connectedPart);
        Stats(50, 140, 15);

        // Loading an empty slot returns false and zeroes the stats. The parts loaded before are
        // gone one step later.
        Assert.False(fresh.loadMonster(0));
        Stats(0, 0, 0);
        EngineHost.Step();
        Assert.Empty(Object.FindObjectsOfType<BuilderPart>());
    }

    [Fact]
    public void BuyPaysSavesAndReloadsTheActiveSlotOrIsRefused()
    {
        Scene(60);
        var slot = Slot(2);
        // The buy button shares the slot's window toggler, which is how a buy turns the window
        // off.
        s.buyButton.closeBuilderOnBuy.buildWindowToggler = slot.buildWindowToggler;
        s.manager.SetActiveMonsterSlot(2);
        // With nothing built, a buy saves no monster: the coins stay and the slot stays empty.
        s.buyButton.BuyIfPossible();
        EngineHost.Step();
        // An empty slot shows "+".
        Assert.Equal(("$60", "+"), (s.user.txt.text, slot.monsterLabel.text));
        slot.buildWindowToggler.isOn = true;
        int bought = 0;
        // A static event, counted here to check that exactly one buy went through.
        BuilderBuyButton.OnBuyMonster += () => bought++;
        Monster(2, 1);

        s.buyButton.BuyIfPossible();
        EngineHost.Step();
        // The 50 cost leaves $10. The label shows slot index 2 as "3".
        Assert.Equal((1, "$10", "3"), (bought, s.user.txt.text, slot.monsterLabel.text));
        Assert.False(slot.buildWindowToggler.isOn);
        Assert.Equal(0, s.builder.currentCost);
        // After the buy, the builder's cost is back to 0 and the slot holds a spawned monster at
        // the saved body position (2, 1).
        Assert.True(slot.currentIngameMonster.GetComponent<MonsterMind>().body.transform.position == new Vector3(2, 1));

        s.Place(0, new Vector2(-3, -3));
        s.buyButton.BuyIfPossible();
        // A lone body costs 30, which is more than the $10 left. The buy is refused with no event,
        // no payment, and slot 2's saved design kept.
        Assert.Equal((1, "$10"), (bought, s.user.txt.text));
        Assert.True(BuilderManager.getSavedSpawnPos(2) == new Vector2(2, 1));
    }

    [Fact]
    public void SlotsLabelSpawnSwitchAndOpenTheEditor()
    {
        Scene();
        Monster(2, 1);
        s.builder.saveMonster(0);
        s.builder.destroyCurrentMonster();
        var filled = Slot(0);
        var empty = Slot(1);
        EngineHost.Step();
        // A filled slot shows its index plus one. An empty slot shows "+".
        Assert.Equal(("1", "+"), (filled.monsterLabel.text, empty.monsterLabel.text));
        Assert.True(filled.GetComponent<Toggle>().isOn && filled.editButton.gameObject.activeSelf);
        Assert.False(empty.GetComponent<Toggle>().isOn || empty.editButton.gameObject.activeSelf || empty.currentIngameMonster);
        var spawned = filled.currentIngameMonster;
        Assert.True(spawned.GetComponent<MonsterMind>().body.transform.position == new Vector3(2, 1));

        // Activating the already-filled slot leaves the build window closed.
        filled.ToggleActiveMonsterSlot(true);
        Assert.False(filled.buildWindowToggler.isOn);
        // Activating the empty slot makes it the active one and opens the build window with its
        // edit button shown.
        empty.ToggleActiveMonsterSlot(true);
        Assert.Equal(1, s.manager.GetActiveMonsterSlot());
        Assert.True(empty.buildWindowToggler.isOn && empty.editButton.gameObject.activeSelf);

        // Edit removes the spawned monster, opens the window and loads the design back into the
        // builder, so the stats read 50/140/15.
        filled.editButton.onClick.Invoke();
        EngineHost.Step();
        Assert.True(spawned == null && filled.buildWindowToggler.isOn);
        Stats(50, 140, 15);
    }

    [Fact]
    public void TutorialHidesOnceAnySlotHoldsADesign()
    {
        Scene();
        var before = Make<TutorialBuildMonster>();
        Monster(0, 0);
        s.builder.saveMonster(4);
        var after = Make<TutorialBuildMonster>();
        EngineHost.Step();
        // The tutorial created before any slot held a design stays visible. The one created after
        // the save to slot 4 is hidden.
        Assert.True(before.gameObject.activeSelf);
        Assert.False(after.gameObject.activeSelf);
    }

    [Fact]
    public void SpawnAssemblesTheDesignInTheGivenScene()
    {
        Scene();
        var builder = s.builder;
        var home = builder.gameObject.scene;
        EngineHost.AddScene("Other", () => { });
        SceneManager.LoadScene("Other", LoadSceneMode.Additive); // becomes the active scene
        EngineHost.Step();
        // No saved design in slot 0, and an empty string: both return null.
        Assert.Null(builder.spawnIngameMonster(0, home));
        Assert.Null(builder.spawnIngameMonster("", home));
        Monster(0, 0, 90);
        builder.saveMonster(0);
        var text = builder.getMonsterString(0);

        // The slot index, the text form and the deserialized form are each spawned into home, not
        // the active scene. "Enemy" as the tag gives layer 9. "" then "Player" give layer 8. No
        // tags give layer 0 and usePlayerTarget.
        var mind = Assembled(builder.spawnIngameMonster(0, home, "Enemy"), home, 9);
        Assert.True(mind.autoTargetedTag == "Enemy" && !mind.usePlayerTarget);
        Assert.True(mind.transform.rotation == Quaternion.Euler(0, 0, 90));
        Assembled(builder.spawnIngameMonster(text, home, "", "Player"), home, 8);
        mind = Assembled(builder.spawnIngameMonster(MonsterSerializer.MonsterFromString(text), home), home, 0);
        Assert.True(mind.autoTargetedTag == "" && mind.usePlayerTarget);
    }

    // The arm's pivot sits on the body's socket, jointed to and parented under the body.
    static MonsterMind Assembled(MonsterMind mind, Scene scene, int layer)
    {
        // Takes the first Limb under the mind as the arm.
        var arm = mind.GetComponentInChildren<Limb>();
        Assert.Equal(mind.transform, arm.transform.parent);
        Assert.Equal(mind.GetComponent<Rigidbody2D>(), arm.GetComponent<Joint2D>().connectedBody);
        Assert.True(arm.GetComponent<InfoForBuildMode>().pivotPosition.position == mind.GetComponent<InfoForBuildMode>().socketPositions[0].position);
        Assert.Equal(scene, mind.gameObject.scene);
        // Every transform in the monster, root included, must be on the expected layer.
        Assert.All(mind.GetComponentsInChildren<Transform>(), t => Assert.Equal(layer, t.gameObject.layer));
        return mind;
    }
}
