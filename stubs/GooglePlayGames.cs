// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): a sign-in service, not
// rebuilt. Activating it makes the local sign-in and leaderboard stand-in (UnityEngine.SocialPlatforms.Local)
// the active social platform.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        static PlayGamesPlatform() { EngineHost.resetHooks.Add(() => Instance = new PlayGamesPlatform()); }
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}
