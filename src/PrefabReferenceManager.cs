using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The node prefabs tree generation spawns, found by name.
/// </summary>
public class PrefabReferenceManager : MonoBehaviour
{
    public List<RTNode> nodePrefabs = new List<RTNode>();

    public RTNode GetPrefab(string prefabName)
    {
        return nodePrefabs.Find(prefab => prefab.name == prefabName);
    }
}
