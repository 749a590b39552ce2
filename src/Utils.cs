/*
 * Builds the store page link from the app identifier and keeps a saved launch counter that raises
 * OnSessionCountChanged on every set.
 */
using System;
using UnityEngine;

public static class Utils
{
    public static event Action OnSessionCountChanged;

    public static string StorePageURL
    {
        get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; }
    }

    /// <summary>
    /// Launches so far, saved; setting it raises OnSessionCountChanged.
    /// </summary>
    public static int SessionCount
    {
        get { return PlayerPrefs.GetInt("SessionCount", 0); }
        set
        {
            PlayerPrefs.SetInt("SessionCount", value);
            // Skipped when there are no subscribers. SessionCount++ reads the value, stores
            // value+1 and then raises the event.
            if (OnSessionCountChanged != null)
            {
                OnSessionCountChanged();
            }
        }
    }
}
