/*
 * Tap-to-start screen shown only on the first scene load of a session, tracked by a static flag.
 * That load pauses play by disabling the death wall and runner controls; a tap hides the screen,
 * runs the transition and resumes. Later loads hide it in Awake.
 */
using UnityEngine;

public class IntroScreen : MonoBehaviour
{
    public GameObject deathwall;
    public ShaderSlider animation;

    private static bool isFirstStart = true;

    void Awake()
    {
        if(!isFirstStart) {
            animation.sliderShader = 1;
            animation.Transition(false);
            
            this.gameObject.SetActive(false);
            UnityEngine.Analytics.AnalyticsEvent.GameStart();
        }
        
    }

    void Start()
    {
        if(isFirstStart) {
            isFirstStart = false;
            setPaused(true);
        }
        
        animation.sliderShader = 1;
    }

    public void OnScreenTapped()
    {
        this.gameObject.SetActive(false);
        animation.Transition(false);
        setPaused(false);

        UnityEngine.Analytics.AnalyticsEvent.GameStart();
        UnityEngine.Analytics.AnalyticsEvent.FirstInteraction();
    }

    void setPaused(bool paused)
    {
        deathwall.SetActive(!paused);
        var slowForSwipe = PlatformerCharacter2D.player.GetComponent<MobileRunnerControls>();
        if (slowForSwipe)
        {
            slowForSwipe.enabled = !paused;

            // Max speed is zeroed only when pausing, because re-enabled MobileRunnerControls
            // overwrite it on every physics step.
            if (paused)
                PlatformerCharacter2D.player.m_MaxSpeed = 0;
        }
    }
}
