/*
 * Spawns the monster described by monsterString and charges its build cost to manaPool when one is
 * set. It then moves the monster to spawnLocation and swaps its renderers onto spriteMaterial. The
 * cost is computed on first use and cached.
 */
using UnityEngine;

public class MonsterSpawnerBase : MonoBehaviour
{
    public string monsterString;
    public Transform spawnLocation;
    public ManaPool manaPool;

    public Material spriteMaterial;

    public string monsterAutoTargetTag = "Enemy";
    public string layerName = "Player";
    public string tagName = "Player";

    public Color spriteColor = new Color(1f, 1f, 1f, 1f);

    protected int spawnCost
    {
        get
        {
            if (cachedCost == -1)
                updateCachedCost();
            return cachedCost;
        }
    }

    /// <summary>
    /// -1 means not yet computed. It stays -1 while monsterString is empty.
    /// </summary>
    private int cachedCost = -1;

    protected bool canSpawn()
    {
        if (!hasMonster())
            return false;
        // Unlike spawnMonster, this needs manaPool to be set.
        return manaPool.CanAfford(spawnCost);
    }

    public virtual bool spawnMonster()
    {
        if (!hasMonster())
            return false;

        // Without a mana pool, spawning costs nothing.
        var hasMana = manaPool ? manaPool.Spend(spawnCost) : true;
        if (hasMana)
        {
            var scene = gameObject.scene;

            var monster = BuilderManager.instance.spawnIngameMonster(monsterString, scene, monsterAutoTargetTag,
                layerName);
            monster.tag = tagName;


            var spawnPos = spawnLocation ? (Vector2) spawnLocation.position : Vector2.zero;
            var monsterRoot = monster.transform.root.gameObject;
            // Moves the root in 2D so the body lands on spawnPos, or on the origin when no
            // spawnLocation is set. The z value is unchanged.
            monsterRoot.transform.position += (Vector3) (spawnPos - (Vector2) monster.body.transform.position);

            var spriteRenderers = monsterRoot.GetComponentsInChildren<SpriteRenderer>();
            var meshRenderers = monsterRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var spriteRenderer in spriteRenderers)
                spriteRenderer.material = spriteMaterial;

            foreach (var meshRenderer in meshRenderers)
            {
                // The texture is read before the swap and set back on the new material, so each
                // mesh keeps its own texture.
                var tex = meshRenderer.material.mainTexture;
                meshRenderer.material = spriteMaterial;
                meshRenderer.material.mainTexture = tex;
            }
        }

        // False when no mana was spent, which makes the AI retry this same monster later.
        return hasMana;
    }

    protected bool hasMonster()
    {
        return monsterString != null && monsterString != "";
    }

    private void updateCachedCost()
    {
        if (monsterString == null || monsterString == "")
            return;
        var monster = MonsterSerializer.MonsterFromString(monsterString);
        cachedCost = 0;
        foreach (var monsterPart in monster.parts)
        {
            // The cost is the sum of each part's catalogue buildCost, e.g. parts of cost 3 and 5
            // give 8.
            var entry = MM_Manager.instance.partCatalogue.getEntry(monsterPart.partNumber);
            cachedCost += entry.buildCost;
        }
    }
}
