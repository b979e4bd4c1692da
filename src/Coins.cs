using UnityEngine;

namespace GenericInventorySystem
{
    /// <summary>
    /// A coin pickup: taking it adds its amount to the inventory and to this run's coins.
    /// </summary>
    public class Coins : MonoBehaviour
    {
        public int amount = 1;

        public void TakeMoney(PlayerInventory inventory)
        {
            inventory.AddMoney(amount);
            RunnerData.coinsThisRun += amount;
            Destroy(gameObject);
        }
    }
}
