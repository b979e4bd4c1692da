/*
 * Holds the player's money and equipped spells. Update eases the money text toward Money, and
 * EquipSpell drops the loot of the spell in a slot before putting the new loot there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

using GenericInventorySystem;

// Description: script container for the player character.
public class PlayerInventory : MonoBehaviour
{
	private int _money = 0;
	public SpellCollection spells;
	public int Money { get { return _money;  } set { _money = value; } }
	private float displayedMoneyValue = 0;
	public Text moneyText;

	void Start()
	{
	}

	void Update()
	{
		if (displayedMoneyValue < Money || displayedMoneyValue > Money) {
			float dir = Money - displayedMoneyValue;
			// The count rises by at least 10 per second; for example, from 0 toward 100 at a delta
			// of 0.02 s it rises by 6. When Money is below the shown value the step is still
			// +10·dt, so the clamp snaps the text straight down to Money.
			displayedMoneyValue += Mathf.Max(dir * 3f, 10f) * Time.deltaTime;
			if (displayedMoneyValue > Money)
				displayedMoneyValue = Money;
			moneyText.text = Mathf.RoundToInt(displayedMoneyValue).ToString();
		}
	}

	public void AddMoney(int amount)
	{
		Money += amount;
	}

	public void EquipSpell(int slot = 0, Loot loot = null)
	{
		if (spells.SpellLoot[slot] != null && spells.SpellLoot[slot].spell != null)
		{
			// The previous spell's loot is respawned 2 units above the player before the slot is
			// overwritten.
			LootManager.instance.SpawnLoot(transform.position + new Vector3(0, 2), spells.SpellLoot[slot]);
		} 
		
		spells.SetSpell(slot, loot.spell, loot);
		// The collider is disabled at once so that triggers stop seeing the loot during the 0.2 s
		// before it is destroyed.
		loot.gameObject.GetComponentInChildren<CircleCollider2D>().enabled = false;
        Destroy(loot.gameObject, .2f);
	}
}
