/*
 * Singleton that keeps one UI screen open at a time. Each Open method finds the first listed
 * screen of its type, hides the first screen and the current one, records the current type as
 * previous, and then shows the new screen. Start opens the first screen until the tutorial has
 * been seen, otherwise the menu, and then counts the launch.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreenController : MonoBehaviour
{
    private static UIScreenController instance;
    public static UIScreenController Instance { get { return instance; } }

    public List<UIScreen> screens = new List<UIScreen>();
    public FirstScreen firstScreen;

    private UIScreen currentScreen;
    private UIScreenType previousScreenType;

    /// <summary>
    /// The screen that was open before the current one.
    /// </summary>
    public UIScreenType PreviousScreenType { get { return previousScreenType; } }
    /// <summary>
    /// Reports Menu before any screen has been opened, even while the first screen is showing.
    /// </summary>
    public UIScreenType CurrentScreenType { get { return currentScreen != null ? currentScreen.screenType : UIScreenType.Menu; } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // A player who has not seen the tutorial starts on the first screen.
        if (!TutorialScreen.TutorialShowed && firstScreen != null)
        {
            firstScreen.gameObject.SetActive(true);
        }
        else
        {
            OpenMenuScreen();
        }

        // Counted once per launch, after every OnEnable, so the ad cycles start.
        Utils.SessionCount++;
    }

    public void OpenMenuScreen() { OpenScreen(UIScreenType.Menu); }
    public void OpenTutorialScreen() { OpenScreen(UIScreenType.Tutorial); }
    public void OpenAchievementScreen() { OpenScreen(UIScreenType.Achievement); }
    public void OpenSkinsScreen() { OpenScreen(UIScreenType.Skins); }
    public void OpenLoadingScreen() { OpenScreen(UIScreenType.Loading); }
    public void OpenGameScreen() { OpenScreen(UIScreenType.Game); }
    public void OpenResultScreen() { OpenScreen(UIScreenType.Result); }
    public void OpenScreenshotScreen() { OpenScreen(UIScreenType.Screenshot); }

    private void OpenScreen(UIScreenType type)
    {
        // Null list entries are skipped, and when two screens share a type the earlier one wins.
        UIScreen next = screens.Find(s => s != null && s.screenType == type);
        // An unknown type leaves the open screen and the previous type unchanged.
        if (next == null)
        {
            Debug.Log("No screen of type " + type);
            return;
        }

        if (firstScreen != null)
        {
            firstScreen.gameObject.SetActive(false);
        }
        if (currentScreen != null)
        {
            // Reopening the type that is already open sets previous to that same type, then hides
            // and reshows the screen.
            previousScreenType = currentScreen.screenType;
            currentScreen.Hide();
        }
        currentScreen = next;
        SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen] = type == UIScreenType.Skins;
        next.Show();
    }
}
