using UnityEngine;

/// <summary>
/// On an in-game part prefab: where its sockets and its pivot sit, to place parts as the builder did.
/// </summary>
public class InfoForBuildMode : MonoBehaviour
{
    public Transform[] socketPositions;
    public Transform pivotPosition;
}
