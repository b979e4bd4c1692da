/*
 * Reports the run distance to a Google Play Games leaderboard and opens the leaderboard from a
 * button. Start activates the platform once per session through a static flag. It then posts
 * quietly if the user is signed in, or relabels the button otherwise. A click shows the board, or
 * signs in and, on success, restores the label and posts with the board shown.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.UI;

public class Highscores : MonoBehaviour
{
    public Text buttonText;
    private string originalText;

    static bool isSocialActivated;

    void Start()
    {
        if (!isSocialActivated)
        {
            PlayGamesPlatform.Activate();
            isSocialActivated = true;
        }



        originalText = buttonText.text;
        if (Social.localUser.authenticated)
        {
            postScore(false);
        }
        else
        {
            buttonText.text = "Save Score";
        }
    }

    void postScore(bool autoShowScoreGui)
    {
        // Distance is rounded to whole units, so 123.6 becomes 124; the board opens only when the
        // caller asked for it and the report succeeded.
        Social.ReportScore(Mathf.RoundToInt(PlatformerCharacter2D.player.distanceFromStart), "LEADERBOARD_ID_PLACEHOLDER", (bool success) =>
        {
            if (success && autoShowScoreGui) showHighscoreGui();
        });
    }

    void showHighscoreGui()
    {
        Social.ShowLeaderboardUI();
    }

    public void HighscoreButtonClicked()
    {
        if (Social.localUser.authenticated)
        {
            showHighscoreGui();
        }
        else
        {
            // The button stays disabled while sign-in runs, so repeated taps cannot start parallel
            // attempts; the callback re-enables it whether or not sign-in succeeded.
            GetComponent<Button>().interactable = false;
            Social.localUser.Authenticate((bool success, string msg) =>
            {
                GetComponent<Button>().interactable = true;

                if (success)
                {
                    buttonText.text = originalText;
                    postScore(true);
                }
                else
                {
                    Debug.LogError("Failed to authenticate with Google Play Games Services (" + msg + ")");
                }
            });
        }
    }
}
