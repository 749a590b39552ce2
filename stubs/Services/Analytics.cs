// Stand-in for the analytics services (game events, Firebase, Facebook): each call logs the event it would send.
using UnityEngine;

/// <summary>
/// Main-menu event names plus static send methods, each of which writes one Debug.Log line and
/// contacts no service.
/// </summary>
public static class AnalyticManager
{
    public const string MainMenuPlay = "MainMenu_Play";
    public const string MainMenuNoAds = "MainMenu_NoAds";
    public const string MainMenuTutorial = "MainMenu_Tutorial";
    public const string MainMenuSkins = "MainMenu_Skins";
    public const string MainMenuLeaderboard = "MainMenu_Leaderboard";
    public const string MainMenuShareGame = "MainMenu_ShareGame";
    public const string MainMenuAchievement = "MainMenu_Achievement";

    public static void SendEvent(string eventId)
    {
        Debug.Log("Analytics: would send event " + eventId);
    }

    public static void SendFirebaseEvent(string eventId)
    {
        Debug.Log("Analytics: would send Firebase event " + eventId);
    }

    public static void SendFacebookEvent(string eventId)
    {
        Debug.Log("Analytics: would send Facebook event " + eventId);
    }

    public static void LogUI_ButtonEvent(string screen, string button)
    {
        Debug.Log("Analytics: would send UI button event " + screen + "/" + button);
    }

    public static void SendPurchaseEvent(string currency, float price, string itemType, string itemId, string cartType)
    {
        Debug.Log(string.Format("Analytics: would send purchase {0} {1} {2} {3} from {4}", itemType, itemId, price, currency, cartType));
    }

    public static void SetInterstitialFirebaseAnalyticUserProperty(int count)
    {
        Debug.Log("Analytics: would set Firebase user property interstitial count " + count);
    }

    public static void LogGD_PlayerBadgeEvent(int rankId)
    {
        Debug.Log("Analytics: would send player badge event " + rankId);
    }
}
