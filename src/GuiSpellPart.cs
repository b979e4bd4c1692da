/*
 * Holds a spell prefab and equipped flag, classifying the prefab by which spell component it has.
 */
using UnityEngine;

public class GuiSpellPart : MonoBehaviour
{
	public enum SpellPartType
	{
		Invalid,
		Core,
		Modifier,

	}

	public SpellPartType type
	{
		get
		{
			// Checked first, so a prefab carrying both components reports Core.
			if (spellPrefab.GetComponent<SpellCore>() != null)
				return SpellPartType.Core;
			if (spellPrefab.GetComponent<SpellModifier>() != null)
				return SpellPartType.Modifier;

			Debug.LogError("Invalid spell prefab assigned to SpellInInventory. Must have SpellCore or SpellModifier.", this);
			return SpellPartType.Invalid;
		}
	}

	public bool equipped;

	public Transform spellPrefab;
}
