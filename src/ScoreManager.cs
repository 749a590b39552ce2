/*
 * Holds the last match's rank, kill count and survive time, plus PlayEasterXTimes, in PlayerPrefs
 * under fixed keys. Each getter gives 0 while its key is unset, and each setter overwrites the
 * stored value.
 */
using UnityEngine;

public static class ScoreManager
{
    public static int LastRank
    {
        get { return PlayerPrefs.GetInt("LastRank", 0); }
        set { PlayerPrefs.SetInt("LastRank", value); }
    }

    public static int LastKill
    {
        get { return PlayerPrefs.GetInt("LastKill", 0); }
        set { PlayerPrefs.SetInt("LastKill", value); }
    }

    /// <summary>Whole seconds the player lasted in the last match.</summary>
    public static int LastSurviveTime
    {
        get { return PlayerPrefs.GetInt("LastSurviveTime", 0); }
        set { PlayerPrefs.SetInt("LastSurviveTime", value); }
    }

    public static int PlayEasterXTimes
    {
        get { return PlayerPrefs.GetInt("PlayEasterXTimes", 0); }
        set { PlayerPrefs.SetInt("PlayEasterXTimes", value); }
    }
}
