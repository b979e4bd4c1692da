/*
 * Tests for the endless runner's money and progression: picking up coins, banking a run on the
 * death screen, buying ability tiers, unlocking abilities, equipping loot, posting scores and
 * showing ads. Frames, input, triggers and time are driven through EngineHost, while analytics,
 * the log, store receipts and the social platform are read back through their recording members.
 * Run and MakeAds fill the player, menu and events fields that the checks then read, and Relaunch
 * clears statics while keeping PlayerPrefs, so persistence can be checked within one test.
 */
using System.Collections.Generic;
using System.Linq;
using GenericInventorySystem;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

// The runner's economy, store, loot, leaderboard and ads.
public class RunnerEconomyTests : GameTest
{
    PlatformerCharacter2D player;
    MenuScreen menu;
    /// <summary>
    /// Listener names in call order, filled by Prompt and MakeAds.
    /// </summary>
    readonly List<string> events = new List<string>();

    // The player as its scene holds it; call inside Build.
    static PlatformerCharacter2D MakePlayer()
    {
        var go = new GameObject();
        new GameObject("GroundCheck").transform.SetParent(go.transform, false);
        go.AddComponent<CapsuleCollider2D>();
        go.AddComponent<Rigidbody2D>().isKinematic = true; // stays where the test puts it
        var player = go.AddComponent<PlatformerCharacter2D>();
        player.playerSound = go.AddComponent<AudioSource>();
        player.charAnim = go.AddComponent<Animator>();
        player.jumpInteractionParticles = go.AddComponent<ParticleSystem>();
        var controls = go.AddComponent<MobileRunnerControls>().GetComponent<PlatformerControls>();
        controls.canAimSpells = false;
        controls.aimIndicator = new GameObject();
        var inventory = go.AddComponent<PlayerInventory>();
        // The spell collection and money text belong to the inventory that PlayerInteractWithItems
        // uses for pickups.
        inventory.spells = go.AddComponent<SpellCollection>();
        inventory.moneyText = Make<Text>();
        go.AddComponent<PlayerInteractWithItems>().inventory = inventory;
        return player;
    }

    // A new launch: statics reset, PlayerPrefs kept.
    static void Relaunch() => EngineHost.Reset(DataFolder, typeof(BuilderManager).Assembly);

    // The player takes a coin of 3 and runs 12.6 m; the death screen is still hidden.
    Text Run()
    {
        Text distance = null;
        Coins coin = null;
        Build(() =>
        {
            player = MakePlayer();
            distance = Make<RunnerDistanceText>().gameObject.AddComponent<Text>();
            coin = Make<Coins>();
            coin.amount = 3;
            coin.tag = "Item";
            coin.gameObject.AddComponent<CircleCollider2D>();
            menu = Make<MenuScreen>();
            // The menu starts hidden; activating it later plays the death screen.
            menu.gameObject.SetActive(false);
            menu.meters = Make<Text>();
            (menu.step1Buttons, menu.step2Buttons) = (new GameObject(), new GameObject());
            (menu.doubleCoinsAdButton, menu.doubleCoinsForeverButton) = (Make<Button>(), Make<Button>());
            menu.fsm = Make<PlayMakerFSM>();
        });
        Step();
        // Touching the coin's trigger picks it up before the move.
        TriggerEnter(player.GetComponent<Collider2D>(), coin.GetComponent<Collider2D>());
        // 12.6 m reads back as 13 m, rounded to whole metres.
        player.transform.position += Vector3.right * 12.6f;
        Step();
        return distance;
    }

