/*
 * Keeps a Text showing BuilderManager's current cost, refreshed on each OnCostUpdated while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuilderCostText : MonoBehaviour {
    private void OnEnable()
    {
        // Needs BuilderManager.instance already set by its Awake.
        BuilderManager.instance.OnCostUpdated += updateCost;
    }

    private void OnDisable()
    {
        BuilderManager.instance.OnCostUpdated -= updateCost;
    }

    private void updateCost()
    {
        GetComponent<Text>().text = BuilderManager.instance.currentCost.ToString();
    }
}
