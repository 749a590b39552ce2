/*
 * Tests the event sheet reader behind ClownEvents. Each test starts the scene through Game and
 * then feeds hand-built responses through Fetch. Fetch writes a temporary file, points the
 * component's url at it and re-enables the component for one frame. Each test asserts on EventMap,
 * isEventSystemAvailable, onSpecialEvent and the menu and match, and later steps depend on the map
 * left by earlier ones.
 */
using System;
using System.IO;
using System.Linq;
using DalraVo.Achievement;
using UnityEngine;
using Xunit;

public class EventTests
{
    private static ClownEvents Events { get { return ClownEvents.Instance; } }

    /// <summary>
    /// Emits one "values" array per call, with every cell written as a stringValue object followed
    /// by a comma, the last one included, so a response is several Row calls concatenated.
    /// </summary>
    private static string Row(params string[] cells)
    {
        return "\"values\": [" + string.Concat(cells.Select(c => "{\"stringValue\": \"" + c + "\"\n},")) + "]\n";
    }

    /// <summary>Points the url at this response (null: a missing file) and enables ClownEvents again.</summary>
    private static void Fetch(string response)
    {
        // A fresh name per call, so a fetch never reads a file left by an earlier one.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // With null nothing is written, so the url names a file that does not exist and the fetch
        // fails.
        if (response != null)
        {
            File.WriteAllText(path, response);
        }
        // Only the url field is overwritten, and the rest of the component's serialized state is
        // kept.
        JsonUtility.FromJsonOverwrite("{\"url\":\"" + new Uri(path).AbsoluteUri + "\"}", Events);
        // Toggling the object off and on runs its enable path again, which is what starts a new
        // fetch.
        Events.gameObject.SetActive(false);
        Events.gameObject.SetActive(true);
        // The tests rely on the fetch finishing within this one frame, since the file is deleted
        // right after.
        Engine.Step();
        File.Delete(path);
    }

    private static int Placed(string container, string prefix = "")
    {
        // Children at x of -199 or less are left out as not placed; with the default empty prefix
        // every other child counts.
        return Game.Find<Transform>(container).Cast<Transform>().Count(t => t.name.StartsWith(prefix) && t.position.x > -199);
    }

    [Fact]
    public void LaunchReadsTheExampleSheetIntoEventMap()
    {
        Game.Start();

        // These values come from the example sheet fetched during Game.Start, before any Fetch.
        Assert.Equal("Spring egg hunt", Events.EventMap["Event Description"]);
        Assert.Equal("0", Events.EventMap["Zombie"]);
        Assert.Equal("1", Events.EventMap["Easter"]);
        Assert.Equal("true", Events.EventMap["SystemCheck"]);
        Assert.True(Events.isEventSystemAvailable);

        // The menu's event button follows the sheet's Easter flag, and stays hidden once the event has ended.
        Fetch(Row("Easter") + Row("0"));
        Assert.Equal("EventButton is hidden", Game.Do("click EventButton"));
        Fetch(Row("Easter") + Row("TRUE"));
        Assert.True(Game.Find<Transform>("EventButton").gameObject.activeInHierarchy);
        // A fresh start with an end date in the past: even a sheet saying "1" then leaves the
        // button hidden.
        Game.Start(overrides: "{\"eventEndDate\":\"2000-01-01\"}");
        Fetch(Row("Easter") + Row("1"));
        Assert.Equal("EventButton is hidden", Game.Do("click EventButton"));
    }

    [Fact]
    public void ParserHalvesTheCellsLaterNamesWinAndFailuresKeepTheMap()
    {
        Game.Start();
        int fired = 0;
        ClownEvents.onSpecialEvent += () => fired++;

        // More names than values: the first half of all cells are names, the second half values.
        Fetch(Row("A", "B", "C") + Row("7", "8"));
        // Five cells give 5 / 2 = 2 names, A and B, and the next two cells, C and 7, as their
        // values; the fifth cell, 8, is dropped, so C never becomes a key.
        Assert.Equal(1, fired);
        Assert.Equal("C", Events.EventMap["A"]);
        Assert.Equal("7", Events.EventMap["B"]);
        Assert.False(Events.EventMap.ContainsKey("C"));

        // A repeated name keeps the value of its later pair, so Zombie ends as TRUE rather than 1.
        Fetch(Row("Zombie", "Zombie") + Row("1", "TRUE"));
        Assert.Equal("TRUE", Events.EventMap["Zombie"]);

        int count = Events.EventMap.Count;
        Fetch(null);
        Assert.Contains("Cannot connect to destination host", Game.Log.ToString());
        // A response cut off inside a cell makes parsing fail with an index error, and the map
        // keeps what the Zombie sheet left.
        Fetch(Row("Easter") + "\"values\": [{\"stringValue");
        Assert.Contains("Index was outside the bounds of the array.", Game.Log.ToString());
        Assert.Equal(count, Events.EventMap.Count);
        Assert.Equal("1", Events.EventMap["Easter"]);
        // Only the two complete sheets raised the event; neither failure did.
        Assert.Equal(2, fired);
    }

