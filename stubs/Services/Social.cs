// Stand-in for the native share sheet and the platform leaderboard service: each call logs what it would do.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void ShareMedia(string title, string text)
    {
        Debug.Log("Share: would open the share sheet \"" + title + "\" with: " + text);
    }
}

public class SocialPlatformsManager : MonoBehaviour
{
    public static SocialPlatformsManager instance;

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

    public void ShowLeaderboard()
    {
        Debug.Log("Social: would show the leaderboard");
    }
}
