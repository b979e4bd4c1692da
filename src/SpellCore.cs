using UnityEngine;

/// <summary>
/// Marks a spell prefab as a core spell part.
/// </summary>
public class SpellCore : MonoBehaviour
{
}