    [Fact]
    public void DeathScreenBanksTheRunPaysTheBonusOnceAndSlides()
    {
        Assert.Equal("13 m", Run().text);
        menu.gameObject.SetActive(true);
        // Opening the death screen copies the distance and banks the run's 3 coins.
        Assert.Equal(("13 m", 3), (menu.meters.text, CoinBank.amountOfCurrency));
        // The recorded analytics event carries the coin count as its third argument.
        Assert.Equal(3f, AnalyticsEvent.Recorded[0].args[2]);
        Assert.True(menu.doubleCoinsAdButton.gameObject.activeSelf);
        // Two bonus claims pay once: 3 banked plus 3 bonus gives the $6 shown below.
        menu.ReceiveBonusCoins();
        menu.ReceiveBonusCoins();
        // A user container made afterwards still shows the bank total.
        var user = Make<UserContainer>();
        user.txt = Make<Text>();
        menu.GoToStep2();
        StepSeconds(1);
        // After one second the first button row has slid down to -800 and the second into place at
        // 0.
        Assert.Equal(-800, menu.step1Buttons.transform.position.y, 2);
        Assert.Equal(0, menu.step2Buttons.transform.position.y, 2);
        Assert.Equal("$6", user.txt.text);
        // A receipt for doublecoins marks the upgrade as bought; reopening the menu then hides
        // both offers and tells the FSM.
        CodelessIAPStoreListener.Instance.StoreController.products.GrantReceiptForTest("doublecoins", "receipt");
        menu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
        Assert.False(menu.doubleCoinsAdButton.gameObject.activeSelf || menu.doubleCoinsForeverButton.gameObject.activeSelf);
        Assert.Equal(new[] { "hasboughtdoublecoins" }, menu.fsm.receivedEvents);
    }

    [Fact]
    public void CoinsCountUpAndHeartsAndTheDailyMenuComeOnce()
    {
        Run();
        var inventory = player.GetComponent<PlayerInventory>();
        // Money and the run's coin count update at once, the text only afterwards.
        Assert.Equal((3, 3, "0"), (inventory.Money, RunnerData.coinsThisRun, inventory.moneyText.text));
        Assert.Null(Object.FindObjectOfType<Coins>());
        // Within 0.3 s the text counts up to 3.
        StepSeconds(0.3f);
        Assert.Equal("3", inventory.moneyText.text);
        var daily = new[] { new GameObject(), new GameObject() };
        foreach (var dailyMenu in daily)
        {
            dailyMenu.SetActive(false);
            Make<HeartManager>().dailyLifeMenu = dailyMenu;
            Step();
        }
        // Hearts start at 5 and the daily menu opens only for the first HeartManager.
        Assert.Equal((5, true, false), (PlayerPrefs.GetInt("Hearts"), daily[0].activeSelf, daily[1].activeSelf));
    }

    /// <summary>
    /// An unlockable whose name and id match, set to the given tier; -1 leaves it locked, as the
    /// store test's overlay shows.
    /// </summary>
    static Unlockable Ability(string id, int tier)
    {
        var ability = ScriptableObject.CreateInstance<Unlockable>();
        ability.name = ability.uniqueID = id;
        ability.SetTier(tier);
        return ability;
    }

    [Fact]
    public void StoreButtonBuysTiersThroughTheBank()
    {
        // With 100 coins, tiers 0 and 1 at 50 each use it all, so a third click at 200 buys
        // nothing.
        CoinBank.RecieveCurrency(100);
        Make<UnlockManager>();
        var dash = Ability("Dash", -1);
        StoreAbilityButton store = null;
        Build(() =>
        {
            store = Make<StoreAbilityButton>();
            store.unlockable = dash;
            store.buyButton = Make<Button>();
            store.costText = Make<Text>();
            store.tierUnlockFeedbacks = new[] { new GameObject(), new GameObject() };
            store.lockedOverlay = new GameObject();
        });
        var (cost, tiers) = (store.costText, store.tierUnlockFeedbacks);
        // Locked ability: first price 50 and the overlay shown.
        Assert.Equal(("50", true), (cost.text, store.lockedOverlay.activeSelf));
        store.BuyButtonClicked();
        Assert.Equal((0, false), (dash.GetTier(), store.lockedOverlay.activeSelf));
        store.BuyButtonClicked();
        store.BuyButtonClicked();
        // Tier 1 bought, next price 200 shown in a non-white colour while the bank is empty; only
        // the first tier feedback is active.
        Assert.Equal((1, "200", true, false, false), (dash.GetTier(), cost.text, tiers[0].activeSelf, tiers[1].activeSelf, cost.color == Color.white));
        CoinBank.RecieveCurrency(1200);
        // The colour turns white as soon as the bank can pay, without another click.
        Assert.True(cost.color == Color.white);
        store.BuyButtonClicked();
        store.BuyButtonClicked();
        // 1200 pays 200 and 1000 exactly; at the top tier the price is blank and the buy button
        // hidden.
        Assert.Equal(("", false, 0), (cost.text, store.buyButton.gameObject.activeSelf, CoinBank.amountOfCurrency));
        // One item_spent event per tier, named id_tier_n, with its price.
        Assert.Equal(new[] { "Dash_tier_0 50", "Dash_tier_1 50", "Dash_tier_2 200", "Dash_tier_3 1000" },
                     AnalyticsEvent.Recorded.Where(e => e.name == "item_spent").Select(e => e.args[3] + " " + e.args[2]));
        Relaunch();
        Make<UnlockManager>();
        // The bought tier is read back after a relaunch.
        Assert.Equal(3, dash.GetTier());
    }

