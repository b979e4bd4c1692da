using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin balance persisted through SaveData as a string, plus per-part unlock flags.
/// </summary>
public class UserContainer : MonoBehaviour
{
	public int startMoney;
    public Text txt;


    public int  amountOfCurrency
    {
        // Each read parses the saved string; startMoney is used only when nothing is saved yet.
        get { return int.Parse(SaveData.GetString(SaveData.Key.Coins, startMoney.ToString())); }
        private set
        {
            SaveData.SetString(SaveData.Key.Coins, value.ToString());
            updateCurrencyText();
        }
    }

    void    Start()
    {
        updateCurrencyText();
    }
    // Use this for initialization
    void    Awake()
    {
    }
	
	// Update is called once per frame
	void    Update()
    {
    }

    /// <summary>
    /// Adds to the user's total
    /// </summary>
    /// <param name="amount"></param>
    public void RecieveCurrency(int amount)
    {
        // Every change is written to SaveData and refreshes the text right away.
        amountOfCurrency += amount;
    }

    /// <summary>
    /// Returns true if the user had enough. Subtracts from total.
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>True if the user paid.</returns>
    public bool PayCurrency(int amount)
    {
        // An amount of 0 or less always succeeds; a negative amount adds coins.
        if (amountOfCurrency >= amount)
        {
            amountOfCurrency -= amount;
            return true;
        }

        return false;
    }

    public bool CanBuy(int amount)
    {
        if (amountOfCurrency >= amount)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Updates our display text with the player's current amount of money
    /// </summary>
    private void updateCurrencyText()
    {
        txt.text = "$" + amountOfCurrency.ToString();
    }





    /// <summary>
    /// When a part is unlocked, the user doesn't have to pay for it from then on.
    /// </summary>
    /// <param name="partNumber"></param>
    /// <returns></returns>
    public bool UnlockPart(ushort partNumber)
    {
        // Already-unlocked parts return true without charging again.
        if (IsPartUnlocked(partNumber))
        {
            return true;
        }

        PartCatalogueEntry entryToUnlock = MM_Manager.instance.partCatalogue.getEntry(partNumber);
        // Disabled parts cannot be unlocked, even if the player has enough coins.
        if (entryToUnlock.disabled)
        {
            return false;
        }

        bool canUnlock = PayCurrency(entryToUnlock.unlockCost);
        if (canUnlock)
        {
            // The flag is written only after payment succeeds, keyed by the part number.
            SaveData.SetString(SaveData.Key.PartUnlock, "1", partNumber.ToString());
        }
        return canUnlock;
    }

    //Store the unlock variables in player prefs using the asset's ID number
    public bool IsPartUnlocked(ushort partNumber)
    {
        // Parts that cost 0 count as unlocked without any saved flag.
        if (MM_Manager.instance.partCatalogue.getEntry(partNumber).unlockCost == 0)
            return true;

        return "1" == SaveData.GetString(SaveData.Key.PartUnlock, "0", partNumber.ToString());
    }
}
