/*
 * Spawns the active monster slot into the last loaded scene and moves it so its body sits on this
 * object. This happens on Start, or, when waitForMonsterBuilder is set, on the first OnBuyMonster
 * event. The handler unsubscribes before spawning, so only one purchase starts the quest.
 */
using Cinemachine;
using UnityEngine;

public class MonsterQuestSetup : MonoBehaviour
{
    public string attackTargetTag = "Enemy";
    public string layerName = "Player";
    public string monsterTag = "Player";

    public CinemachineVirtualCamera camera;

    public bool waitForMonsterBuilder;

    [HideInInspector] public GameObject monsterObject;

    private void Start()
    {
        if (!waitForMonsterBuilder)
        {
            StartQuest();
            return;
        }

        BuilderBuyButton.OnBuyMonster += HandleOnBuyMonster;
    }

    private void HandleOnBuyMonster()
    {
        BuilderBuyButton.OnBuyMonster -= HandleOnBuyMonster;
        StartQuest();
    }

    private void OnDestroy()
    {
        // A setup gone before any purchase leaves the static event too.
        BuilderBuyButton.OnBuyMonster -= HandleOnBuyMonster;
    }

    public void StartQuest()
    {
        var slot = MM_Manager.instance.GetActiveMonsterSlot();
        var scene = MM_Manager.instance.GetLastLoadedScene();
        var monster = BuilderManager.instance.spawnIngameMonster(slot, scene, attackTargetTag, layerName);
        monsterObject = monster.gameObject;
        monster.aggroRange = 10000;
        monster.tag = monsterTag;
        // Shifts the whole monster by the body's offset from this object, e.g. setup at (5,0) and
        // body at (1,0) moves it by (4,0).
        monster.transform.position += transform.position - monster.body.transform.position;
    }

    private void Update()
    {
    }
}
