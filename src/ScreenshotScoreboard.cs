/*
 * Singleton that writes a match's rank, kills and survive time into the screenshot scoreboard's
 * three texts.
 */
using TMPro;
using UnityEngine;

public class ScreenshotScoreboard : MonoBehaviour
{
    private static ScreenshotScoreboard instance;
    public static ScreenshotScoreboard Instance { get { return instance; } }

    public TextMeshProUGUI rankText;
    public TextMeshProUGUI killText;
    public TextMeshProUGUI surviveTimeText;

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

    public void SetScreenshot(int rank, int kill, int surviveTime)
    {
        // A rank of 3 shows as "#3".
        rankText.text = string.Format("#{0}", rank);
        killText.text = kill.ToString();
        // Shown as a bare number, so 125 seconds reads "125".
        surviveTimeText.text = surviveTime.ToString();
    }
}
