using UnityEngine;

/// <summary>
/// A spell the player casts: spawns its prefab at the player, aimed where the player aims. Its cooldown
/// is shortened by cooldownReduction percent of speed: 100 halves it.
/// </summary>
[System.Serializable]
public class Spell
{
    public GameObject spellPrefab;
    public float cooldown = 1f;
    public float cooldownReduction;
    public Sprite icon;

    [System.NonSerialized] float lastCastTime = float.NegativeInfinity;

    /// <returns>False while the spell is cooling down.</returns>
    public bool CastSpellFromPlayer()
    {
        if (Time.time < lastCastTime + cooldown * 100f / (100f + cooldownReduction))
            return false;
        lastCastTime = Time.time;

        var player = PlatformerCharacter2D.player;
        if (spellPrefab != null)
        {
            // The controls' cast direction: the aim, or with aiming off the facing, tilted up a slope.
            Vector2 aim = player.GetComponent<PlatformerControls>().getCastDirection();
            float angle = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg;
            Object.Instantiate(spellPrefab, player.position, Quaternion.Euler(0, 0, angle));
        }
        return true;
    }
}
