/*
 * A singleton that holds the skin catalogue and keeps skin settings in PlayerPrefs: the selected
 * skin index, a daily-play date and streak, and a flag. The flag is set when the app is paused or
 * quits while UIScreensEnableCheck marks the skin screen as enabled. The class also picks random
 * skins, weighted toward the first entry and the next four.
 */
using DalraVo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SkinStoreManager : MonoBehaviour
{
    public enum UIScreens
    {
        None,
        MenuScreen,
        GameScreen,
        CongratsScreen,
        SkinScreen,
    }
    public Dictionary<UIScreens, bool> UIScreensEnableCheck = new Dictionary<UIScreens, bool>()
    {
        { UIScreens.None, false },
        { UIScreens.MenuScreen, false },
        { UIScreens.GameScreen, false },
        { UIScreens.CongratsScreen, false },
        { UIScreens.SkinScreen, false }
    };

    private static SkinStoreManager instance;
    public static SkinStoreManager Instance
    {
        get { return instance; }
    }

    public static string LastDailyPlayDate
    {
        get { return PlayerPrefs.GetString("LastDailyPlayDate", "None"); }
        set { PlayerPrefs.SetString("LastDailyPlayDate", value); }
    }
    public static int ConsecutiveDailyPlay
    {
        get { return PlayerPrefs.GetInt("ConsecutiveDailyPlay", 1); }
        set { PlayerPrefs.SetInt("ConsecutiveDailyPlay", value); }
    }
    protected static string GetVersion => Application.version;
    public static bool SkinMenuCheck
    {
        // The key includes Application.version, so the flag reads false again after the version
        // changes.
        get { return PlayerPrefs.GetInt("SkinMenuCheck" + "_" + GetVersion, 0) == 1; }
        set { PlayerPrefs.SetInt("SkinMenuCheck" + "_" + GetVersion, value == true ? 1 : 0); }
    }

    public int SelectedSkinIndex
    {
        get { return PlayerPrefs.GetInt("SelectedSkinIndex", 0); }
        set { PlayerPrefs.SetInt("SelectedSkinIndex", value); }
    }
    [SerializeField]
    private SkinStore skinStore;
    public SkinStore SkinStore => skinStore;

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

    public int SkinCount()
    {
        return skinStore.skins.Count;
    }

    public SkinSprites GetRandomSkin()
    {
        var i = GetRandomSkinIndex();
        // Skin 0 returns a random sprite set from several choices rather than a fixed one.
        if (i == 0)
        {
            return skinStore.skins[i].RandomMultipleSkinSprite();
        }
        return skinStore.skins[i].SkinSprites;
    }

    public int GetRandomSkinIndex()
    {
        // Random.Range(0, 100) yields 0 to 99. Values 0 to 24 (25%) pick skin 0, 25 to 50 (26%)
        // pick skins 1 to 4, and 51 to 99 (49%) pick skins 1 to Count minus 1. The middle branch
        // needs at least five skins.
        var random = Random.Range(0, 100);
        if (random <= 50)
        {
            if (random < 25)
            {
                return 0;
            }
            else
            {
                return Random.Range(1, 5);
            }
        }
        else
        {
            return Random.Range(1, skinStore.skins.Count);
        }
    }
    private void OnApplicationQuit()
    {
        if (UIScreensEnableCheck[UIScreens.SkinScreen])
        {
            SkinMenuCheck = true;
        }
        
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused && UIScreensEnableCheck[UIScreens.SkinScreen])
        {
            SkinMenuCheck = true;
        }
    }

    internal SkinSprites GetSelectedSkin()
    {
        // When the stored index is past the end or that skin is not opened, the selection falls
        // back to skin 0, and that choice is saved.
        if (skinStore.skins.Count - 1 >= SelectedSkinIndex && skinStore.skins[SelectedSkinIndex].Opened)
        {
            return skinStore.skins[SelectedSkinIndex].SkinSprites;
        }
        else
        {
            SelectedSkinIndex = 0;
            return skinStore.skins[SelectedSkinIndex].SkinSprites;
        }
    }
}
