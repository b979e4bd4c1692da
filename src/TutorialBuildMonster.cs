/*
 * Hides this tutorial object on start when BuilderManager reports a monster in any slot.
 */
using UnityEngine;

public class TutorialBuildMonster : MonoBehaviour
{
    void Start ()
    {
        if (BuilderManager.instance.hasMonsterAnySlot())
        {
            gameObject.SetActive(false);
        }    
    }
}
