using UnityEngine;

/// <summary>
/// The runner's name for the player's coins: the same balance UserContainer keeps under SaveData's
/// Coins key. Hearts are kept in PlayerPrefs.
/// </summary>
public static class CoinBank
{
    public static System.Action OnAmountChanged;

    public static int amountOfCurrency
    {
        get { return int.Parse(SaveData.GetString(SaveData.Key.Coins, "0")); }
        private set
        {
            SaveData.SetString(SaveData.Key.Coins, value.ToString());
            if (OnAmountChanged != null)
                OnAmountChanged();
        }
    }

    public static void RecieveCurrency(int amount)
    {
        amountOfCurrency += amount;
    }

    /// <returns>True if the player had enough and paid.</returns>
    public static bool PayCurrency(int amount)
    {
        if (amountOfCurrency < amount)
            return false;
        amountOfCurrency -= amount;
        return true;
    }

    public static void RecieveHearts(int amount)
    {
        PlayerPrefs.SetInt("Hearts", PlayerPrefs.GetInt("Hearts", 0) + amount);
    }
}
