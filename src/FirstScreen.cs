using UnityEngine;
using UnityEngine.UI;

public class FirstScreen : MonoBehaviour
{
    public Button playButton;
    public RectTransform ScreenContainer;

    // Start is called before the first frame update
    void Start()
    {
        // Always goes through the tutorial screen, with from = 1 so its action button starts a
        // match.
        playButton.onClick.AddListener(StartGame);
    }
    public static void StartGame()
    {
        // from = 1 makes the tutorial button read "开始" and start a match rather than go back to
        // the menu.
        TutorialScreen.from = 1;
        UIScreenController.Instance.OpenTutorialScreen();
    }
}
