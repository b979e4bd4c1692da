/// <summary>
/// The player's spawner. A successful spawn raises OnPlayerSpawnMonster, which lets the AI start.
/// </summary>
public class MonsterSpawnerButton : MonsterSpawnerBase
{
    public static System.Action OnPlayerSpawnMonster;

    public override bool spawnMonster()
    {
        bool spawned = base.spawnMonster();
        if (spawned && OnPlayerSpawnMonster != null)
            OnPlayerSpawnMonster();
        return spawned;
    }
}
