using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene as the program does, with prefs of its own, and keeps what it logs.
/// </summary>
public static class Game
{
    public static StringWriter Log;
    private static string values;

    /// <summary>A first launch with fresh prefs; tutorialSeen marks the tutorial as seen before it.
    /// overrides (json) replace some of Values' settings before the first frame.</summary>
    public static void Start(bool tutorialSeen = true, string overrides = null)
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        if (tutorialSeen)
        {
            PlayerPrefs.SetInt("TutorialShowed", 1);
        }
        values = overrides;
        // The random stream starts where a new process's does.
        UnityEngine.Random.InitState(1);
        Launch();
    }

    /// <summary>Quits as the program does at the end of input and starts it again on the same prefs.</summary>
    public static void Restart()
    {
        Engine.Quit();
        Launch();
    }

    private static void Launch()
    {
        Log = new StringWriter();
        Console.SetOut(Log);
        Scene.Build(Path.Combine(AppContext.BaseDirectory, "values.json"));
        if (values != null)
        {
            JsonUtility.FromJsonOverwrite(values, Values.Instance);
        }
        Engine.Step();
    }

    /// <summary>Runs a typed command of the program; returns what it printed.</summary>
    public static string Do(string command)
    {
        return Host.Run(command);
    }

    /// <summary>Runs frames until the condition holds; fails after the given game time.</summary>
    public static void WaitFor(Func<bool> condition, float seconds = 30)
    {
        for (float end = Time.time + seconds; !condition(); Engine.Step())
        {
            Assert.True(Time.time < end, "condition not met in " + seconds + " s");
        }
    }

    /// <summary>Presses play on the menu and waits until the match is on.</summary>
    public static void StartMatch(string button = "PlayButton")
    {
        Assert.Null(Do("click " + button));
        WaitFor(() => GameManager.Instance.isGameStarted);
    }

    public static T Find<T>(string name) where T : Component
    {
        return Host.Find(name, out _, false).GetComponent<T>();
    }
}
