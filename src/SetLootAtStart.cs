/*
 * Copies name, flavour text, spell and sprite from one Loot template in a list onto this object's
 * Loot and SpriteRenderer. With pickNextInLine the template comes from the saved lootIndex
 * preference. Start then stores the following index, wrapping to 0, so each object that starts
 * takes the next template in turn. Awake and Start both run the same copy, and Start reads the
 * preference again.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Set the game object's loot at the start.
/// </summary>
public class SetLootAtStart : MonoBehaviour
{


    public bool pickNextInLine;
    public List<Loot> lootOBjects = new List<Loot>();
    Loot thisLoot;
    /// <summary>
    /// Stays 0 without pickNextInLine, so the first template is always used.
    /// </summary>
    int lootIndex;



    public void Awake()
    {
        if (pickNextInLine)
        {
            lootIndex = PlayerPrefs.GetInt("lootIndex", 0);
            // A stale saved index, such as 5 with three templates, falls back to 0.
            if (lootIndex >= lootOBjects.Count)
            {
                lootIndex = 0;
            }
        }
       
       
       thisLoot = GetComponent<Loot>();
       thisLoot.itemName = lootOBjects[lootIndex].itemName;
       thisLoot.flavourText = lootOBjects[lootIndex].flavourText;
       thisLoot.spell = lootOBjects[lootIndex].spell;

       thisLoot.spell.icon = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;
       thisLoot.icon = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;
       GetComponent<SpriteRenderer>().sprite = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;


    }

    // Start is called before the first frame update
    void Start()
    {
        if (pickNextInLine)
        {
            lootIndex = PlayerPrefs.GetInt("lootIndex", 0);
            if (lootIndex >= lootOBjects.Count)
            {
                lootIndex = 0;
            }
        }
       
        thisLoot = GetComponent<Loot>();
        thisLoot.itemName = lootOBjects[lootIndex].itemName;
        thisLoot.flavourText = lootOBjects[lootIndex].flavourText;
        thisLoot.spell = lootOBjects[lootIndex].spell;

        thisLoot.spell.icon = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;
        thisLoot.icon = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;
        GetComponent<SpriteRenderer>().sprite = lootOBjects[lootIndex].GetComponent<SpriteRenderer>().sprite;

        // With three templates and a saved 2, this object uses template 2, then 0 is stored for
        // the next one.
        if (pickNextInLine)
        {
            lootIndex++;
            if (lootIndex >= lootOBjects.Count)
            {
                lootIndex = 0;
            }

            PlayerPrefs.SetInt("lootIndex", lootIndex);
        }


}

}
