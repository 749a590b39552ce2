/*
 * Pages through the children of the mobile page container, showing one at a time. The static from
 * value is set by the caller before the screen opens. It picks the action button's label and what
 * the button does: 0 returns to the menu, any other value starts the game. Showing the screen
 * records TutorialShowed in PlayerPrefs, which the menu checks before letting Play start a game.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreen : UIScreen
{
    private GameObject[] pages;
    private int currentPageIndex;
    public Transform webglPageContainer;
    public TextMeshProUGUI actionWebGLButtonText;
    public Transform mobilePageContainer;
    public TextMeshProUGUI actionMobileButtonText;

    public static bool TutorialShowed
    {
        get
        {
            return PlayerPrefs.GetInt("TutorialShowed", 0) > 0;
        }
        private set
        {
            PlayerPrefs.SetInt("TutorialShowed", value ? 1 : 0);
        }
    }

    public static int from;
    private void Awake()
    {
        Transform currentPageContainer = mobilePageContainer;

        currentPageContainer.gameObject.SetActive(true);

        // Pages are kept in the container's child order.
        pages = new GameObject[currentPageContainer.childCount];
        int i = 0;
        foreach (Transform page in currentPageContainer)
        {
            pages[i] = page.gameObject;
            i++;
        }

        OpenPage(0);
    }

    public void OpenNextPage()
    {
        OpenPage(currentPageIndex + 1);
    }
    public void OpenPrevPage()
    {
        OpenPage(currentPageIndex - 1);
    }

    /// <summary>
    /// Hides the current page, then shows the one at index; callers must keep index within pages.
    /// </summary>
    private void OpenPage(int index)
    {
        pages[currentPageIndex].SetActive(false);
        pages[index].SetActive(true);

        currentPageIndex = index;
    }

    protected override void ShowScreen()
    {
        // Every show restarts at the first page.
        OpenPage(0);
        if (from == 0)
        {
            actionMobileButtonText.text = "关闭";
        }
        else
        {
            actionMobileButtonText.text = "开始";
        }
        if (!TutorialShowed)
        {
            TutorialShowed = true;
        }
    }

    public void Handle_ActionButton()
    {
        if (from == 0) // mainmenu
            UIScreenController.Instance.OpenMenuScreen();
        else // first screen
            GameManager.Instance.StartGame(GameMode.ClosingBorder);
    }
}
