/*
 * Drives the game through Game.Start, simulated waits and UI clicks, and checks ad and no-ads
 * behaviour by counting lines in Game.Log, by reading AdManager state and by seeing which buttons
 * are active. Each test starts its own game; Dispose puts back the frame length and the no-fill
 * switch so a coarse step or forced no-fill does not leak into the next test. Times are Time.time
 * when a log line first shows, so they are exact only to one frame.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DalraVo.IAP;
using DalraVo.Security;
using FyberPlugin;
using UnityEngine;
using Xunit;
using Status = AdManager.NoAdsStatus;

public class AdTests : IDisposable
{
    /// <summary>Tests may set coarser frames for long waits and the no-fill switch: both are reset here.</summary>
    public void Dispose()
    {
        Engine.FrameTime = 1f / 30;
        Requester.NoFill = false;
    }

    private static AdManager Ads { get { return AdManager.Instance; } }

    private static int Count(string text)
    {
        // Split gives one more piece than there are occurrences: "a X b X" split on "X" gives
        // three pieces, so two.
        return Game.Log.ToString().Split(text).Length - 1;
    }

    /// <summary>Runs until the text is logged once more; returns the time.</summary>
    private static float Next(string text)
    {
        // Taking the count first makes only a new occurrence end the wait, not one already logged.
        int n = Count(text);
        Game.WaitFor(() => Count(text) > n, 300);
        return Time.time;
    }

    private static bool Shown(string name)
    {
        return Game.Find<Transform>(name).gameObject.activeInHierarchy;
    }

    /// <summary>Plays matches from the menu until the rewarded play button shows; returns how many.</summary>
    private static int MatchesUntilRewarded(string button)
    {
        // The first match starts from the given button and later ones from PlaySmallButton; at
        // most five matches are played, so a result of 5 can also mean the button never showed.
        int n = 0;
        do
        {
            Game.StartMatch(n++ == 0 ? button : "PlaySmallButton");
            Game.WaitFor(() => UIScreenController.Instance.CurrentScreenType == UIScreenType.Result);
            Assert.Null(Game.Do("click CloseButton"));
        }
        while (!Shown("PlayButtonMultiple") && n < 5);
        return n;
    }

    [Fact]
    public void InterstitialAfterAMatchRewardedButtonAndBanner()
    {
        Game.Start();
        // No request by 4.9 s and one filled by 5.1 s: the first interstitial request comes at
        // about 5 s.
        Game.Do("wait 4.9");
        Assert.Equal(0, Count("AD_INT_REQ"));
        Game.Do("wait 0.2");
        Assert.Equal(1, Count("send event AD_INT_REQ_FILLED"));

        Game.StartMatch();
        Game.WaitFor(() => UIScreenController.Instance.CurrentScreenType == UIScreenType.Result, 120);
        Assert.Equal(1, Count("send event AD_REW_REQ_FILLED"));
        Assert.Null(Game.Do("click CloseButton"));
        // Closing the result screen is what shows the loaded interstitial.
        Assert.Equal(1, Count("Fyber: would show a INTERSTITIAL ad"));
        Assert.Equal(1, Count("send event AD_INT_SHOW_OK"));
        Assert.Equal(1, DataManager.InterstitialAdCount);
        Assert.True(Shown("PlayButtonMultiple"));
        Assert.False(Shown("PlayButton"));

        Ads.ShowBannerAd();
        Assert.True(Ads.IsShowingBanner);
        Assert.Equal(1, Count("send event AD_BANNER_REQ_FILLED"));
        Assert.Equal(1, Count("send event AD_BANNER_SHOW_OK"));
        Ads.HideBannerAd();
        Assert.False(Ads.IsShowingBanner);
        Assert.Equal(1, Count("Fyber: would hide the banner"));
    }

    [Fact]
    public void InterstitialWaitsEscalateStayAtTheLastAndReloadAfterExpiry()
    {
        Game.Start();
        Engine.FrameTime = 0.25f;
        // t[0] stays 0, the start time, so the first difference is the wait from start to the
        // first attempt.
        float[] t = new float[8];
        Requester.NoFill = true;
        for (int i = 1; i < 5; i++)
        {
            t[i] = Next("INTERSTITIAL ad (no fill)");
        }
        Requester.NoFill = false;
        t[5] = Next("INTERSTITIAL ad (filled)");
        t[6] = Next("send event AD_INT_TIMEOUT");
        t[7] = Next("INTERSTITIAL ad (filled)");
        // Traced: no-fill attempts 5, 10, 30 and 30 s apart; the filled load another 30 s later,
        // as the wait stays at its last step; the loaded ad times out 240 s on; the reload follows
        // 30 s after that.
        Assert.Equal(new[] { 5, 10, 30, 30, 30, 240, 30 }, t.Skip(1).Select((x, i) => (int)Math.Round(x - t[i])));
    }

    [Fact]
    public void InterstitialShowsOnlyWhenAllConditionsHoldAndReloads30sAfterAShow()
    {
        Game.Start();
        Engine.FrameTime = 0.1f;
        Game.Do("wait 6");
        Assert.True(Ads.IsInterstitialAdLoaded());
        Assert.False(Ads.CanShowInterstitialAd(60));
        Game.Do("wait 24.5");
        // At about 30.5 s the limit 5 passes and 4.9 does not, pinning the boundary.
        Assert.False(Ads.CanShowInterstitialAd(4.9f));
        Assert.True(Ads.CanShowInterstitialAd(5));

        Ads.ShowInterstitialAd();
        float shown = Time.time;
        Assert.False(Ads.CanShowInterstitialAd(60));
        // The next filled load comes about 35 s after the show; the window allows for the 0.1 s
        // frame.
        Assert.InRange(Next("INTERSTITIAL ad (filled)") - shown, 34.9f, 35.3f);
        Game.Do("wait 24.7");
        Assert.False(Ads.CanShowInterstitialAd(60));
        Game.Do("wait 0.5");
        Assert.True(Ads.CanShowInterstitialAd(60));
    }

    [Fact]
    public void OnlyBigButtonShowsAdvanceTheRewardedGapsAndTheAdExpires()
    {
        // Short matches: everyone is outside the border and dies after a second.
        Game.Start(overrides: "{\"gridSize\":2,\"outsideDamage\":1000}");
        // Overwrites AdManager's lists so the rewarded ad loads with no wait and the big button
        // returns after gaps of 1, then 2 matches.
        JsonUtility.FromJsonOverwrite("{\"rewardedAdWaitIntervals\":[0],\"rewardedAdShowGaps\":[1,2]}", Ads);
        Utils.SessionCount++;

        Assert.Equal(1, MatchesUntilRewarded("PlaySmallButton"));
        Ads.ShowRewardedAd(AdManager.RewardedAdFrom.Revive);
        // A revive show leaves the gap at 1 match; each big-button show moves it on (1, then 2)
        // and it stays at the last entry, 2.
        Assert.Equal(1, MatchesUntilRewarded("PlaySmallButton"));
        Assert.Equal(2, MatchesUntilRewarded("PlayButtonMultiple"));
        Assert.Equal(2, MatchesUntilRewarded("PlayButtonMultiple"));
        // Three finished shows: the revive one and the two started from PlayButtonMultiple.
        Assert.Equal(3, Count("send event AD_REW_SHOW_CLOSE_FINISHED"));

        Engine.FrameTime = 0.5f;
        // Coarse 0.5 s frames for the long wait: the rewarded ad is still offered at about 250 s
        // and has expired, with one timeout event, by 256 s.
        Game.Do("wait 250");
        Assert.True(Shown("PlayButtonMultiple"));
        Game.Do("wait 6");
        Assert.False(Shown("PlayButtonMultiple"));
        Assert.Equal(1, Count("send event AD_REW_TIMEOUT"));
    }

    [Fact]
    public void NoAdsClickFailsOnTheUnpaidStoreAndAdsStayOn()
    {
        Game.Start();
        Assert.Null(Game.Do("click NoAdsButton"));
        // The store answers unpaid unless AnswerPaid is set, so the purchase fails and the status
        // becomes Invalid.
        Assert.Equal(1, Count("Store: would charge for noads: unpaid, failed"));
        Assert.Equal(Status.Invalid, Ads.GetNoAdsStatus());
        Game.Do("wait 5.1");
        Assert.True(Ads.IsInterstitialAdLoaded());
        Assert.True(Shown("NoAdsButton"));
    }

    [Fact]
    public void PaidPurchaseTurnsInterstitialsOffAndTheStatusIsKeptEncrypted()
    {
        Game.Start();
        Game.Do("wait 6");
        IAPStoreManager.Instance.AnswerPaid = true;
        Assert.Null(Game.Do("click NoAdsButton"));
        Assert.Equal(Status.Purchased, Ads.GetNoAdsStatus());
        Assert.False(Ads.IsInterstitialAdLoaded());
        Assert.False(Shown("NoAdsButton"));
        Assert.Equal(1, Count("purchase NoAds noads 2.99 USD from MenuScreen"));
        Game.Do("wait 10");
        Assert.Equal(1, Count("INTERSTITIAL ad"));

        // The status is only in the encrypted CGNAData value, which decrypts to {"status":1} for
        // Purchased; a value that fails to decrypt reads back as None after a restart.
        Assert.DoesNotContain("status", File.ReadAllText(PlayerPrefs.FilePath));
        Assert.Equal("{\"status\":1}", DalraVoSecurity.DecryptStringAES(PlayerPrefs.GetString("CGNAData"), "YOUR_NOADS_ENCRYPTION_KEY"));
        Game.Restart();
        Assert.Equal(Status.Purchased, Ads.GetNoAdsStatus());
        Assert.False(Shown("NoAdsButton"));
        PlayerPrefs.SetString("CGNAData", "broken");
        Game.Restart();
        Assert.Equal(Status.None, Ads.GetNoAdsStatus());
        Assert.True(Shown("NoAdsButton"));

        // The same scene with a store that has no products and fails to initialise.
        Scene.Build(Path.Combine(AppContext.BaseDirectory, "values.json"));
        IAPStoreManager.Instance.noAdsProductId = null;
        Game.Do("wait 0.1");
        Assert.False(Shown("NoAdsButton"));
    }

    [Fact]
    public void EachStatusMapsToRestoreButtonAndInterstitials()
    {
        Game.Start();
        // Restore check per status: None true, Invalid (failed click) false, Pending false,
        // Purchased true.
        Assert.True(Ads.CheckNoAdsRestore());
        Game.Do("click NoAdsButton");
        Assert.False(Ads.CheckNoAdsRestore());

        // The stand-in store never leaves a purchase pending: its event is raised as the store would.
        ((Action<string>)typeof(IAPListener).GetField("OnPurchasePending", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))("noads");
        Assert.Equal(Status.Pending, Ads.GetNoAdsStatus());
        Assert.False(Ads.CheckNoAdsRestore());
        Assert.False(Shown("NoAdsButton"));
        Game.Restart();
        Assert.False(Shown("NoAdsButton"));
        Game.Do("wait 5.1");
        Assert.True(Ads.IsInterstitialAdLoaded());

        IAPStoreManager.Instance.AnswerPaid = true;
        IAPStoreManager.Instance.RestorePurchases();
        Assert.Equal(Status.Purchased, Ads.GetNoAdsStatus());
        Assert.True(Ads.CheckNoAdsRestore());
        // A restored purchase reports no purchase event.
        Assert.Equal(0, Count("would send purchase"));
    }
}
