/*
 * Buy action for the builder: takes the current build cost, saves the built monster into the
 * active slot, optionally closes the builder, then raises OnBuyMonster.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuilderBuyButton : MonoBehaviour {

    public CloseMonsterBuilder closeBuilderOnBuy;
    public Transform spawnAtPosition;
    public string spawnAtPositionTag;
    public bool beginQuestOnBuy = true;
    public string spawnedMonsterTargetTag = "Enemy";
    public string spawnedMonsterLayerName = "Player";

    public static System.Action OnBuyMonster;

    public void BuyIfPossible()
    {
        var container = MM_Manager.instance.userContainer;
        var cost = BuilderManager.instance.currentCost;
        // When PayCurrency returns false, nothing is saved or closed and no event fires.
        if (!container.PayCurrency(cost))
            return;
 
        int currentSlot = MM_Manager.instance.GetActiveMonsterSlot();
        BuilderManager.instance.saveMonster(currentSlot);

        if (closeBuilderOnBuy)
            closeBuilderOnBuy.CloseBuilder();

        if (OnBuyMonster != null)
            OnBuyMonster();
        
    }

    public void Update()
    {
    }
}
