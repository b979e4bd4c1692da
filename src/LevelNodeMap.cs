using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level map built from the generated tree. The player starts at startingNodeID and each node's
/// indexMovedTo tells where they went on from it.
/// </summary>
public class LevelNodeMap : MonoBehaviour
{
    public bool hideNodes;
    public int startingNodeID;
    public List<LevelNode> levelNodes = new List<LevelNode>();

    /// <summary>
    /// Shows what the loaded data says: with hideNodes, only the nodes walked from the start and the
    /// ones linked from the last of them; without it, every node.
    /// </summary>
    public void LoadMap()
    {
        var shown = new HashSet<int>();
        int current = startingNodeID;
        while (current >= 0 && current < levelNodes.Count && shown.Add(current) && levelNodes[current].indexMovedTo >= 0)
            current = levelNodes[current].indexMovedTo;
        if (current >= 0 && current < levelNodes.Count)
            foreach (var next in levelNodes[current].node.connectedNodes)
                shown.Add(levelNodes.FindIndex(l => l.node == next));

        for (int i = 0; i < levelNodes.Count; i++)
        {
            bool visible = !hideNodes || shown.Contains(i);
            foreach (var graphic in levelNodes[i].node.GetComponents<Graphic>())
                graphic.enabled = visible;
            var node = levelNodes[i].node;
            // A line is drawn to the connected node of the same index and shows only when both of its ends do.
            for (int k = 0; k < node.lines.Count; k++)
                node.lines[k].enabled = visible && (!hideNodes || shown.Contains(levelNodes.FindIndex(l => l.node == node.connectedNodes[k])));
        }
    }
}

[System.Serializable]
public class LevelNode
{
    public RecursiveTreeNode node;
    // Where the player went on from this node; -1 while they have not.
    public int indexMovedTo = -1;
}
