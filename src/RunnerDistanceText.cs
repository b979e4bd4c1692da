/*
 * Shows the player's distance from the start in whole metres each physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunnerDistanceText : MonoBehaviour
{
    private void FixedUpdate()
    {
        GetComponent <Text>().text = PlatformerCharacter2D.player.distanceFromStart.ToString("0") + " m";
    }
}
