/*
 * Tutorial prompt that invokes EventToTrigger when the player performs a chosen action, but only
 * after ReadyUp has set isReady. Start decides whether the prompt applies. First-launch-only
 * prompts hide on later launches, and prompts for double jump, the first spell or teleport hide
 * once that ability is available. Otherwise the prompt subscribes to the matching
 * PlatformerControls event.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokeOnEventMobile : MonoBehaviour
{

    public bool OnJump;
    public bool doubleJump;

    public bool OnShoot1;

    public bool OnTeleport;
    public UnityEvent EventToTrigger = new UnityEvent();

    public bool requireFirstTimeStarted;

    public bool isReady;

    // Set for the whole first launch, so every prompt still sees it after the saved key is cleared.
    private static bool firstLaunch;

    private void Start()
    {
        bool actuallyFirstTime = false;
        // This shared key is cleared by the first instance that runs Start; the others in the same
        // launch read firstLaunch.
        if (firstLaunch || PlayerPrefs.GetString("First Time", "true") == "true")
        {
            actuallyFirstTime = true;
            firstLaunch = true;
            PlayerPrefs.SetString("First Time", "false");
        }

        // A prompt without requireFirstTimeStarted stays on every launch; a flagged prompt hides
        // unless this is the first launch.
        if (!actuallyFirstTime && requireFirstTimeStarted)
        {
            gameObject.SetActive(false);
            return;
        }

        if (OnJump)
        {
            PlatformerCharacter2D.player.GetComponent<PlatformerControls>().OnJump.AddListener(TriggerEventToTrigger);
        }
        // doubleJump listens to the same jump event as OnJump, but only while double jump is still
        // unavailable.
        if (doubleJump)
        {
            if (!UnlockManager.instance.IsAbilityAvailable(UnlockManager.instance.doubleJump))
            {
                PlatformerCharacter2D.player.GetComponent<PlatformerControls>().OnJump.AddListener(TriggerEventToTrigger);
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
        }
        // An available ability hides the object and returns, so flags after it are never
        // processed.
        if (OnShoot1)
        {
            if (!UnlockManager.instance.IsAbilityAvailable(UnlockManager.instance.firstSpell))
            {
                PlatformerCharacter2D.player.GetComponent<PlatformerControls>().OnShoot1.AddListener(TriggerEventToTrigger);
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
        }
        if (OnTeleport)
        {
            if (!UnlockManager.instance.IsAbilityAvailable(UnlockManager.instance.teleport))
            {
                PlatformerCharacter2D.player.GetComponent<PlatformerControls>().OnTeleport.AddListener(TriggerEventToTrigger);
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
        }
    }

    public void ReadyUp()
    {
        isReady = true;
    }

    public void TriggerEventToTrigger()
    {
        // Actions before ReadyUp are ignored, so a jump or cast made before the prompt is ready
        // does not fire it.
        if (isReady)
        {
            if (EventToTrigger != null)
            {
                EventToTrigger.Invoke();
            }
        }
    }
}
