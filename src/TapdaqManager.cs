/*
 * Wraps the Tapdaq AdManager for rewarded and plain video ads, and reports results through
 * UnityEvents and the static OnRewardVideoEnded action. Start initialises the SDK through a static
 * inited flag shared by all instances and counts runs. Once the config loads, both ad types are
 * preloaded. The show methods play a ready ad or fall back, with a rewarded request falling back
 * to a plain video. Off iOS and Android no SDK call is made and results are simulated, with the
 * editor following fakeResponseInEditor.
 */
using UnityEngine.Events;
using System;
using Tapdaq;
using static UnityEngine.Application;
using UnityEngine;

public class TapdaqManager : MonoBehaviour
{

    public UnityEvent RewardVideoEndedSuccess;
    public UnityEvent RewardVideoEndedFail;
    public UnityEvent VideoStartSuccess;
    public UnityEvent VideoStartFail;
    public UnityEvent NonRewardVideoEnded;

    public enum EditorFakeResponse
    {
        EndedSuccess,
        EndedFail,
        StartFail
    }
    /// <summary>
    /// Picks the simulated outcome in the editor. Other unsupported platforms always simulate
    /// success.
    /// </summary>
    public EditorFakeResponse fakeResponseInEditor;

    /// <summary>
    /// Static, so listeners without a scene reference hear reward outcomes: true means the reward
    /// was earned.
    /// </summary>
    public static Action<bool> OnRewardVideoEnded;

    /// <summary>
    /// Shared across instances. It is set true when the config loads and false when loading fails,
    /// so a later Start calls Init again.
    /// </summary>
    private static bool inited = false;

    /// <summary>
    /// Starts at 50, so the first death can already show an ad. Each Start adds one, and every
    /// shown ad resets it to 0.
    /// </summary>
    public static int runCountSinceLastAd = 50;
    private void Awake()
    {
    }

     void Start()
    {
        if(!inited)
        {
            AdManager.Init();
        }
        runCountSinceLastAd++;
    }

    public void LoadRewardedVideoIfNeeded()
    {
        if (!AdsSupportedOnPlatform)
            return;

        if (!AdManager.IsRewardedVideoReady())
        {
            AdManager.LoadRewardedVideo();
        }
    }

    public void LoadVideoIfNeeded()
    {
        if (!AdsSupportedOnPlatform)
            return;

        if (!AdManager.IsVideoReady())
        {
            AdManager.LoadVideo();
        }
    }

    public bool TryShowRewardVideo()
    {
        if (!AdsSupportedOnPlatform)
        {
            if (Application.isEditor)
            {
                if (fakeResponseInEditor == EditorFakeResponse.EndedFail)
                {
                    // Invoke by name with a 0.2 s delay mimics an ad ending later. The call
                    // returns true as if the video started, but VideoStartSuccess is not raised on
                    // this path.
                    Invoke("sendEvent_EndedFail", 0.2f);
                    return true;
                }
                else if (fakeResponseInEditor == EditorFakeResponse.StartFail)
                {
                    VideoStartFail?.Invoke();
                    return false;
                }
            }
            // Reached for EndedSuccess in the editor and on every non-editor platform that isn't
            // iOS or Android.
            runCountSinceLastAd = 0;
            VideoStartSuccess?.Invoke();
            Invoke("sendEvent_EndedSuccess", 0.2f);
            return true;
        }
        if (AdManager.IsRewardedVideoReady())
        {
            runCountSinceLastAd = 0;
            AdManager.ShowRewardVideo();
            VideoStartSuccess?.Invoke();
            return true;
        }
        else
        {
            LoadRewardedVideoIfNeeded();
            // With no rewarded video ready, one is requested and a plain video is tried instead.
            // Its outcome then comes through the non-reward events rather than a reward event.
            return TryShowVideo();
        }
    }

    public bool TryShowVideo()
    {
        if (!AdsSupportedOnPlatform)
        {
            if (Application.isEditor)
            {
                if (fakeResponseInEditor == EditorFakeResponse.EndedFail || fakeResponseInEditor == EditorFakeResponse.StartFail)//EndedFail is also startfail
                {
                    VideoStartFail?.Invoke();
                    return false;
                }
            }
            runCountSinceLastAd = 0;
            VideoStartSuccess?.Invoke();
            Invoke("sendEvent_NonRewardEnded", 0.2f);
            return true;
        }
        if (AdManager.IsVideoReady())
        {
            runCountSinceLastAd = 0;
            AdManager.ShowVideo();
            VideoStartSuccess?.Invoke();
            return true;
        }
        else
        {
            LoadVideoIfNeeded();
            // Failure is reported to listeners, after a load is requested so a later call can find
            // a video ready.
            VideoStartFail?.Invoke();
            return false;
        }
    }

    public void OnDeathShowAdIfNeeded()
    {
        // Example: after an ad resets the count to 0, two more Starts raise it to 2, and the next
        // death tries a video.
        if (runCountSinceLastAd >= 2)
            TryShowVideo();
    }

    void OnAdClosed(TDAdEvent adEvent)
    {
        // Only video-type closures raise NonRewardVideoEnded. Reward outcomes arrive through
        // OnRewardVideoValidated instead.
        if (adEvent.IsVideoEvent())
            NonRewardVideoEnded?.Invoke();
    }

    public void SetUserConsentStuff(bool userSubjectToGDPR, bool consentGiven, bool ageRestrictedUser)
    {
        AdManager.SetUserSubjectToGDPR(userSubjectToGDPR ? TDStatus.TRUE : TDStatus.FALSE);
        AdManager.SetConsentGiven(consentGiven);
        AdManager.SetIsAgeRestrictedUser(ageRestrictedUser);
    }

    void OnRewardVideoValidated(TDVideoReward videoReward)
    {
        // The reward outcome follows Tapdaq's validation flag, not the ad closing.
        if (videoReward.RewardValid)
        {
            sendEvent_EndedSuccess();
        }
        else
        {
            sendEvent_EndedFail();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Tapdaq.AdManager.OnApplicationPause(pauseStatus);
    }

	private void OnEnable()
	{
        // Attached on enable and detached in OnDisable, so a disabled manager ignores ad
        // callbacks.
        TDCallbacks.AdClosed += OnAdClosed;
        TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
        TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad += OnTapdaqConfigFailToLoad;
    }

    private void OnDisable()
    {
        TDCallbacks.AdClosed -= OnAdClosed;
        TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
        TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad -= OnTapdaqConfigFailToLoad;
    }

    void OnTapdaqConfigLoaded()
    {
        inited = true;
        // Both ad types are requested as soon as the SDK reports its config loaded.
        LoadRewardedVideoIfNeeded();
        LoadVideoIfNeeded();
    }

    void OnTapdaqConfigFailToLoad(TDAdError error)
    {
        inited = false;
    }

    private void sendEvent_EndedFail()
    {
        RewardVideoEndedFail?.Invoke();
        OnRewardVideoEnded?.Invoke(false);
    }

    private void sendEvent_EndedSuccess()
    {
        RewardVideoEndedSuccess?.Invoke();
        OnRewardVideoEnded?.Invoke(true);
    }

    private void sendEvent_NonRewardEnded()
    {
        NonRewardVideoEnded?.Invoke();
    }

    private bool AdsSupportedOnPlatform
    {
        get
        {
            // Only iOS and Android count as supported. Every other platform, the editor included,
            // takes the simulated branches.
            if (platform == RuntimePlatform.IPhonePlayer)
                return true;
            if (platform == RuntimePlatform.Android)
                return true;
            return false;
        }
    }
}
