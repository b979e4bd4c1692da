/*
 * Tracks the nearest overlapping Loot and highlights it. Fire1 or Fire3 pressed while the Loot
 * axis is held equips that loot into spell slot 0 or 2. A flag per slot records that the press was
 * a pickup, so PlatformerControls does not also cast with it. The flags clear only once no loot is
 * selected and the button is released. Coins are collected when their trigger is entered.
 */
using GenericInventorySystem;
using UnityEngine;

public class PlayerInteractWithItems : MonoBehaviour
{
	public PlayerInventory inventory;
	private Loot _selectedLoot;
	public Loot selectedLoot 
	{
		get { return _selectedLoot; }
		// The highlight is swapped only when the selection changes, so assigning the same loot
		// again does nothing.
		set 
		{
			if (value != _selectedLoot) {
				if (_selectedLoot != null)
					_selectedLoot.RemoveHighlight();
				if (value != null)
					value.Highlight();
				
				_selectedLoot = value;
			}
		}
	}   
    /// <summary>
    /// Indexed by spell slot; this class sets only slots 0 and 2.
    /// </summary>
    [HideInInspector] public bool[] lastClickPickedUpSpell = new bool[3];    
    /// <summary>
    /// The Loot axis counts as pressed above 0.3.
    /// </summary>
    public static bool IsLootButtonPressed { get { return Input.GetAxis("Loot") > 0.3f; } }


    void Start ()
	{
	}
	
	void Update ()
	{
		if ((selectedLoot != null))
        {
            if (Input.GetButtonDown("Fire1") && IsLootButtonPressed) 
            {
                lastClickPickedUpSpell[0] = true;
                inventory.EquipSpell(0, selectedLoot);
            } 
            else if (Input.GetButtonDown("Fire3") && IsLootButtonPressed) 
            {
                lastClickPickedUpSpell[2] = true;
				inventory.EquipSpell(2, selectedLoot);
            }   
		}
        else
        {
            // A flag is cleared only while nothing is selected and its button is up, so holding
            // the button after pickup still blocks casting.
            if (lastClickPickedUpSpell[0] && !Input.GetButton("Fire1")) {
                lastClickPickedUpSpell[0] = false;
            }
            if (lastClickPickedUpSpell[2] && !Input.GetButton("Fire3")) {
                lastClickPickedUpSpell[2] = false;
            }
        }
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Item" && ((collision.gameObject.GetComponentInParent<Coins>()) != null))
			collision.gameObject.GetComponentInParent<Coins>().TakeMoney(inventory);
	}

	public void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Item" && collision.gameObject.GetComponentInParent<Loot>() != null)
		{
			Loot loot = collision.gameObject.GetComponentInParent<Loot>();
			
			if (selectedLoot == null)
				selectedLoot = loot;
			else
			{
				// Squared distances keep the same order as real distances and need no square root.
				float candidateDist = (loot.transform.position - this.transform.position).sqrMagnitude;
				float selectedDist = (selectedLoot.transform.position - this.transform.position).sqrMagnitude;
				if (candidateDist < selectedDist)
					selectedLoot = loot;
			}
		}
	}
	
	private void OnTriggerExit2D(Collider2D collision)
	{
		// Only leaving the selected loot clears the selection; other loot still overlapping is
		// picked again on its next OnTriggerStay2D.
		if (collision.gameObject.tag == "Item" && collision.gameObject.GetComponentInParent<Loot>() != null
		    && collision.gameObject.GetComponentInParent<Loot>() == selectedLoot)
		{
			selectedLoot = null;
		}
	}
}
