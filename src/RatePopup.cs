/*
 * Singleton rate prompt whose state lives in PlayerPrefs. CanShowRate compares the saved session
 * count and a given play time with thresholds from Values. The rate button saves the rated flag
 * and opens the store page, while the later button saves the current session count. Both buttons
 * close the popup, and ShowPopup only opens it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePopup : MonoBehaviour
{
    private static RatePopup instance;
    public static RatePopup Instance { get { return instance; } }

    public GameObject popup;
    public Button rateButton;
    public Button laterButton;

    private static bool Rated
    {
        // PlayerPrefs has no bool, so the flag is stored as the int 1 for rated.
        get { return PlayerPrefs.GetInt("RateRated", 0) == 1; }
        set { PlayerPrefs.SetInt("RateRated", value ? 1 : 0); }
    }
    /// <summary>
    /// Session count at which the player chose later; -1 while not chosen.
    /// </summary>
    private static int LaterSession
    {
        get { return PlayerPrefs.GetInt("RateLaterSession", -1); }
        set { PlayerPrefs.SetInt("RateLaterSession", value); }
    }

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

        rateButton.onClick.AddListener(Rate);
        laterButton.onClick.AddListener(Later);
    }

    /// <summary>
    /// Never after rating. After a later choice the laterRate thresholds count sessions from then.
    /// </summary>
    public bool CanShowRate(int playTime)
    {
        if (Rated)
        {
            return false;
        }
        RatePopupValues values = Values.Instance.rate;
        int sessions = Utils.SessionCount;
        if (LaterSession >= 0)
        {
            values = Values.Instance.laterRate;
            // For example, choosing later at session 5 and now being at session 8 gives 3
            // sessions, checked against laterRate.minSessionCount.
            sessions -= LaterSession;
        }
        return sessions >= values.minSessionCount && playTime >= values.minPlayTime;
    }

    public void ShowPopup()
    {
        popup.SetActive(true);
    }

    private void Rate()
    {
        Rated = true;
        Application.OpenURL(Utils.StorePageURL);
        popup.SetActive(false);
    }

    private void Later()
    {
        LaterSession = Utils.SessionCount;
        popup.SetActive(false);
    }
}
