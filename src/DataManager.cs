/*
 * Stores an interstitial ad count in PlayerPrefs; it reads 0 until first set.
 */
using UnityEngine;

public static class DataManager
{
    public static int InterstitialAdCount
    {
        get { return PlayerPrefs.GetInt("InterstitialAdCount", 0); }
        set { PlayerPrefs.SetInt("InterstitialAdCount", value); }
    }
}
