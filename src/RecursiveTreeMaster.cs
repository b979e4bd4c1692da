/*
 * Builds a tree of UI nodes across a canvas from an ordered list of gate nodes, then merges close
 * nodes, links them and can convert the result. The component registers itself as a static
 * singleton, and node code reads the prefab manager and canvas through it. GenerateRecursiveTree
 * resets the gates, seeds Unity's random generator and lets each gate grow its chunk in turn,
 * waiting on the shared runningCoroutines counter in RTSettings before it moves on. Merging,
 * linking and drawing lines happen only after every gate has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles all Node Creation
/// </summary>
[RequireComponent(typeof(RTSettings), typeof(PrefabReferenceManager))]
public class RecursiveTreeMaster : MonoBehaviour
{
    public static RecursiveTreeMaster instance;

    public PrefabReferenceManager PRM;
    public RTSettings RTSettings;
    /// <summary>
    /// Order matters: each gate's chunk is linked to the chunk of the gate before it in this list.
    /// </summary>
    [SerializeField] private List<RTGate> _gateNodes = new List<RTGate>();

    public Canvas canvas;
    public bool generating = false;

    private void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(transform.root.gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        PRM = GetComponent<PrefabReferenceManager>();
        RTSettings = GetComponent<RTSettings>();

        if (canvas == null)
        {
            canvas = transform.root.GetComponentInParent<Canvas>();
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Stops coroutines started on this component, such as an earlier run, before a new
            // generation begins.
            StopAllCoroutines();
            StartCoroutine(GenerateRecursiveTree(RTSettings.useRandomSeed, false));
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            ConvertMap();
        }
    }


    public IEnumerator GenerateRecursiveTree(bool useRandomSeed, bool convertInstantly)
    {
        generating = true;
        SaveLoadScript.instance.safeToSave = false;

        for (int i = 0; i < _gateNodes.Count; i++)
        {
            _gateNodes[i].gameObject.SetActive(true);
            _gateNodes[i].ClearLists();
        }

        if (useRandomSeed)
        {
            RTSettings.RandomizeSeed();
        }

        UnityEngine.Random.InitState(RTSettings.seed.GetHashCode());
        // Node coroutines share both counters. runningCoroutines tracks spawning work that is
        // still live, and TotalIterations counts spawned nodes against maxAllowedIterations, so
        // both must be zero before any gate starts.
        RTSettings.runningCoroutines = 0;
        RTSettings.TotalIterations = 0;

        int totalIterations = RTSettings.recursiveIterations;
        if (_gateNodes.Count > 1)
        {
            for (var index = 0; index < _gateNodes.Count; index++)
            {
                // With 10 iterations and 3 gates the step is ceil(10/2) = 5, so the gates get
                // ranges 0 to 5, 5 to 10 and 10 to 15. A node spawns children only while the next
                // iteration stays within both its end and recursiveIterations.
                totalIterations = (int)Math.Ceiling(RTSettings.recursiveIterations / (decimal)(_gateNodes.Count - 1));

                var gate = _gateNodes[index];
                int start = totalIterations * index;
                int end = start + totalIterations;

                // Generate Chunk
                yield return StartCoroutine(gate.GenerateChunk(RTSettings, gate.nodeChunk, end, start));
                yield return new WaitForEndOfFrame();
                // Child branches are started without being awaited, so the yielded gate coroutine
                // can end while descendants still run. When the counter reaches zero the whole
                // chunk is done, and only then are out-of-range nodes removed.
                while (RTSettings.runningCoroutines > 0)
                {
                    yield return new WaitForEndOfFrame();
                }

                gate.DestroyOutOfRangeNodes();
            }
        }
        else if (_gateNodes.Count == 1) // if only one gate, generate entire recusion from that gate
        {
            yield return StartCoroutine(_gateNodes[0].GenerateChunk(RTSettings, _gateNodes[0].nodeChunk, totalIterations - 1, 0));
            yield return new WaitForEndOfFrame();
            while (RTSettings.runningCoroutines > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        MergeRecursiveNodes();
        ConnectRecursiveNodes();
        if (convertInstantly)
            ConvertMap();
    }

    /// <summary>
    /// In each gate's chunk, a node closer than mergeDistance to any other node in that chunk is
    /// removed. Its children move up to its parent, it is destroyed and dropped from the list, and
    /// the same index is checked again. With mergeDistance 50, nodes at (0,0) and (30,40) are
    /// exactly 50 apart, so both stay.
    /// </summary>
    private void MergeRecursiveNodes()
    {
        foreach(RTGate gate in _gateNodes)
        {
            for (var parentIndex = 0; parentIndex < gate.nodeChunk.Count; parentIndex++)
            {
                foreach (RTNode n in gate.nodeChunk)
                {
                    if (n == gate.nodeChunk[parentIndex])
                        continue;

                    if (Vector3.Distance(gate.nodeChunk[parentIndex].positionInCanvas, n.positionInCanvas) < RTSettings.mergeDistance)
                    {
                        // The increment step nets to zero, so the index stays at 0. Each pass
                        // moves the current first child until childCount falls to 0.
                        for(var childIndex = 0; childIndex < gate.nodeChunk[parentIndex].transform.childCount; childIndex--, childIndex++)
                        {
                            gate.nodeChunk[parentIndex].transform.GetChild(childIndex).SetParent(gate.nodeChunk[parentIndex].transform.parent);
                        }

                        Destroy(gate.nodeChunk[parentIndex].gameObject);
                        gate.nodeChunk.RemoveAt(parentIndex);
                        parentIndex--;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Links inside each chunk are made first, then links to the previous gate's chunk. Lines are
    /// added only once every link exists.
    /// </summary>
    private void ConnectRecursiveNodes()
    {
        foreach (RTGate gate in _gateNodes)
        {
            gate.LinkNodesInChunk();
        }

        for(var chunk = 0; chunk < _gateNodes.Count; chunk++)
        {
            if (chunk > 0)
                _gateNodes[chunk].LinkToNodes(_gateNodes[chunk - 1].nodeChunk, false);
            
            if (chunk < _gateNodes.Count - 1)
                _gateNodes[chunk].LinkToNodes(_gateNodes[chunk].nodeChunk, true);
         }
        
        foreach (RTGate gate in _gateNodes)
        {
            gate.AddLinesToLinks();
        }
    }

    public void ConvertMap()
    {
        List<RecursiveTreeNode> nodeList = new List<RecursiveTreeNode>();

        foreach(RTGate gate in _gateNodes)
        {
            nodeList.Add(gate);
            for (int nodeIndex = 0; nodeIndex < gate.nodeChunk.Count; nodeIndex++)
            {
                nodeList.Add(gate.nodeChunk[nodeIndex]);
            }
        }

        transform.root.GetComponent<NodeLevelMapConverter>().ConvertMapSettings(nodeList);
    }
}
