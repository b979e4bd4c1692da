using UnityEngine;

/// <summary>
/// The AI's team: saved monster designs as MonsterSerializer strings.
/// </summary>
public class AIMonsterTeam : ScriptableObject
{
    public string[] monsterStrings;
}