    /// <summary>
    /// An event prompt set up by set, whose trigger adds "prompt" to events.
    /// </summary>
    InvokeOnEventMobile Prompt(System.Action<InvokeOnEventMobile> set)
    {
        var prompt = Make<InvokeOnEventMobile>();
        set(prompt);
        prompt.EventToTrigger.AddListener(() => events.Add("prompt"));
        return prompt;
    }

    /// <summary>
    /// Holds every button for one frame, then releases them for one.
    /// </summary>
    static void Press(params string[] buttons)
    {
        foreach (var b in buttons) SetButton(b, true);
        Step();
        foreach (var b in buttons) SetButton(b, false);
        Step();
    }

    [Fact]
    public void StartEnablesOwnedAbilitiesAndPromptsTheRest()
    {
        var unlocks = Make<UnlockManager>();
        (unlocks.doubleJump, unlocks.firstSpell, unlocks.teleport) = (Ability("Jump", 2), Ability("Shoot", 0), Ability("Teleport", -1));
        MobileRunnerControls controls = null;
        UnlockHelper helper = null;
        InvokeOnEventMobile[] prompts = null;
        Build(() =>
        {
            controls = MakePlayer().GetComponent<MobileRunnerControls>();
            controls.canShoot = controls.canTeleport = false;
            controls.GetComponent<SpellCollection>().spells[0] = new Spell { cooldownReduction = 50 };
            helper = Make<EnableRunnerAbilities>().GetComponent<UnlockHelper>();
            prompts = new[] { Prompt(p => p.OnJump = p.requireFirstTimeStarted = true), Prompt(p => p.OnTeleport = p.requireFirstTimeStarted = true),
                              Prompt(p => p.OnShoot1 = true), Prompt(p => p.doubleJump = true) };
        });
        Step();
        // Double jump at tier 2 gives three jump charges; shooting and teleport stay off.
        Assert.Equal((3, false, false), (PlatformerCharacter2D.player.numberOfJumpCharges, controls.canShoot, controls.canTeleport));
        // On the first launch the two prompts that require it show; the shoot and double-jump
        // prompts stay hidden.
        Assert.Equal(new[] { true, true, false, false }, prompts.Select(p => p.gameObject.activeSelf));
        Press("Jump", "Fire1");
        foreach (var p in prompts) p.ReadyUp();
        // Presses before ReadyUp add nothing; after it they add two events.
        Press("Jump", "Fire1");
        Assert.Equal(2, events.Count);
        helper.TempUnlockTeleport();
        helper.TempUnlockShooting();
        // Temporary unlocks turn both abilities on and clear the first spell's cooldown reduction.
        Assert.Equal((true, true, 0f), (controls.canShoot, controls.canTeleport, SpellCollection.instance.GetSpell(0).cooldownReduction));
        helper.UnlockUnlockable(unlocks.firstSpell);
        helper.UnlockUnlockable(unlocks.teleport);
        // Unlocking an owned ability leaves its tier; the locked teleport becomes available at
        // tier 1, and only that unlock reaches analytics.
        Assert.Equal((0, 1, true), (unlocks.firstSpell.GetTier(), unlocks.teleport.GetTier(), unlocks.teleport.IsAvailable()));
        Assert.Equal("Teleport", AnalyticsEvent.Recorded.Single().args[0]);
        Relaunch();
        var later = Prompt(p => p.requireFirstTimeStarted = true);
        Step();
        // After a relaunch, first-time prompts stay hidden.
        Assert.False(later.gameObject.activeSelf);
    }

