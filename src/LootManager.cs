using UnityEngine;

namespace GenericInventorySystem
{
    /// <summary>
    /// Spawns loot pickups in the world.
    /// </summary>
    public class LootManager : MonoBehaviour
    {
        public static LootManager instance;

        public Loot lootPrefab;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Spawns a pickup at position that carries the given loot's data.
        /// </summary>
        public Loot SpawnLoot(Vector3 position, Loot loot)
        {
            Loot drop = Instantiate(lootPrefab, position, Quaternion.identity);
            drop.itemName = loot.itemName;
            drop.flavourText = loot.flavourText;
            drop.spell = loot.spell;
            drop.icon = loot.icon;
            return drop;
        }
    }
}
