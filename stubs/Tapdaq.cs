// Stand-in for the Tapdaq ad service SDK (namespace Tapdaq): an ad service, not rebuilt. Init loads the
// configuration on the next frame; a loaded ad is ready, showing it closes it on the next frame, and a
// rewarded video is then validated with RewardValid as the host sets it.
using System;
using UnityEngine;

namespace Tapdaq
{
    public enum TDStatus { TRUE, FALSE }

    public class TDAdError { }

    public class TDAdEvent
    {
        public string adType;
        public TDAdEvent(string adType) { this.adType = adType; }
        public bool IsVideoEvent() => adType == "VIDEO";
    }

    public class TDVideoReward
    {
        public bool RewardValid;
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdError> TapdaqConfigFailedToLoad;
        public static event Action<TDAdEvent> AdClosed;
        public static event Action<TDVideoReward> RewardVideoValidated;
        static TDCallbacks() { EngineHost.resetHooks.Add(() => { TapdaqConfigLoaded = null; TapdaqConfigFailedToLoad = null; AdClosed = null; RewardVideoValidated = null; }); }

        internal static void ConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void Closed(TDAdEvent e) => AdClosed?.Invoke(e);
        internal static void Validated(TDVideoReward r) => RewardVideoValidated?.Invoke(r);
    }

    public static class AdManager
    {
        static bool videoReady, rewardedReady;
        // The host's choices for the stand-in: whether a shown rewarded video earns its reward.
        public static bool RewardValid = true;

        static AdManager() { EngineHost.resetHooks.Add(() => { videoReady = rewardedReady = false; RewardValid = true; }); }

        public static void Init() => Later(TDCallbacks.ConfigLoaded);
        public static bool IsVideoReady() => videoReady;
        public static bool IsRewardedVideoReady() => rewardedReady;
        public static void LoadVideo() => videoReady = true;
        public static void LoadRewardedVideo() => rewardedReady = true;

        public static void ShowVideo()
        {
            if (!videoReady) return;
            videoReady = false;
            Later(() => TDCallbacks.Closed(new TDAdEvent("VIDEO")));
        }

        public static void ShowRewardVideo()
        {
            if (!rewardedReady) return;
            rewardedReady = false;
            bool valid = RewardValid;
            Later(() =>
            {
                TDCallbacks.Closed(new TDAdEvent("REWARD_AD"));
                TDCallbacks.Validated(new TDVideoReward { RewardValid = valid });
            });
        }

        // Consent and pause settings change nothing in the stand-in: it serves no real ads.
        public static void SetUserSubjectToGDPR(TDStatus status) { }
        public static void SetConsentGiven(bool consent) { }
        public static void SetIsAgeRestrictedUser(bool restricted) { }
        public static void OnApplicationPause(bool paused) { }

        static void Later(Action a) => EngineHost.RunNextFrame(a);
    }
}