    [Fact]
    public void SystemCheckFalseStopsLaterFetchesAndOnlyBooleansCount()
    {
        Game.Start();

        // Only a boolean false stops the system: "0" leaves it available while "False" turns it
        // off.
        Fetch(Row("SystemCheck") + Row("0"));
        Assert.True(Events.isEventSystemAvailable);
        Fetch(Row("SystemCheck") + Row("False"));
        Assert.False(Events.isEventSystemAvailable);

        Fetch(Row("Easter") + Row("0"));
        Assert.Equal("1", Events.EventMap["Easter"]);
        // After a restart on the same prefs the description is "none", not the example sheet's
        // text, so the stop outlasts the process.
        Game.Restart();
        Assert.Equal("none", Events.EventMap["Event Description"]);
    }

    [Fact]
    public void EventButtonStartsAnEasterMatch()
    {
        Game.Start();

        Game.StartMatch("EventButton");

        Assert.True(GameManager.Instance.EventPlay);
        Assert.Equal(GameMode.ClosingBorder, GameManager.Instance.Mode);
        // First Easter play on fresh prefs: the counter is at 1, the first achievement unlocked
        // and the second still locked.
        Assert.Equal(1, ScoreManager.PlayEasterXTimes);
        var achievements = AchievementSystem.Instance.AchievementDataStore.Achievements;
        Assert.Equal(AchievementStatus.Unlocked, achievements[0].GetAchievementStatus());
        Assert.Equal(AchievementStatus.Locked, achievements[1].GetAchievementStatus());
        Assert.Equal("EasterGround", Game.Find<SpriteRenderer>("Ground").sprite.name);
        Assert.Equal(10, Placed("EggContainer", "EasterEgg"));
        Game.WaitFor(() => Placed("TreeContainer", "Easter") == 10);
        // All ten placed trees are Easter ones, as are five of the seven walls.
        Assert.Equal(10, Placed("TreeContainer"));
        Assert.Equal(5, Placed("WallContainer", "Easter"));
        Assert.Equal(7, Placed("WallContainer"));
    }

    [Fact]
    public void EventButtonOpensTheTutorialFirstAndOnlyEasterOnLaysTheEasterMap()
    {
        Game.Start();
        // The menu only starts once the tutorial was seen: the flag is cleared under it.
        PlayerPrefs.DeleteKey("TutorialShowed");
        // The click succeeds but opens the tutorial with from set to 1, and no event match begins.
        Assert.Null(Game.Do("click EventButton"));
        Assert.Equal(1, TutorialScreen.from);
        Assert.Contains("screen: Tutorial", Game.Do("screen"));
        Assert.False(GameManager.Instance.EventPlay);

        // A sheet's boolean true turns Easter on for the map as for the menu.
        Game.Start();
        Fetch(Row("Easter") + Row("TRUE"));
        Game.StartMatch("EventButton");
        Assert.Equal("EasterGround", Game.Find<SpriteRenderer>("Ground").sprite.name);
        Assert.Equal(10, Placed("EggContainer", "EasterEgg"));

        Game.Start();
        // Setting the entry directly, with no fetch, is enough to turn the Easter layout off.
        Events.EventMap["Easter"] = "0";
        Game.StartMatch("EventButton");
        Assert.Equal(1, ScoreManager.PlayEasterXTimes);
        Assert.NotEqual("EasterGround", Game.Find<SpriteRenderer>("Ground").sprite.name);
        // The ordinary layout is 12 trees, 10 walls and no eggs, against 10 trees, 7 walls and 10
        // eggs in the Easter match.
        Assert.Equal((12, 10, 0), (Placed("TreeContainer"), Placed("WallContainer"), Placed("EggContainer")));
    }
}
