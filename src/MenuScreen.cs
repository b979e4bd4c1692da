/*
 * Death-screen menu. Each time it is enabled, it shows the run distance, banks the run's coins
 * with an analytics event and resets the bonus UI. If the store has a receipt for doublecoins,
 * both double-coin buttons hide and the FSM is notified. ReceiveBonusCoins banks the run's coins
 * once more per run, and GoToStep2 tweens the button groups.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using HutongGames.PlayMaker;

public class MenuScreen : MonoBehaviour {

    public Text meters;
    public Vector3 buttonsOffscreenOffset = new Vector3(0, -800, 0);
    public GameObject step1Buttons, step2Buttons;
    public Button doubleCoinsAdButton;
    public Button doubleCoinsForeverButton;
    public GameObject bonusCoinsRoot;

    public PlayMakerFSM fsm;

    private void Awake()
    {
        // Moves the second button group off screen; GoToStep2 brings it back by the same offset.
        step2Buttons.transform.position += buttonsOffscreenOffset;
        // Reset when this menu awakes, so each run allows one bonus claim.
        RunnerData.bonusCoinsReceivedThisRun = false;
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        meters.text = PlatformerCharacter2D.player.distanceFromStart.ToString("0") + " m";

        CoinBank.RecieveCurrency(RunnerData.coinsThisRun);
        UnityEngine.Analytics.AnalyticsEvent.ItemAcquired(UnityEngine.Analytics.AcquisitionType.Soft, "death_screen", RunnerData.coinsThisRun, "coins", "coins");

        if (bonusCoinsRoot)
        {
            bonusCoinsRoot.SetActive(false);
        }

        if (doubleCoinsAdButton)
        {
            doubleCoinsAdButton.gameObject.SetActive(true);
        }

        if (doubleCoinsForeverButton)
        {
            doubleCoinsForeverButton.gameObject.SetActive(true);
        }

        var product = CodelessIAPStoreListener.Instance.StoreController.products.WithID("doublecoins");

        if (product.hasReceipt)
        {
            doubleCoinsForeverButton.gameObject.SetActive(false);
            doubleCoinsAdButton.gameObject.SetActive(false);

            fsm.SendEvent("hasboughtdoublecoins");
        }
    }

    public void DoubleCoins()
    {
    }

    public void GoToStep2()
    {
        //slide away for playmaker
        iTween.MoveBy(step1Buttons, buttonsOffscreenOffset, 0.7f);
        // Step 1 slides away by the offset over 0.7 s while step 2 returns by the negated offset
        // over 1 s.
        iTween.MoveBy(step2Buttons, -buttonsOffscreenOffset, 1);
    }

    public void ReceiveBonusCoins()
    {
        // Repeated taps cannot pay the bonus twice in one run.
        if (RunnerData.bonusCoinsReceivedThisRun)
        {
            return;
        }

        if (bonusCoinsRoot)
        {
            bonusCoinsRoot.SetActive(true);
        }

        if (doubleCoinsAdButton)
        {
            doubleCoinsAdButton.gameObject.SetActive(false);
        }

        if (doubleCoinsForeverButton)
        {
            doubleCoinsForeverButton.gameObject.SetActive(false);
        }

        RunnerData.bonusCoinsReceivedThisRun = true;

        // The bonus equals coinsThisRun, so claiming it doubles what OnEnable already banked.
        CoinBank.RecieveCurrency(RunnerData.coinsThisRun);
        UnityEngine.Analytics.AnalyticsEvent.ItemAcquired(UnityEngine.Analytics.AcquisitionType.Soft, "death_screen", RunnerData.coinsThisRun, "bonus_coins", "coins");
    }
}
