/*
 * Main menu. Start wires buttons to analytics and then to screen changes, game starts, sharing or
 * a rewarded ad. ShowScreen subscribes four handlers to ad, achievement and special-event events,
 * and HideScreen removes the same four, so they only run while the menu is shown. Returning from
 * the screenshot or result screen offers a rate popup first, otherwise possibly an interstitial
 * ad. The event button follows a remote Easter flag and an end date checked every frame. Once the
 * date passes, the flag is cleared and the button stays hidden for this object's life.
 */
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreen : UIScreen
{
    public CanvasGroup canvasGroup;

    public RectTransform ScreenContainer;
    public GameObject GameName;

    public GameObject PlayButtonNormal;
    public GameObject PlayButtonMultiple;
    public Button playButton;
    public Button playSmallButton;
    public InputField nameField;
    public Button skinsButton;
    public Button achievementButton;
    public GameObject achievementNotifyHover; // normalde notify dan gidiyordu şimdi ana objenin aktif edilemeyecek oldu¢ başka bir obje gerek
    public Image achievementNotifyIconImage; // notify icon değişcek sippirler için. 
    public Sprite achievementNotifyIcon;
    public Sprite badgeNotifyIcon;
    public Button LeaderboardButton;
    public Button ShareButton;
    public GameObject TutorialHolder;
    public Button TutorialBigButton;
    public Button TutorialSmallButton;
    public Button RateButton;
    public GameObject CrossPromo;
    public GameObject SocialMediaButtons;
    public Button CurrencyPanel;
    public Button EventButton;
    public TextMeshProUGUI eventTimeRemaining;
    public Image LoadingBackground;
    private bool backIsStarted;
    private void Awake()
    {
        TutorialBigButton.gameObject.SetActive(true);
    }
    private void Start()
    {
        // The name is filled in before the onValueChanged listener is added below, so this load
        // does not write back through NameValueChanged.
        nameField.text = Values.Instance.PlayerName;

        playButton.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent(AnalyticManager.MainMenuPlay);
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play");
            StartGame();
        });

        playSmallButton.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent(AnalyticManager.MainMenuPlay);
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play");
            StartGame();
        });

        skinsButton.onClick.AddListener(OpenSkinsScreen);

        LeaderboardButton.onClick.AddListener(ShowLeaderboard);

        achievementButton.onClick.AddListener(OpenAchievementScreen);
        CurrencyPanel.onClick.AddListener(OpenAchievementScreen);

        ShareButton.onClick.AddListener(ShareGame);

        TutorialBigButton.onClick.AddListener(HandleTutorialButton);


        nameField.onValueChanged.AddListener(NameValueChanged);
        // The date check runs before EventCheck, so an already ended event is marked completed
        // before the button's visibility is decided.
        EventDateChecker();

        EventCheck();
        EventButton.onClick.AddListener(StartWithEvent);
        // GetComponentInChildren with true also finds the button while PlayButtonMultiple is
        // inactive.
        PlayButtonMultiple.GetComponentInChildren<Button>(true).onClick.AddListener(() => AdManager.Instance.ShowRewardedAd(AdManager.RewardedAdFrom.BigButton));
    }

    /// <summary>
    /// Only a rewarded ad from the big button that closed as finished starts the stronger game;
    /// every other source or result is ignored.
    /// </summary>
    private void Handle_RewardedAdResult(AdManager.RewardedAdFrom from, FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (from == AdManager.RewardedAdFrom.BigButton && result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            StartStronger();
        }
    }

    public void NameValueChanged(string value)
    {
        Values.Instance.PlayerName = value;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        GameManager.Instance.isGameStarted = false;
        AdManager.OnRewardedAdRemoved += Handle_StartStrongerPanel;
        AdManager.OnRewardedAdResult += Handle_RewardedAdResult;
        AchievementSystem.OnAchievementUnlocked += Handle_AchievementUnlock;
        ClownEvents.onSpecialEvent += EventCheck;
        // The rate popup has priority; an interstitial is considered only when the popup is not
        // shown, and both depend on the last survive time.
        if (UIScreenController.Instance.PreviousScreenType == UIScreenType.Screenshot || UIScreenController.Instance.PreviousScreenType == UIScreenType.Result)
        {
            if (RatePopup.Instance.CanShowRate(ScoreManager.LastSurviveTime))
            {
                RatePopup.Instance.ShowPopup();
            }

            else if (AdManager.Instance.CanShowInterstitialAd(ScoreManager.LastSurviveTime))
            {
                // Locks the menu's input for three seconds while the ad opens; the interstitial
                // count is bumped and reported before the ad is shown.
                StartCoroutine(WaitForAd());
                DataManager.InterstitialAdCount++;
                AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty(DataManager.InterstitialAdCount);


                AdManager.Instance.ShowInterstitialAd();
            }
        }

        // A rewarded ad being available swaps in the play button that offers it.
        if (AdManager.Instance.CanShowRewardedAd())
        {
            PlayButtonMultiple.SetActive(true);
            PlayButtonNormal.SetActive(false);

        }
        else
        {
            PlayButtonMultiple.SetActive(false);
            PlayButtonNormal.SetActive(true);
        }

        SetAchievementButtonStatus();
    }
    private void Update()
    {
        EventDateChecker();
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        AdManager.OnRewardedAdRemoved -= Handle_StartStrongerPanel;
        AdManager.OnRewardedAdResult -= Handle_RewardedAdResult;
        AchievementSystem.OnAchievementUnlocked -= Handle_AchievementUnlock;
        ClownEvents.onSpecialEvent -= EventCheck;

    }

    private void Handle_AchievementUnlock(string name, string description, int reward)
    {
        SetAchievementButtonStatus();
    }
    /// <summary>
    /// The badge check runs first, so when a badge and an achievement reward are both ready, the
    /// badge icon is shown.
    /// </summary>
    private void SetAchievementButtonStatus()
    {
        bool isNewAchievement = false;

        if (RankingManager.Instance.CanOpenABadge(CurrencyManager.Instance.StarCurrency.TotalAmount))
        {
            isNewAchievement = true;
            achievementNotifyIconImage.sprite = badgeNotifyIcon;
        }
        else if (AchievementSystem.Instance.CanCollectAnyReward())
        {
            isNewAchievement = true;
            achievementNotifyIconImage.sprite = achievementNotifyIcon;
        }
        else
        {
            isNewAchievement = false;
        }

        achievementNotifyIconImage.gameObject.SetActive(isNewAchievement);
        achievementNotifyHover.SetActive(isNewAchievement);
    }

    private void OpenAchievementScreen()
    {
        AnalyticManager.SendEvent(AnalyticManager.MainMenuAchievement);
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Achievement");
        UIScreenController.Instance.OpenAchievementScreen();
    }

    /// <summary>
    /// Repeats ShowScreen's button choice when the event reports a rewarded ad removed.
    /// </summary>
    private void Handle_StartStrongerPanel()
    {
        if (AdManager.Instance.CanShowRewardedAd())
        {
            PlayButtonMultiple.SetActive(true);
            PlayButtonNormal.SetActive(false);

        }
        else
        {
            PlayButtonMultiple.SetActive(false);
            PlayButtonNormal.SetActive(true);

        }
    }

    private void HandleTutorialButton()
    {
        AnalyticManager.SendEvent(AnalyticManager.MainMenuTutorial);
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Tutorial");
        TutorialScreen.from = 0;
        UIScreenController.Instance.OpenTutorialScreen();
    }
    private void OpenSkinsScreen()
    {
        AnalyticManager.SendEvent(AnalyticManager.MainMenuSkins);
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Skins");
        UIScreenController.Instance.OpenSkinsScreen();
    }

    private void ShowLeaderboard()
    {
        AnalyticManager.SendEvent(AnalyticManager.MainMenuLeaderboard);
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Leaderboard");
        SocialPlatformsManager.instance.ShowLeaderboard();
    }

    public void ShareGame()
    {
        AnalyticManager.SendEvent(AnalyticManager.MainMenuShareGame);
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "ShareGameLink");
        UM_ShareUtility.ShareMedia("Share...", "Best battle royale game on the market! Join #mobgio " + Utils.StorePageURL);
    }

    /// <summary>
    /// Until the tutorial has been seen, Play opens it with from = 1, so its action button then
    /// starts the game.
    /// </summary>
    public void StartGame()
    {
        if (TutorialScreen.TutorialShowed)
            GameManager.Instance.StartGame(GameMode.ClosingBorder);
        else
        {
            TutorialScreen.from = 1;
            UIScreenController.Instance.OpenTutorialScreen();
        }


    }

    /// <summary>
    /// Same mode as a normal start, with true passed as the second argument.
    /// </summary>
    public void StartStronger()
    {
        GameManager.Instance.StartGame(GameMode.ClosingBorder, true);
    }

    private IEnumerator WaitForAd()
    {
        canvasGroup.interactable = false;
        yield return new WaitForSecondsRealtime(3f);
        canvasGroup.interactable = true;
    }

    /// <summary>
    /// Each frame moves the colour 5 * deltaTime of the way to target, about 8% at 60 fps. It stops
    /// and snaps to target when alpha is exactly 0 or 1 or backIsStarted is false, then clears the
    /// flag.
    /// </summary>
    private IEnumerator LoadingBackgroundAlphaChange(Color target)
    {
        yield return new WaitUntil(()=> 
        {
            LoadingBackground.color = Color.Lerp(LoadingBackground.color, target, 5 * Time.deltaTime);
            if (LoadingBackground.color.a == 1|| LoadingBackground.color.a == 0||backIsStarted == false)
            {
                LoadingBackground.color = target;
                return true;
            }
            return false;
        });
        backIsStarted = false;
    }
    /// <summary>
    /// Toggles backIsStarted. A call while a fade runs sets it false, so the running fade snaps to
    /// its target at its next check and the new one snaps to its own target at once.
    /// </summary>
    public void StartBackgroundLoading(Color target)
    {
        if (backIsStarted == false)
        {
            backIsStarted = true;
        }
        else
        {
            backIsStarted = false;
        }
        StartCoroutine(LoadingBackgroundAlphaChange(target));
    }

    void EventCheck()
    {
        // The event button follows the remote Easter flag ("1" or "true" in any case) until the event ends.
        string easter = ClownEvents.Instance.EventMap["Easter"];
        EventButton.gameObject.SetActive(!isEventCompleted && (easter.Equals("1") || easter.ToLower().Equals("true")));
    }

    /// <summary>
    /// The events array holds one fewer slot than the map has entries, with indexes 0, 1 and 2 set
    /// from the Zombie, Chicken and Easter flags; e.g. four entries give length 3. The Easter play
    /// counter and its achievement are updated before the game starts.
    /// </summary>
    void StartWithEvent()
    {
        if (TutorialScreen.TutorialShowed)
        {
            bool[] events = new bool[ClownEvents.Instance.EventMap.Values.Count - 1];
     
            if (ClownEvents.Instance.EventMap["Zombie"].Equals("1") || ClownEvents.Instance.EventMap["Zombie"].ToLower().Equals("true"))
                events[0] = true;
            if (ClownEvents.Instance.EventMap["Chicken"].Equals("1") || ClownEvents.Instance.EventMap["Chicken"].ToLower().Equals("true"))
                events[1] = true;
            if (ClownEvents.Instance.EventMap["Easter"].Equals("1") || ClownEvents.Instance.EventMap["Easter"].ToLower().Equals("true"))
                events[2] = true;

            GameManager.Instance.EventPlay = true;
            ScoreManager.PlayEasterXTimes++;
            AchievementSystem.Instance.CheckAchievement(AchievementType.PlayEasterEvent, ScoreManager.PlayEasterXTimes);
            GameManager.Instance.StartGame(GameMode.ClosingBorder, false, events);
        }

        else
        {
            TutorialScreen.from = 1;
            UIScreenController.Instance.OpenTutorialScreen();
        }
    }
    /// <summary>
    /// Once true, EventDateChecker does nothing more and EventCheck keeps the event button hidden.
    /// </summary>
    private bool isEventCompleted;
    private System.DateTime EventDateCounter;
    void EventDateChecker()
    {
        if (!isEventCompleted)
        {
            
            // A result of 0 or more means the end date, parsed from the stored string, is now or
            // later.
            if (System.DateTime.Compare(System.Convert.ToDateTime(Values.Instance.EventEndDate), System.DateTime.Now) >= 0)
            {
                // The time left is stored as a DateTime counted from year 1, so its whole days since
                // then are the days left; e.g. 2 days 5 hours left shows 2D:5H.
                EventDateCounter = new System.DateTime((System.Convert.ToDateTime(Values.Instance.EventEndDate) - System.DateTime.Now).Ticks);
                eventTimeRemaining.text = $"{(EventDateCounter - System.DateTime.MinValue).Days}<size=80%>D<size=100%>:{EventDateCounter.Hour}<size=80%>H<size=100%>:{EventDateCounter.Minute}<size=80%>M";
            }
            else
            {
                // Clearing the Easter flag keeps EventCheck from showing the button again when the
                // special event fires.
                if (ClownEvents.Instance.EventMap.ContainsKey("Easter"))
                {
                    ClownEvents.Instance.EventMap["Easter"] = "0";
                    EventButton.gameObject.SetActive(false);
                }
                isEventCompleted = true;
            }
        }
    }
}
