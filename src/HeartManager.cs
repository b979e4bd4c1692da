/*
 * On the very first start, grants hearts through CoinBank, tracked by a PlayerPrefs flag. It also
 * opens the daily life menu on the first start of each new calendar day.
 */
using UnityEngine;

public class HeartManager : MonoBehaviour {

    public int numberOfHeartsToRecieveFirstStart = 5;
    public GameObject dailyLifeMenu; 
    
	// Use this for initialization
	void Start () {
        if(PlayerPrefs.GetString("FirstHeartRecieved", "not set") == "not set")
        {
            CoinBank.RecieveHearts(numberOfHeartsToRecieveFirstStart);
            PlayerPrefs.SetString("FirstHeartRecieved", "set");
        }

        // Dates are compared as local yyyy-MM-dd strings, and today is saved after the check, so
        // the menu stays hidden until the date changes.
        if (PlayerPrefs.GetString("lastDate", "2019-04-11") != System.DateTime.Today.ToString("yyyy-MM-dd"))
        {
            if (dailyLifeMenu != null)
                dailyLifeMenu.SetActive(true);

            PlayerPrefs.SetString("lastDate", System.DateTime.Today.ToString("yyyy-MM-dd"));
        }
	}
}
