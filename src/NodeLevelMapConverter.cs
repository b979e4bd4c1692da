using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the generated tree into the level map, one level node per tree node in the given order, and
/// ends the generation.
/// </summary>
[RequireComponent(typeof(LevelNodeMap))]
public class NodeLevelMapConverter : MonoBehaviour
{
    public void ConvertMapSettings(List<RecursiveTreeNode> nodes)
    {
        var map = GetComponent<LevelNodeMap>();
        map.levelNodes.Clear();
        foreach (var node in nodes)
            map.levelNodes.Add(new LevelNode { node = node });

        RecursiveTreeMaster.instance.generating = false;
        SaveLoadScript.instance.safeToSave = true;
    }
}
