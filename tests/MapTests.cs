/*
 * Tests for a seeded node-tree generator that grows chunks of nodes from gates on a UI canvas,
 * links them, converts them into a level map, and saves or loads that map. Build wires one canvas
 * with the master, its settings, the gates, the level map and the save script into the test's
 * fields, so it is called once per test, before any Generate, Press or Load. The engine is driven
 * through EngineHost: Space starts generation, E converts the chunks, and each Step advances one
 * frame. Reflection fills private fields that the components expose no other way.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    RecursiveTreeMaster master;
    RTSettings settings;
    SaveLoadScript saver;
    LevelNodeMap map;
    RTNode prefab;
    /// <summary>
    /// Build appends gates left to right; Tree, Layout and the frame counts of Generate and Load
    /// all follow this list.
    /// </summary>
    List<RTGate> gates = new List<RTGate>();

    // A canvas holding the master and gates 600 apart on its middle line, a node prefab and the save script.
    void Build(int gateCount, float canvasSize = 0)
    {
        var asset = EngineHost.Prefab("Node");
        asset.AddComponent<RectTransform>().sizeDelta = new Vector2(20, 20);
        asset.AddComponent<Image>();
        prefab = asset.AddComponent<RTNode>();
        // Fan gives the prefab the same angle and distance ranges as the gates and makes it its
        // own node type.
        Fan(prefab);
        EngineHost.Build(() =>
        {
            var canvas = new GameObject("Canvas");
            // Without a size the canvas is 1600 by 900; its half extents less half a 20-unit node
            // give the 790 and 440 bounds checked in the first test.
            canvas.AddComponent<RectTransform>().sizeDelta = canvasSize > 0 ? new Vector2(canvasSize, canvasSize) : new Vector2(1600, 900);
            canvas.AddComponent<Canvas>();
            // The level map is read from the converter's own object, not added separately.
            map = canvas.AddComponent<NodeLevelMapConverter>().GetComponent<LevelNodeMap>();
            master = Child<RecursiveTreeMaster>(canvas, 0);
            master.GetComponent<PrefabReferenceManager>().nodePrefabs.Add(prefab);
            settings = master.GetComponent<RTSettings>();
            // A fixed seed makes regeneration repeat the same layout, which the tests compare
            // through Layout.
            settings.useRandomSeed = false;
            settings.seed = "map";
            // With three gates they sit at x = -600, 0 and 600 from the canvas centre.
            for (int i = 0; i < gateCount; i++)
                gates.Add(Fan(Child<RTGate>(canvas, -600 + 600 * i)));
            // Set looks the field up on its static type, here RecursiveTreeMaster.
            Set(master, "_gateNodes", gates);
            saver = Make<SaveLoadScript>();
            saver.map = map;
            saver.RTM = master;
            saver.RTSettings = settings;
        });
    }

    /// <summary>
    /// Creates a UI child of parent at local x on the middle line, with an Image so node visibility
    /// can be read, and returns the added component.
    /// </summary>
    T Child<T>(GameObject parent, float x) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent.transform, false);
        go.AddComponent<RectTransform>().localPosition = new Vector3(x, 0, 0);
        go.AddComponent<Image>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives a node a 20 to 50 degree angle range, a 60 to 120 unit distance range and the prefab
    /// as its only node type, then returns it for chaining.
    /// </summary>
    T Fan<T>(T node) where T : RecursiveTreeNode
    {
        node.randomAngle = new Vector2(20, 50);
        node.randomDistance = new Vector2(60, 120);
        // nodeTypes is private on RecursiveTreeNode, so the base type is named explicitly:
        // Type.GetField with NonPublic does not return private fields declared on a base class.
        Set<RecursiveTreeNode>(node, "nodeTypes", new[] { prefab });
        return node;
    }

    /// <summary>
    /// Writes a private instance field through reflection, looking it up on T rather than on the
    /// runtime type of target.
    /// </summary>
    static void Set<T>(T target, string field, object value) =>
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Holds the key for exactly one frame; the release takes effect on the next Step.
    /// </summary>
    static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Step();
        EngineHost.SetKey(key, false);
    }

    // Generation takes a frame per gate.
    void Generate()
    {
        Press(KeyCode.Space);
        // One frame per gate after the press frame lets every gate's chunk finish.
        EngineHost.Step(gates.Count);
    }

    /// <summary>
    /// Each gate followed by its chunk, gate by gate; the gate is upcast so both fit one sequence
    /// type.
    /// </summary>
    IEnumerable<RecursiveTreeNode> Tree() => gates.SelectMany(g => g.nodeChunk.Prepend<RecursiveTreeNode>(g));
    /// <summary>
    /// Joins every position in Tree order, so two layouts compare equal only if each node lands in
    /// the same place.
    /// </summary>
    string Layout() => string.Join(";", Tree().Select(n => n.positionInCanvas));

    void Load(string save)
    {
        // Load runs as a coroutine; the gate count plus two frames lets it regenerate every chunk
        // before the check that generation has stopped.
        saver.StartCoroutine(saver.Load(save));
        EngineHost.Step(gates.Count + 2);
        Assert.False(master.generating);
    }

    // Only the nodes walked from the start and the ones linked from the last of them stay shown.
    void AssertShown(params int[] walked)
    {
        // Nodes linked from the last walked node also count as shown.
        var last = map.levelNodes[walked[walked.Length - 1]].node;
        bool Shown(RecursiveTreeNode n) => walked.Any(i => map.levelNodes[i].node == n) || last.connectedNodes.Contains(n);
        foreach (var node in map.levelNodes.Select(l => l.node))
        {
            // Visibility is read from each node's Image.
            Assert.Equal(Shown(node), node.GetComponent<Image>().enabled);
            // A line shows only when both of its ends do.
            for (int k = 0; k < node.lines.Count; k++)
                Assert.Equal(Shown(node) && Shown(node.connectedNodes[k]), node.lines[k].enabled);
        }
    }

    [Fact]
    public void SpaceGrowsMergesAndLinksEachGatesChunkAndEConvertsIt()
    {
        Build(3);
        Generate();
        var layout = Layout();
        // Generating again with the same seed must repeat the layout, and generating stays on
        // until E converts the chunks.
        Generate();
        Assert.Equal(layout, Layout());
        Assert.True(master.generating);

        // Taken from the second generation; the object count below shows the first generation's
        // nodes are gone.
        var chunkNodes = gates.SelectMany(g => g.nodeChunk).ToList();
        Assert.NotEmpty(gates[1].nodeChunk);
        // The rightmost gate grows no chunk.
        Assert.Empty(gates[2].nodeChunk);
        foreach (var gate in gates)
            foreach (var n in gate.nodeChunk)
            {
                var p = n.positionInCanvas;
                // Each node lies between its gate's x and the canvas edge, and inside the canvas
                // height.
                Assert.InRange(p.x, gate.positionInCanvas.x, 790);
                Assert.InRange(p.y, -440, 440);
                // No two nodes of one chunk are closer than mergeDistance.
                Assert.All(gate.nodeChunk, o => Assert.True(o == n || Vector3.Distance(o.positionInCanvas, p) >= settings.mergeDistance));
                Assert.NotEmpty(n.connectedNodes);
                // Every chunk node has an output and is the target of some link in the tree.
                Assert.Contains(Tree(), o => o.connectedNodes.Contains(n));
            }
        for (int i = 0; i < 2; i++)
        {
            // Gate i feeds the two leftmost nodes of its chunk, and the two rightmost feed gate i
            // + 1, which records them as its inputs.
            Assert.Equal(gates[i].nodeChunk.OrderBy(n => n.positionInCanvas.x).Take(2), gates[i].connectedNodes);
            Assert.Equal(gates[i].nodeChunk.OrderByDescending(n => n.positionInCanvas.x).Take(2), gates[i + 1].nodesConnectedToMe);
            Assert.All(gates[i + 1].nodesConnectedToMe, n => Assert.Contains(gates[i + 1], n.connectedNodes));
        }
        foreach (var n in Tree())
        {
            // lines parallels connectedNodes index for index: each line is a child of its source
            // node and ends at the target's world position.
            Assert.Equal(n.connectedNodes.Count, n.lines.Count);
            for (int i = 0; i < n.lines.Count; i++)
            {
                Assert.Equal(n.transform, n.lines[i].transform.parent);
                Assert.Equal(n.connectedNodes[i].transform.position, n.lines[i].GetPosition(1));
            }
        }
        // No line or node exists beyond those counted in the tree.
        Assert.Equal(Tree().Sum(n => n.lines.Count), Object.FindObjectsOfType<LineRenderer>().Length);
        Assert.Equal(chunkNodes.Count, Object.FindObjectsOfType<RTNode>().Length);

        // E turns the tree into level nodes in Tree order, ends generation and allows saving.
        Press(KeyCode.E);
        Assert.Equal(Tree(), map.levelNodes.Select(l => l.node));
        Assert.False(master.generating);
        Assert.True(saver.safeToSave);

        // With the cap reached in the first chunk, the later gates link only to the nodes they have.
        settings.maxAllowedIterations = 1;
        Generate();
        Press(KeyCode.E);
        Assert.Empty(gates[1].nodeChunk.Concat(gates[1].connectedNodes).Concat(gates[2].nodesConnectedToMe));
        Assert.NotEmpty(gates[0].lines);
        Assert.Equal(Tree(), map.levelNodes.Select(l => l.node));
        Assert.False(master.generating);
    }

    // A lone gate ends one below recursiveIterations, and each child lands within its random distance
    // of its parent, the first ones fanned out around the gate; the cap
    // ends any branch that starts once it is reached; gates share the budget in equal gaps, and the
    // children of pruned and merged nodes stay. Three children a node, and no canvas edge in the way.
    [Theory]
    [InlineData(1, 4, 5, 0, 9)]
    [InlineData(3, 5, 1000, 102, 3 + 9 + 27 + 3 + 9)]
    public void ChunksFanOutWithinTheirShareOfIterationsAndTheCap(int gateCount, int iterations, int cap, float merge, int spawned)
    {
        // A huge canvas keeps every node clear of the edges, as the comment above requires.
        Build(gateCount, 1e6f);
        foreach (var n in gates.Append<RecursiveTreeNode>(prefab))
        {
            // Gates and the prefab both get exactly three children per node.
            Set<RecursiveTreeNode>(n, "minNumberToSpawn", 3);
            Set<RecursiveTreeNode>(n, "maxNumberToSpawn", 3);
        }
        settings.recursiveIterations = iterations;
        settings.maxAllowedIterations = cap;
        settings.mergeDistance = merge;
        Generate();

        // Both totals are sums of powers of three, one term per level of three-child fan-out: 9 in
        // the first row, 3 + 9 + 27 + 3 + 9 = 51 in the second.
        Assert.Equal(spawned, settings.TotalIterations);
        Assert.Equal(gates.Sum(g => g.nodeChunk.Count), Object.FindObjectsOfType<RTNode>().Length);
        // The cap warning is logged exactly when the total reaches the cap: 9 >= 5 logs it in the
        // first row, 51 < 1000 does not in the second.
        Assert.Equal(spawned >= cap, EngineHost.Log.Any(l => l.Contains("exceeded maximum allowed iterations(" + cap)));
        if (gateCount > 1) return;
        // Every node lands within the 60 to 120 distance range of its transform parent.
        Assert.All(gates[0].nodeChunk, n => Assert.InRange((n.transform.position - n.transform.parent.position).magnitude, 60, 120));
        var gate = gates[0].transform;
        // Angles are measured from +y with Atan2(x, y) in degrees, then sorted.
        var angles = Enumerable.Range(0, 3).Select(i => gate.GetChild(i).position - gate.position)
            .Select(d => { Assert.InRange(d.magnitude, 60, 120); return Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg; })
            .OrderBy(a => a).ToArray();
        // The gate's first three children fan out symmetrically: one straight along +y, two
        // mirrored at an angle inside the 20 to 50 degree range.
        Assert.Equal(0, angles[1], 0.01);
        Assert.Equal(-angles[0], angles[2], 0.01);
        Assert.InRange(angles[2], 20, 50);
    }

    // Each chunk node links on to its nearest node on the right; one still without an input then gets one
    // from its nearest node at the same x or to its left.
    [Fact]
    public void ChunkLinksGiveEachNodeAnOutputRightwardAndAnInputFromTheLeft()
    {
        // A bare gate with no canvas or master; only its chunk list is filled.
        var gate = Make<RTGate>();
        var n = new[] { (0, 0), (100, 0), (100, 300), (200, 300) }.Select(p =>
        {
            var node = Make<RTNode>();
            node.positionInCanvas = new Vector3(p.Item1, p.Item2);
            gate.nodeChunk.Add(node);
            return node;
        }).ToArray();
        // Trace: n0 links to n1 at distance 100, nearer than n2 or n3; n1 links to n3, the only
        // node right of x 100; n2 links to n3; n3 has nothing to its right. n2 still lacks an
        // input, so its nearest node at or left of its x, n1 at 300 against n0 at about 316, adds
        // it. n0 has nothing at or left of it and stays without one.
        gate.LinkNodesInChunk();
        Assert.Equal(new[] { n[1] }, n[0].connectedNodes);
        Assert.Equal(new[] { n[3], n[2] }, n[1].connectedNodes);
        Assert.Equal(new[] { n[3] }, n[2].connectedNodes);
        Assert.Empty(n[3].connectedNodes);
    }

    [Fact]
    public void SaveListsTheMapAndLoadRegeneratesAndShowsItUntilDeleted()
    {
        Build(3);
        Generate();
        Press(KeyCode.E);
        var layout = Layout();
        // Start at level node 1, moved on to node 2, giving the reload a walked path to restore.
        map.startingNodeID = 1;
        map.levelNodes[1].indexMovedTo = 2;
        map.hideNodes = true;
        saver.Save("slot");

        var folder = Path.Combine(Application.persistentDataPath, "Saves", "slot");
        Assert.Equal(new[] { "slot" }, saver.saves);
        // One line each for seed, recursive iterations, merge distance and hide flag; 6 and 100
        // are the values Build leaves untouched.
        Assert.Equal(new[] { "map", "6", "100", "True" }, File.ReadAllLines(folder + "/generationSettings.txt"));
        // The starting node id, then indexMovedTo for each level node, -1 where a node has none.
        Assert.Equal(new[] { "1", "-1", "2" }.Concat(Enumerable.Repeat("-1", map.levelNodes.Count - 2)), File.ReadAllLines(folder + "/nodes.txt"));

        // Every saved value is overwritten before loading, so the checks below prove they come
        // from the file.
        settings.seed = "other";
        settings.recursiveIterations = 2;
        settings.mergeDistance = 5;
        map.hideNodes = false;
        map.levelNodes[1].indexMovedTo = -1;
        Load("slot");
        Assert.Equal(("map", 6, 100f, true), (settings.seed, settings.recursiveIterations, settings.mergeDistance, map.hideNodes));
        // The restored seed regenerates the same layout.
        Assert.Equal(layout, Layout());
        Assert.Equal(1, map.startingNodeID);
        Assert.Equal(2, map.levelNodes[1].indexMovedTo);
        AssertShown(1, 2);

        saver.DeleteSave("slot");
        Assert.Empty(saver.saves);
        // Deleting removes both the list entry and the folder.
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void LoadKeepsTheCurrentValuesForLinesTheSaveLacks()
    {
        // A save holding only a seed line and a starting node id, written before Build.
        var folder = Path.Combine(Application.persistentDataPath, "Saves", "old");
        Directory.CreateDirectory(folder);
        File.WriteAllText(folder + "/generationSettings.txt", "map\n");
        File.WriteAllText(folder + "/nodes.txt", "2\n");
        Build(3);
        // The save list already holds the folder right after Build.
        Assert.Equal(new[] { "old" }, saver.saves);
        settings.mergeDistance = 50;
        map.hideNodes = true;

        Load("old");
        // Values the file lacks keep the current ones: 6 iterations, 50 merge distance, hidden
        // nodes.
        Assert.Equal((6, 50f, true), (settings.recursiveIterations, settings.mergeDistance, map.hideNodes));
        Assert.Equal(2, map.startingNodeID);
        // With no indexMovedTo lines no node has moved, so only node 2 and its links show.
        Assert.All(map.levelNodes, l => Assert.Equal(-1, l.indexMovedTo));
        AssertShown(2);
    }
}
