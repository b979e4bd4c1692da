/*
 * Links one saved monster slot in the builder to its UI toggle, edit button, number label and the
 * monster spawned in the scene. Every live slot registers in the static allSlots list on Start and
 * leaves it on destroy, so the static ReloadSpawnedMonster can reach a slot by its index.
 * Activating the toggle makes the slot the active one in MM_Manager, and an empty slot opens the
 * editor at once. Editing removes the in-scene monster, loads the slot into BuilderManager and
 * switches the build window on. Reloading respawns the saved monster at its saved position.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class BuilderMonsterSlot : MonoBehaviour
{
    public int slotIndex;

    public Button editButton;
    public Text monsterLabel;

    public Toggle buildWindowToggler;
    public GameObject currentIngameMonster;

    public string monsterAutoTargetTag = "";

    public static List<BuilderMonsterSlot> allSlots = new List<BuilderMonsterSlot>();

    public void Start()
    {
        // Only the slot matching MM_Manager's active slot starts switched on and shows its edit
        // button.
        bool active = slotIndex == MM_Manager.instance.GetActiveMonsterSlot();
        this.  GetComponent<Toggle>().isOn = active;
        
        HasMonster();

        refreshMonsterLabel();
        if (editButton)
        {
            editButton.onClick.AddListener(editButtonClicked);
            editButton.gameObject.SetActive(active);
        }

        allSlots.Add(this);
        reloadSpawnedMonster();
    }

    void refreshMonsterLabel()
    {
        if (monsterLabel)
        {
            // A filled slot shows its 1-based number, so slot 0 reads "1"; an empty slot shows
            // "+".
            monsterLabel.text = HasMonster() ? (slotIndex + 1).ToString() : "+";
        }
    }

    private void OnDestroy()
    {
        allSlots.Remove(this);
    }

    private void reloadSpawnedMonster()
    {
        // The old instance is destroyed first, so a reload never leaves two monsters for one slot.
        if (currentIngameMonster)
        {
            Destroy(currentIngameMonster);
            currentIngameMonster = null;
        }

        if (HasMonster())
        {
            Vector2 spawnPoint = BuilderManager.getSavedSpawnPos(slotIndex);
            Scene scene = gameObject.scene;
            MonsterMind mind = BuilderManager.instance.spawnIngameMonster(slotIndex,scene,monsterAutoTargetTag,"Monster");
            currentIngameMonster = mind.transform.root.gameObject;

            // The whole root is shifted so the body, not the root, lands on the saved point: with
            // spawn (3,1) and body at (5,2), the offset is (-2,-1).
            Vector2 offset = spawnPoint - (Vector2) mind.body.transform.position;
            currentIngameMonster.transform.position += (Vector3) (offset);
        }

        refreshMonsterLabel();
    }

    public static void ReloadSpawnedMonster(int slotIndex)
    {
        // Only the first registered slot with this index is reloaded, and nothing happens if none
        // is alive.
        BuilderMonsterSlot slot = allSlots.Find(s => s.slotIndex == slotIndex);
        if (slot)
        {
            slot.reloadSpawnedMonster();
        }
    }

    public void ToggleActiveMonsterSlot(bool active)
    {
        if (editButton)
            editButton.gameObject.SetActive(active);

        if (active)
        {

            MM_Manager.instance.SetActiveMonsterSlot(slotIndex);
            if (!HasMonster())
            {
                editMonster();
            }
        }
    }

    public void editButtonClicked()
    {
        editMonster();
    }

    private bool HasMonster()
    {
        return BuilderManager.instance.hasMonster(slotIndex);
    }

    void editMonster()
    {
        if (currentIngameMonster != null)
        {
            // The in-scene copy is removed before the slot is loaded for editing.
            Destroy(currentIngameMonster.gameObject);
            currentIngameMonster = null;
        }

        BuilderManager.instance.loadMonster(slotIndex);
        buildWindowToggler.isOn = true;
    }
}
