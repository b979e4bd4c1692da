/*
 * Builds in code a two-part catalogue and a builder scene, then drives them as a player would.
 * Create must run first: it makes the catalogue and fills the remaining fields in the callback it
 * passes to EngineHost.Build, and Place and Drag then rely on catalogue, builder and camera. Each
 * build-mode prefab has an in-game twin whose socket and pivot sit at the same local points, so
 * spawned parts line up with where they were placed. Drag sends mouse positions and button states
 * to EngineHost and calls Step after each change, so each state is seen on its own step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part for the monster builder: the objects its scene and prefabs would hold, made in code.
/// Part 0 is a body with one socket, part 1 an arm that punches.
/// </summary>
public class BuilderScene
{
    public PartCatalogue catalogue;
    public MM_Manager manager;
    public UserContainer user;
    public BuilderManager builder;
    public BuilderBuyButton buyButton;
    public Text costText;
    public Camera camera;

    public static PartCatalogue CreateCatalogue()
    {
        var catalogue = ScriptableObject.CreateInstance<PartCatalogue>();
        // The array order fixes the part numbers: the body is 0 and the arm is 1, which is what
        // Place(0, ...) and Place(1, ...) depend on.
        catalogue.entries = new[]
        {
            new PartCatalogueEntry { buildmodePrefab = BuildPart("Body (build)", 0, new Vector2(2, 1), null), ingamePrefab = IngameBody(), buildCost = 30 },
            new PartCatalogueEntry { buildmodePrefab = BuildPart("Arm (build)", 1, new Vector2(1, 0.4f), new Vector2(-0.5f, 0)), ingamePrefab = IngameArm(), buildCost = 20 },
        };
        return catalogue;
    }

    // A build-mode part: a body (no snapper) gets a socket on its right edge, a limb a snapper at its left end.
    static GameObject BuildPart(string name, ushort partNumber, Vector2 size, Vector2? snapperAt)
    {
        var prefab = EngineHost.Prefab(name);
        prefab.AddComponent<BoxCollider2D>().size = size;
        var part = prefab.AddComponent<BuilderPart>();
        part.partNumber = partNumber;
        // Every part starts with an empty, non-null socket array; only the body branch below
        // replaces it.
        part.sockets = new BuilderSocket[0];
        // The arm passes (-0.5, 0), the left end of its 1-wide box, and gets a snapper. The body
        // passes null and gets one socket at (size.x / 2, 0), which is (1, 0) for its 2 by 1 box.
        if (snapperAt.HasValue)
            part.snapper = Child(prefab, "Snapper", snapperAt.Value);
        else
            part.sockets = new[] { Child(prefab, "Socket", new Vector2(size.x / 2, 0)).gameObject.AddComponent<BuilderSocket>() };
        return prefab;
    }

    static GameObject IngameBody()
    {
        var prefab = EngineHost.Prefab("Body");
        prefab.AddComponent<Rigidbody2D>().gravityScale = 0;
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
        prefab.AddComponent<Killable>().maxHP = 100;
        var mind = prefab.AddComponent<MonsterMind>();
        mind.body = prefab;
        var info = prefab.AddComponent<InfoForBuildMode>();
        // (1, 0) is the same local point as the build-mode body's socket.
        info.socketPositions = new[] { Child(prefab, "Socket", new Vector2(1, 0)) };
        info.pivotPosition = prefab.transform;
        return prefab;
    }

    static GameObject IngameArm()
    {
        var prefab = EngineHost.Prefab("Arm");
        var body = prefab.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        prefab.AddComponent<HingeJoint2D>();
        prefab.AddComponent<Killable>().maxHP = 40;
        prefab.AddComponent<Limb>().root = body;
        // This trigger is the arm's only collider, sized like the build-mode arm's box, and
        // PunchAttack uses it as its damage trigger.
        var trigger = prefab.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(1, 0.4f);
        trigger.isTrigger = true;
        var punch = prefab.AddComponent<PunchAttack>();
        punch.damage = 15;
        punch.damageTrigger = trigger;
        punch.puncher = body;
        punch.limbRoot = body;
        punch.attackFeedbackPrefab = EngineHost.Prefab("Punch");
        // The pivot at (-0.5, 0) is the same local point as the build-mode arm's snapper.
        prefab.AddComponent<InfoForBuildMode>().pivotPosition = Child(prefab, "Pivot", new Vector2(-0.5f, 0));
        return prefab;
    }

    static Transform Child(GameObject parent, string name, Vector2 localPosition)
    {
        var child = new GameObject(name).transform;
        // Passing false keeps local coordinates, so the next line places the child relative to its
        // parent.
        child.SetParent(parent.transform, false);
        child.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// The builder scene: a main camera, an event system, the manager with the catalogue, the user's coins,
    /// the builder, its cost text and its buy button.
    /// </summary>
    public static BuilderScene Create(int startMoney)
    {
        var scene = new BuilderScene { catalogue = CreateCatalogue() };
        EngineHost.Build(() =>
        {
            // The MainCamera tag lets Camera.main find it. At z = -10 it sits in front of the
            // parts at z = 0.
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraObject.transform.position = new Vector3(0, 0, -10);
            scene.camera = cameraObject.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var managers = new GameObject("Managers");
            scene.manager = managers.AddComponent<MM_Manager>();
            scene.manager.partCatalogue = scene.catalogue;
            scene.manager.rootPlaymaker = managers.AddComponent<PlayMakerFSM>();
            scene.manager.transitionPlaymaker = new GameObject("Transition").AddComponent<PlayMakerFSM>();
            scene.user = managers.AddComponent<UserContainer>();
            scene.user.startMoney = startMoney;
            scene.user.txt = new GameObject("Coins").AddComponent<Text>();
            scene.manager.userContainer = scene.user;
            scene.builder = managers.AddComponent<BuilderManager>();

            var costObject = new GameObject("Cost");
            scene.costText = costObject.AddComponent<Text>();
            costObject.AddComponent<BuilderCostText>();
            var buy = new GameObject("Buy");
            scene.buyButton = buy.AddComponent<BuilderBuyButton>();
            scene.buyButton.closeBuilderOnBuy = buy.AddComponent<CloseMonsterBuilder>();
        });
        return scene;
    }

    public BuilderPart Place(ushort partNumber, Vector2 position)
    {
        // The prefab is spawned unrotated at position, and its BuilderPart comes from BuildPart.
        var part = Object.Instantiate(catalogue.getBuildmodePrefab(partNumber), position, Quaternion.identity).GetComponent<BuilderPart>();
        builder.BuyAndPlacePart(part);
        return part;
    }

    /// <summary>
    /// Drags with the mouse from one world point to another, as a player would: press, move past the
    /// drag threshold, move to the end point, release.
    /// </summary>
    public void Drag(Vector2 from, Vector2 to)
    {
        // The world point is converted to screen pixels, with z = 0 taken from the Vector2.
        Vector3 start = camera.WorldToScreenPoint(from);
        EngineHost.MousePosition = start;
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step();
        // This 20-pixel move is the one that passes the drag threshold.
        EngineHost.MousePosition = start + new Vector3(20, 0, 0);
        EngineHost.Step();
        // The end point gets the same 20-pixel shift as the start point. The pointer therefore
        // travels exactly from start to end after the drag begins. For example, start (100, 50)
        // and end (160, 80) become (120, 50) and (180, 80).
        EngineHost.MousePosition = camera.WorldToScreenPoint(to) + new Vector3(20, 0, 0);
        EngineHost.Step();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }
}
