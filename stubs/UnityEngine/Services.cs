// Stand-ins for Unity's online services: UnityEngine.Analytics (records events, sends nothing),
// UnityEngine.Purchasing (a store that answers unpaid), Social with UnityEngine.SocialPlatforms (a local
// sign-in and leaderboard stand-in), and UnityEngine.PostProcessing (a camera effect, drawn by nothing).
// Not Unity: plain replacements that let the game's scripts run.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public enum AcquisitionType { Soft, Premium }
    public enum StoreType { Soft, Premium }
    /// <summary>
    /// Only Ok exists here, so every call reports success, while Unity's AnalyticsResult also has
    /// failure values such as NotInitialized and AnalyticsDisabled.
    /// </summary>
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        // Each event as its name and arguments, in the order sent.
        public static readonly List<(string name, object[] args)> Recorded = new List<(string, object[])>();
        static AnalyticsEvent() { EngineHost.resetHooks.Add(Recorded.Clear); }

        static AnalyticsResult Record(string name, params object[] args) { Recorded.Add((name, args)); return AnalyticsResult.Ok; }
        public static AnalyticsResult GameStart() => Record("game_start");
        public static AnalyticsResult FirstInteraction() => Record("first_interaction");
        public static AnalyticsResult TutorialComplete(string tutorialId) => Record("tutorial_complete", tutorialId);
        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType) =>
            Record("item_acquired", currencyType, transactionContext, amount, itemId, itemType);
        public static AnalyticsResult ItemSpent(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType) =>
            Record("item_spent", currencyType, transactionContext, amount, itemId, itemType);
        public static AnalyticsResult StoreItemClick(StoreType storeType, string itemId, string itemName) => Record("store_item_click", storeType, itemId, itemName);
    }
}

namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(string id) { this.id = id; }
        public string id { get; }
        public string receipt { get; internal set; }
        public bool hasReceipt => receipt != null;
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        /// <summary>
        /// An unknown id creates and keeps a new product here, while Unity's WithID returns null
        /// for a product the store was not set up with.
        /// </summary>
        public Product WithID(string id) => products.TryGetValue(id, out var p) ? p : products[id] = new Product(id);
        // Only a test's own call gives a product a receipt; the store stand-in never does.
        public void GrantReceiptForTest(string id, string receipt) => WithID(id).receipt = receipt;
    }

    public interface IStoreController { ProductCollection products { get; } }

    public class CodelessIAPStoreListener : IStoreController
    {
        static CodelessIAPStoreListener instance;
        static CodelessIAPStoreListener() { EngineHost.resetHooks.Add(() => instance = null); }
        public static CodelessIAPStoreListener Instance => instance ?? (instance = new CodelessIAPStoreListener());
        public IStoreController StoreController => this;
        public ProductCollection products { get; } = new ProductCollection();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    // The sign-in and leaderboard stand-in: sign-in answers on the next frame with SignInSucceeds, and
    // scores of a signed-in user are kept in ReportedScores.
    public class Local : ISocialPlatform, ILocalUser
    {
        public bool SignInSucceeds = true;
        public readonly List<(string board, long score)> ReportedScores = new List<(string, long)>();
        public int LeaderboardShown { get; private set; }
        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;

        public void Authenticate(Action<bool, string> callback) => Engine.nextFrame.Add(() =>
        {
            authenticated = SignInSucceeds;
            callback(SignInSucceeds, SignInSucceeds ? "" : "sign-in refused");
        });

        public void ReportScore(long score, string board, Action<bool> callback) => Engine.nextFrame.Add(() =>
        {
            if (authenticated) ReportedScores.Add((board, score));
            callback(authenticated);
        });

        public void ShowLeaderboardUI() => LeaderboardShown++;
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static Social() { EngineHost.resetHooks.Add(() => Active = new Local()); }
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }
}
