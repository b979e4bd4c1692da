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

    private void Start()
    {
        bool actuallyFirstTime = false;
        // This shared key is cleared by the first instance that runs Start, so later instances in
        // the same launch see it as not first time.
        if (PlayerPrefs.GetString("First Time", "true") == "true")
        {
            actuallyFirstTime = true;
            PlayerPrefs.SetString("First Time", "false");
        }

        // First-time-only prompts switch themselves off once the first launch is over.
        if (!actuallyFirstTime && requireFirstTimeStarted)
        {
            gameObject.SetActive(false);
            return;
        }

        if (OnJump)
        {
            PlatformerCharacter2D.player.GetComponent<PlatformerControls>().OnJump.AddListener(TriggerEventToTrigger);
        }
        if (doubleJump)
        {
            // A prompt for an ability that is already unlocked hides itself, so these hints appear
            // only while the ability is still locked.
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
        // Events are ignored until ReadyUp is called.
        if (isReady)
        {
            if (EventToTrigger != null)
            {
                EventToTrigger.Invoke();
            }
        }
    }
}
