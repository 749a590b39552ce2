/*
 * Tests the main menu and the screens around it through the typed commands Game offers. Covered
 * are the name field, the first screen and tutorial, the menu buttons with their analytics and
 * service log lines, and the rewarded, interstitial and rate prompts after a loss. The achievement
 * badge and the event countdown are also tested. Lose and Opens bundle the common steps, and
 * Restart checks what is kept in prefs.
 */
using System;
using System.Linq;
using DalraVo.Achievement;
using DalraVo.Currency;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    private static string Screen => Game.Do("screen");
    /// <summary>
    /// Uses activeInHierarchy, so a child under a hidden parent counts as hidden.
    /// </summary>
    private static bool Shown(string name) => Game.Find<Transform>(name).gameObject.activeInHierarchy;

    private static void Lose()
    {
        // Waits for the Result screen after a fatal hit, then taps it away back to the menu.
        GameManager.Instance.playerCharacter.GetHit(100000);
        Game.WaitFor(() => UIScreenController.Instance.CurrentScreenType == UIScreenType.Result);
        Assert.Null(Game.Do("click ResultBackground"));
    }

    private static void Opens(string button, string screen, string analytic)
    {
        Assert.Null(Game.Do("click " + button));
        Assert.StartsWith("screen: " + screen, Screen);
        // Each menu button also logs its analytics event named MainMenu_ plus the given suffix.
        Assert.Contains("would send event MainMenu_" + analytic, Game.Log.ToString());
    }

    [Fact]
    public void NameFieldShowsSavedNameAcrossRestarts()
    {
        Game.Start();
        // With no saved name the field shows the product name; the typed name is what comes back
        // after a restart.
        Assert.Contains("NameField: " + Application.productName, Screen);
        Assert.Null(Game.Do("type NameField Ann"));
        Game.Restart();
        Assert.Contains("NameField: Ann", Screen);
    }

    [Fact]
    public void FirstScreenPlayOpensTutorialWhoseActionStartsMatch()
    {
        Game.Start(tutorialSeen: false);
        Assert.StartsWith("screen: First", Screen);
        Assert.Null(Game.Do("click FirstPlayButton"));
        // The tutorial opened from the first screen shows an action text that starts the match.
        Assert.Contains("ActionText: 开始", Screen);
        Game.Do("click ActionButton");
        Game.WaitFor(() => GameManager.Instance.isGameStarted);
        Assert.Equal(GameMode.ClosingBorder, GameManager.Instance.Mode);
    }

    [Fact]
    public void PlayOpensTutorialFirstThenStartsMatch()
    {
        Game.Start(tutorialSeen: false);
        // Opened directly because a start without the tutorial flag lands on the first screen.
        UIScreenController.Instance.OpenMenuScreen();
        Engine.Step();
        Opens("PlayButton", "Tutorial", "Play");
        Assert.Equal(1, TutorialScreen.from);
        Assert.Contains("UI button event MainMenu/Play", Game.Log.ToString());
        Game.Restart();
        // After a restart on the same prefs PlaySmallButton goes straight into a match, and also
        // logs the Play event.
        Game.StartMatch("PlaySmallButton");
        Assert.Equal(GameMode.ClosingBorder, GameManager.Instance.Mode);
        Assert.Contains("would send event MainMenu_Play", Game.Log.ToString());
    }

    [Fact]
    public void TutorialPagesCloseBackToMenuAndIsSaved()
    {
        Game.Start(tutorialSeen: false);
        UIScreenController.Instance.OpenMenuScreen();
        Engine.Step();
        Opens("TutorialButton", "Tutorial", "Tutorial");
        Assert.Contains("ActionText: 关闭", Screen);
        // The pages run from 1 to 3; Prev is hidden on the first and Next on the last.
        Assert.Equal("PrevButton is hidden", Game.Do("click PrevButton"));
        Game.Do("click NextButton");
        Game.Do("click NextButton");
        Assert.Equal("NextButton is hidden", Game.Do("click NextButton"));
        Assert.Contains("Tutorial page 3", Screen);
        Game.Do("click PrevButton");
        Assert.Contains("Tutorial page 2", Screen);
        Assert.DoesNotContain("Tutorial page 3", Screen);
        Game.Do("click ActionButton");
        Assert.StartsWith("screen: Menu", Screen);
        // Closing the tutorial saves it, so the restart opens the menu and not the first screen.
        Game.Restart();
        Assert.StartsWith("screen: Menu", Screen);
    }

    [Fact]
    public void MenuButtonsOpenScreensAndReachServices()
    {
        Game.Start();
        Opens("SkinsButton", "Skins", "Skins");
        Assert.True(SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen]);
        Game.Do("click BackButton");
        Assert.False(SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen]);
        Opens("AchievementButton", "Achievement", "Achievement");
        Game.Do("click BackButton");
        // Clearing the log makes the next check see only the line CurrencyPanel logs, which is the
        // Achievement event.
        Game.Log.GetStringBuilder().Clear();
        Opens("CurrencyPanel", "Achievement", "Achievement");
        Game.Do("click BackButton");
        Opens("LeaderboardButton", "Menu", "Leaderboard");
        Assert.Contains("Social: would show the leaderboard", Game.Log.ToString());
        Opens("ShareButton", "Menu", "ShareGame");
        // Exactly one log line starts with "Share:", and it carries the store page address.
        Assert.Contains(Utils.StorePageURL, Game.Log.ToString().Split('\n').Single(l => l.StartsWith("Share:")));
    }

    [Fact]
    public void RewardedPlayButtonStartsStrongerMatch()
    {
        Game.Start();
        // Before any match the rewarded play button is hidden.
        Assert.False(Shown("PlayButtonMultiple"));
        Game.StartMatch();
        // Six seconds of play before losing; the tests that expect a rewarded offer or a rate
        // prompt after a loss all play this long first.
        Game.Do("wait 6");
        Lose();
        Assert.True(AdManager.Instance.CanShowRewardedAd());
        Assert.False(Shown("PlayButtonNormal"));
        Assert.Null(Game.Do("click PlayButtonMultiple"));
        Assert.Contains("would show a REWARDED_VIDEO ad", Game.Log.ToString());
        Game.WaitFor(() => GameManager.Instance.isGameStarted);
        // The match started from the rewarded button holds StartStrongerPowerUpCount power-ups in
        // total.
        Assert.Equal(Values.Instance.StartStrongerPowerUpCount, GameManager.Instance.powerUpItems.Sum(i => i.Count));
    }

    [Fact]
    public void BackFromMatchRatePopupElseInterstitial()
    {
        Game.Start(overrides: "{\"rate\":{\"minSessionCount\":1,\"minPlayTime\":0}}");
        // No wait and no minimum play before an interstitial, so the rate popup is what holds it
        // back at the first loss.
        JsonUtility.FromJsonOverwrite("{\"interstitialWaitTime\":0,\"interstitialMinPlayTime\":0}", AdManager.Instance);
        Game.Do("click TutorialButton");
        Game.Do("click ActionButton");
        Assert.False(Shown("RatePopupWindow"));
        Game.StartMatch("PlaySmallButton");
        Game.Do("wait 6");
        Lose();
        // The first qualifying loss shows the rate popup instead of an interstitial.
        Assert.True(Shown("RatePopupWindow"));
        Assert.DoesNotContain("show a INTERSTITIAL", Game.Log.ToString());
        Game.Do("click RateLaterButton");
        Game.StartMatch("PlaySmallButton");
        Lose();
        Assert.False(Shown("RatePopupWindow"));
        // Once rating is put off, the next loss shows an interstitial and counts it.
        Assert.Contains("show a INTERSTITIAL", Game.Log.ToString());
        Assert.Equal(1, DataManager.InterstitialAdCount);
        // The menu ignores input right after the ad and takes it again after about 3 seconds.
        Assert.Equal("PlaySmallButton does not take input now", Game.Do("click PlaySmallButton"));
        Game.Do("wait 3.1");
        Assert.True(Game.Find<CanvasGroup>("MenuScreen").interactable);
    }

    [Fact]
    public void ExpiredRewardedAdOnMenuBringsBackNormalPlay()
    {
        Game.Start();
        Game.StartMatch();
        Game.Do("wait 6");
        Lose();
        Assert.True(Shown("PlayButtonMultiple"));
        // Waiting 256 s on the menu lets the offer expire, which swaps back to the normal play
        // button.
        Game.Do("wait 256");
        Assert.False(Shown("PlayButtonMultiple"));
        Assert.True(Shown("PlayButtonNormal"));
    }

    [Theory]
    [InlineData("RateLaterButton", true)]
    [InlineData("RateNowButton", false)]
    public void RatePopupReturnsAfterLaterButNeverAfterRating(string choice, bool again)
    {
        // Both the first and the after-later thresholds are set to one session and no play time.
        Game.Start(overrides: "{\"rate\":{\"minSessionCount\":1,\"minPlayTime\":0},\"laterRate\":{\"minSessionCount\":1,\"minPlayTime\":0}}");
        Game.StartMatch();
        Lose();
        Assert.True(Shown("RatePopupWindow"));
        Game.Do("click " + choice);
        Assert.False(Shown("RatePopupWindow"));
        Game.Restart();
        Game.StartMatch("PlaySmallButton");
        Lose();
        // After Later the popup returns on the next loss; after Now it does not.
        Assert.Equal(again, Shown("RatePopupWindow"));
    }

    [Fact]
    public void NotifyIconBadgeElseAchievementElseHidden()
    {
        Game.Start();
        Image icon = Game.Find<Image>("AchievementNotifyIcon");
        Assert.False(icon.gameObject.activeSelf);
        // An achievement progress shows the plain notify sprite with its hover.
        AchievementSystem.Instance.CheckAchievement(AchievementType.PlayEasterEvent, 1);
        Assert.True(Shown("AchievementNotifyIcon") && Shown("AchievementNotifyHover"));
        Assert.Equal("AchievementNotify", icon.sprite.name);
        CurrencyManager.Instance.StarCurrency.Add(10);
        Game.Restart();
        // Once 10 stars are held, the restart shows the badge sprite instead.
        Assert.Equal("BadgeNotify", Game.Find<Image>("AchievementNotifyIcon").sprite.name);
    }

    [Fact]
    public void EventCountdownUntilEndThenEventOff()
    {
        Game.Start(overrides: End(40));
        // 40 days, 5 hours, 30 minutes and 30 seconds ahead shows as 40D:5H:30M; the extra 30 s
        // keeps the minutes at 30 while the test runs.
        Assert.Equal("40<size=80%>D<size=100%>:5<size=80%>H<size=100%>:30<size=80%>M", Game.Find<TextMeshProUGUI>("EventTimeRemaining").text);
        Assert.True(Shown("EventButton"));
        // TimeSpan(-1, 5, 30, 30) is minus 18 hours 29 minutes 30 seconds, an end in the past,
        // which sets Easter to "0" and hides the button.
        Game.Start(overrides: End(-1));
        Assert.Equal("0", ClownEvents.Instance.EventMap["Easter"]);
        Assert.False(Shown("EventButton"));
    }

    /// <summary>
    /// Builds an eventEndDate override in local time, days plus 5:30:30 away from now.
    /// </summary>
    private static string End(int days) => "{\"eventEndDate\":\"" + DateTime.Now.Add(new TimeSpan(days, 5, 30, 30)).ToString("yyyy-MM-dd HH:mm:ss") + "\"}";
}
