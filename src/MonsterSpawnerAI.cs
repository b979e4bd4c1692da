/*
 * Builds one MonsterSpawnerBase per non-empty string in monsterTeam, each on a new GameObject
 * sharing this component's spawn location, mana pool, tags, layer, color and material. A timer
 * counts down each fixed step. When it runs out, the pre-picked random spawner tries to spawn. A
 * new pick is made only after a success, so the AI keeps retrying the same monster until the mana
 * pool can pay for it. With waitForPlayerSpawn, nothing counts down until the static
 * OnPlayerSpawnMonster event has fired once.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterSpawnerAI : MonoBehaviour
{
    [Header("AI spawns in random order.", order = -2)]
    [Header("Waits for enough mana. No smart logic.", order = -1)]
    [Header("Monsters taken from asset:")]
    public AIMonsterTeam monsterTeam;

    [Header("Settings into the monster spawners:")]
    public Transform spawnLocation;
    public ManaPool manaPool;
    public Material spriteMaterial;

    public float trySpawnInterval = 1f;

    public bool waitForPlayerSpawn = true;

    public string monsterAutoTargetTag = "Player";
    public string layerName = "Monster";
    public string tagName = "Enemy";

    public Color TeamColor = new Color(1f, 0, 0, 1);

    private readonly List<MonsterSpawnerBase> spawners = new List<MonsterSpawnerBase>();

    /// <summary>
    /// Starting at 1 puts the first attempt one second of fixed time after counting begins.
    /// </summary>
    private float trySpawnTimer = 1f;

    /// <summary>
    /// Index into spawners of the monster to try next, or -1 when spawners is empty.
    /// </summary>
    private int nextMonster;

    private bool playerHasSpawnedSomething;

    private void pickNextMonster()
    {
        if (spawners.Count == 0)
        {
            nextMonster = -1;
            return;
        }

        // The integer Random.Range excludes its upper bound, so this yields 0 to Count-1.
        nextMonster = Random.Range(0, spawners.Count);
    }


    private void Start()
    {
        // Static event subscription, removed again in OnDestroy.
        MonsterSpawnerButton.OnPlayerSpawnMonster += HandleOnPlayerSpawnMonster;

        if (monsterTeam)
            foreach (var monsterString in monsterTeam.monsterStrings)
            {
                addSpawner("AI Spawner", monsterString);
            }


        pickNextMonster();
    }

    private void HandleOnPlayerSpawnMonster()
    {
        playerHasSpawnedSomething = true;
    }

    private void OnDestroy()
    {
        MonsterSpawnerButton.OnPlayerSpawnMonster -= HandleOnPlayerSpawnMonster;
    }

    private void addSpawner(string gameObjectName, string monsterString)
    {
        // Empty strings get no spawner, so spawners can be shorter than monsterStrings and indices
        // refer only to spawners.
        if (monsterString == null || monsterString == "")
            return;
        var spawner = new GameObject(gameObjectName).AddComponent<MonsterSpawnerBase>();
        spawner.monsterString = monsterString;
        spawner.spawnLocation = spawnLocation;
        spawner.monsterAutoTargetTag = monsterAutoTargetTag;
        spawner.layerName = layerName;
        spawner.tagName = tagName;
        spawner.manaPool = manaPool;
        spawner.spriteColor = TeamColor;
        spawner.spriteMaterial = spriteMaterial;
        spawners.Add(spawner);
    }

    private void FixedUpdate()
    {
        if (waitForPlayerSpawn && !playerHasSpawnedSomething)
            return;

        trySpawnTimer -= Time.fixedDeltaTime;

        if (trySpawnTimer <= 0f)
        {
            // This re-picks without resetting the timer, so an empty spawner list is checked again
            // every fixed step.
            if (nextMonster == -1)
            {
                pickNextMonster();
                return;
            }

            if (spawners[nextMonster].spawnMonster())
                pickNextMonster();

            // Reset after both success and failure, e.g. an interval of 1 at 50 steps per second
            // gives 50 steps between attempts.
            trySpawnTimer = trySpawnInterval;
        }
    }
}
