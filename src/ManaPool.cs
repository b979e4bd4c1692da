/*
 * Adds mana in fixed-length ticks and shows the total in a label; Spend deducts a cost only when
 * CanAfford allows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManaPool : MonoBehaviour {

	public float mana;
    public Text text;
    public float manaPerSecond = 10;
    public float ticksPerSecond = 1;
    private float tickTimer = 0;

	// Update is called once per frame
	void FixedUpdate () {
        tickTimer -= Time.fixedDeltaTime;
        if(tickTimer <= 0)
        {
            // Each tick adds manaPerSecond / ticksPerSecond, which is 10 mana once per second with
            // defaults. Adding the tick length to the timer, rather than resetting it, keeps an
            // overshooting physics step from delaying later ticks.
            float length = 1 / ticksPerSecond;
            tickTimer += length;

            mana += manaPerSecond * length;
            text.text = "ϟ " + mana.ToString();
        }
    }

    public bool CanAfford(float cost)
    {
        return cost <= mana;
    }

    /// Returns whether spend was successful
    public bool Spend(float cost)
    {
        if(CanAfford(cost))
        {
            mana -= cost;
            return true;
        }
        else
        {
            return false;
        }
    }
}
