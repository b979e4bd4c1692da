using UnityEngine;

/// <summary>
/// Marks a spell prefab as a spell part that modifies a core.
/// </summary>
public class SpellModifier : MonoBehaviour
{
}
