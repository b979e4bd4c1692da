/*
 * Grows a branching tree of UI nodes. Each node picks a random number of child prefabs, fans them
 * out around itself at random distances, keeps those that fit on the canvas and repeats the
 * process on each kept child. Branches run as coroutines that share RTSettings: runningCoroutines
 * is raised on entry and lowered on every exit so callers can wait for all branches, while
 * TotalIterations caps the total node count. Every placed node is appended to the shared chunk
 * list passed down the recursion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class RecursiveTreeNode : MonoBehaviour
{
    [MinMaxSlider(0, 360)] public Vector2 randomAngle;
    [MinMaxSlider(10, 600)] public Vector2 randomDistance;

    public Vector3 positionInCanvas;

    public List<RecursiveTreeNode> connectedNodes = new List<RecursiveTreeNode>();
    public List<LineRenderer> lines = new List<LineRenderer>();

    [Space(10)][Header("Output Nodes")]
    [SerializeField] protected int minNumberToSpawn = 2;
    [SerializeField] protected int maxNumberToSpawn = 4;

    [Tooltip("Output Nodes will randomize which of these types to spawn")]
    [SerializeField] protected RTNode[] nodeTypes = new RTNode[1];

    /// <summary>
    /// DetermineOutputNodes fills this list of child prefabs, and it must run before
    /// SpawnRecursiveNodes reads it, as GenerateChunk ensures.
    /// </summary>
    protected List<RTNode> _outputNodes;

    public IEnumerator GenerateChunk(RTSettings settings, List<RTNode> nodeChunk, int iterationLimit, int iteration)
    {
        settings.runningCoroutines++;
        DetermineOutputNodes();
        yield return StartCoroutine(SpawnRecursiveNodes(settings, nodeChunk, iterationLimit, iteration));
        settings.runningCoroutines--;
    }

    /// <summary>
    /// Determines an amount of output nodes to be spawned as well as their node types.<br />
    /// Nodes are picked randomly from the provided array of node types.<br />
    /// Minimum and maximum amount of output nodes are using for randomising an amount.
    /// </summary>
    protected void DetermineOutputNodes()
    {
        _outputNodes = new List<RTNode>();

        // Integer Random.Range excludes its maximum, hence the +1: min 2 and max 4 give 2, 3 or 4
        // children. nodeTypes must hold at least one entry.
        var amount = Random.Range(minNumberToSpawn, maxNumberToSpawn + 1);
        for (var index = 0; index < amount; index++)
        {
            _outputNodes.Add(nodeTypes[Random.Range(0, nodeTypes.Length)]);
        }

        for (var i = 0; i < _outputNodes.Count; i++)
        {
            // Each picked type is replaced by the prefab the manager holds under the same name.
            _outputNodes[i] = RecursiveTreeMaster.instance.PRM.GetPrefab(_outputNodes[i].name);
        }
    }

    protected IEnumerator SpawnRecursiveNodes(RTSettings settings, List<RTNode> nodeChunk, int iterationLimit, int iteration)
    {
        settings.runningCoroutines++;
        // The counter is raised before this check so the early exit can lower it and keep the
        // count balanced.
        if (settings.TotalIterations >= settings.maxAllowedIterations)
        {
            settings.runningCoroutines--;
            yield break;
        }

        int newIteration = iteration + 1;

        if (newIteration <= settings.recursiveIterations && newIteration <= iterationLimit)
        {
            var canvasRect = RecursiveTreeMaster.instance.canvas.GetComponent<RectTransform>().rect;

            var stepInDegrees = _outputNodes.Count <= 1 ? 0 : Random.Range(randomAngle.x, randomAngle.y);
            // Children fan out evenly around straight up. Three children with a 30 degree step
            // start at -30 and get -30, 0 and 30; a single child gets step 0 and sits at angle 0.
            var currentAngle = stepInDegrees * (_outputNodes.Count - 1) / -2f;

            for (var index = 0; index < _outputNodes.Count; index++)
            {
                var node = Instantiate(_outputNodes[index], transform);
                node.gameObject.name = _outputNodes[index].name;
                var childRect = node.GetComponent<RectTransform>().rect;

                var additiveDistance = Random.Range(randomDistance.x, randomDistance.y);
                // Each child is first pushed straight up from this node by a random distance, then
                // swung around it.
                node.transform.localPosition = new Vector3(0, additiveDistance, 0);

                node.transform.RotateAround(transform.position, Vector3.forward, currentAngle);
                currentAngle += stepInDegrees;

                var position = GetPositionInCanvas(node);
                // The child's rect must lie fully inside the canvas rect, taken as centred on the
                // canvas origin. On a 1920-wide canvas, a 100-wide child needs x between -910 and
                // 910.
                if (position.x + childRect.width / 2f > canvasRect.width / 2f
                    || position.x - childRect.width / 2f < -canvasRect.width / 2f
                    || position.y + childRect.height / 2f > canvasRect.height / 2f
                    || position.y - childRect.height / 2f < -canvasRect.height / 2f)
                {
                    Destroy(node.gameObject);
                    settings.runningCoroutines--;
                    // Leaving here also skips every remaining sibling in this fan, not just the
                    // child that fell outside.
                    yield break;
                }
                node.positionInCanvas = position;

                nodeChunk.Add(node);
                // Counted before the child's branch starts, so its cap check sees this node.
                settings.TotalIterations++;
                StartCoroutine(node.GenerateChunk(settings, nodeChunk, iterationLimit, newIteration));
            }
        }
        settings.runningCoroutines--;
    }

    protected Vector3 GetPositionInCanvas(RecursiveTreeNode node)
    {
        return RecursiveTreeMaster.instance.canvas.transform.InverseTransformPoint(node.transform.position);
    }
}