    /// <summary>
    /// A pickup named after its object, tagged Item, at x on the y = 0 line, with a hidden
    /// highlight.
    /// </summary>
    static Loot MakeLoot(GameObject go, float x = 0)
    {
        var loot = go.AddComponent<Loot>();
        loot.itemName = go.name;
        go.tag = "Item";
        go.transform.position = Vector3.right * x;
        go.AddComponent<CircleCollider2D>();
        go.AddComponent<SpriteRenderer>();
        loot.highlight = new GameObject();
        loot.highlight.SetActive(false);
        return loot;
    }

    [Fact]
    public void EquippingTheClosestLootDropsTheSlotsOldOne()
    {
        Collider2D body = null;
        Loot near = null, far = null;
        Build(() =>
        {
            body = MakePlayer().GetComponent<Collider2D>();
            // Dropped items are cloned from this Drop prefab.
            Make<LootManager>().lootPrefab = MakeLoot(Prefab("Drop"));
            near = MakeLoot(new GameObject("Near"), 1);
            far = MakeLoot(new GameObject("Far"), 3);
        });
        Step();
        SetAxis("Loot", 1);
        void Stay(Loot loot) => TriggerStay(body, loot.GetComponent<Collider2D>());
        Stay(far);
        Stay(near);
        // Of two pickups in range only the closer one is highlighted.
        Assert.Equal((false, true), (far.highlight.activeSelf, near.highlight.activeSelf));
        TriggerExit(body, near.GetComponent<Collider2D>());
        // Leaving its trigger clears the highlight.
        Assert.False(near.highlight.activeSelf);
        Stay(near);
        Press("Fire1");
        Assert.Same(near.spell, SpellCollection.instance.GetSpell(0));
        StepSeconds(0.2f);
        // The equipped pickup is destroyed within 0.2 s.
        Assert.True(near == null);
        Stay(far);
        Press("Fire1");
        var drop = Object.FindObjectsOfType<Loot>().Single(l => l.name == "Drop(Clone)");
        // Equipping a second pickup drops the slot's old spell as a Drop clone named Near, two
        // units above the player at the origin.
        Assert.Equal(("Near", near.spell, far.spell), (drop.itemName, drop.spell, SpellCollection.instance.GetSpell(0)));
        Assert.True(drop.transform.position == Vector3.up * 2);
    }

    [Fact]
    public void LootAtStartTakesTheTemplatesInTurn()
    {
        // Two templates; only the second has a sprite.
        var templates = new[] { MakeLoot(Prefab("Bolt")), MakeLoot(Prefab("Fire")) };
        var sprite = templates[1].GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        var loots = new Loot[3];
        // A saved index past the end of a shorter list starts again at the first entry.
        PlayerPrefs.SetInt("lootIndex", 2);
        Build(() =>
        {
            for (int i = 0; i < loots.Length; i++)
            {
                loots[i] = MakeLoot(new GameObject());
                var set = loots[i].gameObject.AddComponent<SetLootAtStart>();
                set.pickNextInLine = true;
                set.lootOBjects.AddRange(templates);
            }
        });
        Step();
        // Trace: the saved 2 wraps to 0 for Bolt, then 1 gives Fire, then 2 wraps again for Bolt;
        // the next index, 1, is saved.
        Assert.Equal(new[] { "Bolt", "Fire", "Bolt" }, loots.Select(l => l.itemName));
        Assert.Equal(1, PlayerPrefs.GetInt("lootIndex"));
        // A chosen template passes its spell and its sprite, both as icon and as the renderer's
        // sprite.
        Assert.Equal((templates[1].spell, sprite, sprite), (loots[1].spell, loots[1].icon, loots[1].GetComponent<SpriteRenderer>().sprite));
    }

    /// <summary>
    /// A highscores button labelled Top, started by one frame.
    /// </summary>
    static Highscores MakeHighscores()
    {
        var scores = Make<Button>().gameObject.AddComponent<Highscores>();
        scores.buttonText = Make<Text>();
        scores.buttonText.text = "Top";
        Step();
        return scores;
    }

