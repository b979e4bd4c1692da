using UnityEngine;

/// <summary>
/// A pickup holding a spell. The highlight object is shown while the player has it selected.
/// </summary>
public class Loot : MonoBehaviour
{
    public string itemName;
    [TextArea] public string flavourText;
    public Spell spell;
    public Sprite icon;
    public GameObject highlight;

    public void Highlight()
    {
        if (highlight)
            highlight.SetActive(true);
    }

    public void RemoveHighlight()
    {
        if (highlight)
            highlight.SetActive(false);
    }
}
