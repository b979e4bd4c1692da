/*
 * Drives one store entry for an Unlockable. It shows the cost of the next tier and tints that cost
 * red when the coin bank can't cover it. It also toggles the per-tier feedback objects and the
 * locked overlay, and handles purchases. The cost display refreshes on enable and whenever
 * CoinBank.OnAmountChanged fires. The tier display refreshes on enable, through UpdateGUI, and
 * after a successful purchase. Tier state is read through the Unlockable each time, so the button
 * keeps no tier of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class StoreAbilityButton : MonoBehaviour
{
    public Unlockable unlockable; //serialize in editor refers to data
    public Button buyButton;
    public Text costText;
    public Text coinBankText;
    public Text unlockedValueText;

	[Header("Gameobjects to enable per unlocked tier, such as a colored border or a green overlay.")]
	public GameObject[] tierUnlockFeedbacks;
    
	[Header("Gameobjects to enable for the next tier that can be bought.")]
    public GameObject[] tierBuyableFeedbacks;
	public GameObject maxTierFeedback;

    private Color originalCostTextColor;

    public GameObject lockedOverlay;

    public string[] unlockableValues;

    void Awake()
    {
        // Cached before any update runs, so the cost text can return from red to its editor colour
        // once the player can afford the tier.
        originalCostTextColor = costText.color;
    }

	private void OnEnable()
	{
        updateCostGUI();
        updateTierGUI();
        // Only the cost display depends on coins, so only updateCostGUI is subscribed. OnDisable
        // removes it, so inactive buttons are not refreshed.
        CoinBank.OnAmountChanged += updateCostGUI;
    }

    private void OnDisable()
    {
        CoinBank.OnAmountChanged -= updateCostGUI;
    }

    public void UpdateGUI()
    {
        updateCostGUI();
        updateTierGUI();
    }

    //set costText
    void updateCostGUI()
    {
        if (coinBankText)
            coinBankText.text = CoinBank.amountOfCurrency.ToString();

        // A locked unlockable stays buyable. CostForNextTier maps tier -1 to 0, so unlocking it
        // costs costPerTier[0].
        if (unlockable.IsAvailable())
        {
            if (unlockable.GetTier() < unlockable.maxTier)
            {
                buyButton.interactable = true;
                costText.text = unlockable.CostForNextTier().ToString();
            }
            else
            {
                buyButton.interactable = false;
                costText.text = "";
            }
        }
        else
        {
            buyButton.interactable = true;
            costText.text = unlockable.CostForNextTier().ToString();
        }

        // At max tier, CostForNextTier returns 0 once the tier reaches costPerTier.Length, so the
        // text keeps its original colour.
        bool canAfford = unlockable.CostForNextTier() <= CoinBank.amountOfCurrency;

        costText.color = canAfford ? originalCostTextColor : new Color(0.87f, 0.1337f, 0.1f);
    }

    //set tier feedback
    void updateTierGUI()
    {
        int currentTier = unlockable.GetTier();

		// With currentTier 2, feedbacks 0 and 1 are on. The buyable loop below enables only index
		// 2, the next tier to buy.
		for (int i = 0; i < tierUnlockFeedbacks.Length; i++)
		{
            bool tierActive = i < currentTier;
            tierUnlockFeedbacks[i].SetActive(tierActive);
		}

        for (int i = 0; i < tierBuyableFeedbacks.Length; i++)
		{
            bool tierActive = i == currentTier;
            tierBuyableFeedbacks[i].SetActive(tierActive);
		}

        bool isAvailable = unlockable.IsAvailable();

        if (lockedOverlay)
        {
            lockedOverlay.SetActive(!isAvailable);
        }

        bool atMaxTier = currentTier >= unlockable.maxTier;
		if (maxTierFeedback)
		{
            maxTierFeedback.SetActive(atMaxTier);
        }
        if (buyButton)
        {
            buyButton.gameObject.SetActive(!atMaxTier);
        }       

        if (unlockedValueText)
        {
            // The tier is clamped into the array: tier -1 shows entry 0, and tier 5 with three
            // entries shows entry 2.
            if(unlockableValues.Length > 0)
                unlockedValueText.text = unlockableValues[Mathf.Clamp(currentTier, 0, unlockableValues.Length - 1)]; //clamps incase shitty input
            else
                unlockedValueText.text = "";
        }
    }

    //event
    public void BuyButtonClicked()
    {
        int cost = unlockable.CostForNextTier(); //store before upgrade keep original nextTierCost
        // The tier is raised and the purchase logged only when PayCurrency reports success.
        if (CoinBank.PayCurrency(cost))
        {
            unlockable.UpgradeToNextTier();
            updateCostGUI();
            updateTierGUI();

            // Built after the upgrade, so buying the second tier of an unlockable named X logs
            // X_tier_2, while cost still holds the price actually paid.
            string itemName = unlockable.name + "_tier_" + unlockable.GetTier();
            string itemCategory = unlockable.name;

            AnalyticsEvent.StoreItemClick(StoreType.Soft, itemName, itemCategory);
            AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "ability_store", cost, itemName, itemCategory);
        }
    }
}