    [Fact]
    public void SignInPostsTheRoundedDistanceOrLogsAnError()
    {
        Run();
        var scores = MakeHighscores();
        var button = scores.GetComponent<Button>();
        // The active social platform is the local one, whose sign-in result the test sets.
        var social = (Local)Social.Active;
        social.SignInSucceeds = false;
        scores.HighscoreButtonClicked();
        // The button is disabled while sign-in runs.
        Assert.False(button.interactable);
        Step(2);
        // On failure it comes back enabled, labelled Save Score, and an error is logged.
        Assert.Equal((true, "Save Score"), (button.interactable, scores.buttonText.text));
        Assert.Contains(Log, line => line.StartsWith("Error: Failed to authenticate"));
        social.SignInSucceeds = true;
        scores.HighscoreButtonClicked();
        Step(2);
        // On success the label returns to Top and the leaderboard opens once.
        Assert.Equal(("Top", 1), (scores.buttonText.text, social.LeaderboardShown));
        Assert.Equal("Top", MakeHighscores().buttonText.text);
        Step();
        // The rounded 13 m is reported twice, once per signed-in button, and only the first click
        // opened the leaderboard.
        Assert.Equal((2, 1), (social.ReportedScores.Count(r => r == ("LEADERBOARD_ID_PLACEHOLDER", 13)), social.LeaderboardShown));
    }

    /// <summary>
    /// An ad manager whose events and static reward callback append names to events, one frame
    /// after creation.
    /// </summary>
    TapdaqManager MakeAds()
    {
        var ads = Make<TapdaqManager>();
        void On(UnityEngine.Events.UnityEvent e, string name) => e.AddListener(() => events.Add(name));
        On(ads.VideoStartSuccess, "start");
        On(ads.VideoStartFail, "no start");
        On(ads.RewardVideoEndedSuccess, "rewarded");
        On(ads.RewardVideoEndedFail, "no reward");
        On(ads.NonRewardVideoEnded, "ended");
        // The static callback is assigned, so each call replaces the previous one.
        TapdaqManager.OnRewardVideoEnded = ok => events.Add(ok.ToString());
        Step();
        return ads;
    }

    [Fact]
    public void WithoutAnAdPlatformAdsEndAfterAFifthOfASecond()
    {
        var ads = MakeAds();
        ads.TryShowRewardVideo();
        StepSeconds(0.1f);
        // Without an ad platform only start has come after 0.1 s; the result follows by 0.2 s.
        Assert.Single(events);
        StepSeconds(0.2f);
        ads.TryShowVideo();
        StepSeconds(0.3f);
        ads.OnDeathShowAdIfNeeded();
        // Three managers asking on death show one ad between them: a single start and ended pair.
        MakeAds().OnDeathShowAdIfNeeded();
        MakeAds().OnDeathShowAdIfNeeded();
        StepSeconds(0.3f);
        // In the editor the fake response decides: EndedFail gives no reward and False, StartFail
        // fails to start at once.
        Application.isEditor = true;
        ads.fakeResponseInEditor = TapdaqManager.EditorFakeResponse.EndedFail;
        ads.TryShowRewardVideo();
        StepSeconds(0.3f);
        ads.fakeResponseInEditor = TapdaqManager.EditorFakeResponse.StartFail;
        ads.TryShowVideo();
        Assert.Equal(new[] { "start", "rewarded", "True", "start", "ended", "start", "ended", "no reward", "False", "no start" }, events);
    }

    [Fact]
    public void OnAndroidTheValidationDecidesTheReward()
    {
        // On Android the platform's validation result decides whether a reward video pays.
        Application.platform = RuntimePlatform.Android;
        var ads = MakeAds();
        Step();
        ads.TryShowRewardVideo();
        Step();
        // From here rewards fail validation; the no reward and False entries come after this
        // switch.
        Tapdaq.AdManager.RewardValid = false;
        ads.TryShowRewardVideo();
        Step();
        ads.TryShowRewardVideo();
        ads.TryShowVideo();
        ads.enabled = false;
        ads.enabled = true;
        ads.TryShowVideo();
        Step();
        Assert.Equal(new[] { "start", "rewarded", "True", "start", "ended", "start", "no start", "start", "no reward", "False", "ended" }, events);
    }
}
