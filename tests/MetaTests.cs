/*
 * Tests the currency panel, achievements, ranks and skin store. Each test begins with Game.Start,
 * then drives the singleton managers directly or through Game.Do screen commands. It checks panel
 * text, unlock events, return values or PlayerPrefs. Game.Restart is called mid-test to show which
 * state is saved and read back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalraVo;
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using TMPro;
using UnityEngine;
using Xunit;

public class MetaTests
{
    /// <summary>
    /// Joins the count label and the type label with one space, giving strings such as "3 Stars".
    /// </summary>
    private static string Panel()
    {
        return Game.Find<TextMeshProUGUI>("CurrencyCount").text + " " + Game.Find<TextMeshProUGUI>("CurrencyType").text;
    }

    [Fact]
    public void CurrencyPanelShowsTheSavedStarsAndFollowsChangesWhileShown()
    {
        Game.Start();
        string screen = Game.Do("screen");
        Assert.Contains("CurrencyCount: 0", screen);
        Assert.Contains("CurrencyType: Stars", screen);
        CurrencyData stars = CurrencyManager.Instance.StarCurrency;
        stars.Add(1);
        // The type label follows the count: "Star" at 1 and "Stars" at 3.
        Assert.Equal("1 Star", Panel());
        stars.Add(2);
        Assert.Equal("3 Stars", Panel());

        // Once the skins screen is open, the panel stops following changes, so it still reads 3
        // while the saved total becomes 4. After the restart it shows the saved 4.
        Assert.Null(Game.Do("click SkinsButton"));
        stars.Add(1);
        Assert.Equal("3 Stars", Panel());
        Game.Restart();
        Assert.Equal("4 Stars", Panel());
    }

    [Fact]
    public void AchievementUnlocksOnceAndItsRewardIsCollectedOnce()
    {
        Game.Start();
        AchievementSystem a = AchievementSystem.Instance;
        List<string> got = new List<string>();
        // The handler is added to a static event and records name, description and reward joined
        // by "|".
        AchievementSystem.OnAchievementUnlocked += (n, d, r) => got.Add(n + "|" + d + "|" + r);
        Assert.False(a.CanCollectAnyReward());
        a.CheckAchievement(AchievementType.PlayEasterEvent, 1);
        // Checking with 2 adds no entry, because the target-1 achievement is already unlocked and
        // no other is met yet.
        a.CheckAchievement(AchievementType.PlayEasterEvent, 2);
        Assert.Equal(new[] { "Egg Hunter 1|Play the event 1 times|10" }, got);
        Assert.True(a.CanCollectAnyReward());
        AchievementData first = a.AchievementDataStore.Achievements[0];
        // The first collect returns true and the second returns false, so a reward can be taken
        // only once.
        Assert.True(first.CollectReward());
        Assert.False(first.CollectReward());
        Assert.False(a.CanCollectAnyReward());

        Game.Restart();
        first = AchievementSystem.Instance.AchievementDataStore.Achievements[0];
        Assert.Equal(AchievementStatus.Unlocked, first.GetAchievementStatus());
        // After the restart the unlocked status is read back, and the collected reward cannot be
        // collected again.
        Assert.False(first.CanCollectReward());
    }

    [Fact]
    public void AchievementTargetIsMetAtOrAboveOrStrictlyUnderAndStaysMet()
    {
        Game.Start();
        AchievementSystem a = AchievementSystem.Instance;
        foreach (int target in new[] { 4, 5 })
        {
            AchievementData s = ScriptableObject.CreateInstance<AchievementData>();
            // Adds two "smaller is better" achievements with targets 4 and 5. Init runs before
            // each is added to the store.
            JsonUtility.FromJsonOverwrite("{\"displayName\":\"Under" + target + "\",\"id\":\"u" + target + "\",\"targetPoint\":" + target + ",\"largerIsBetter\":false}", s);
            s.Init();
            a.AchievementDataStore.Achievements.Add(s);
        }
        List<string> got = new List<string>();
        AchievementSystem.OnAchievementUnlocked += (n, d, r) => got.Add(n);
        foreach (int value in new[] { 4, 5, 3, 0, 9 })
        {
            a.CheckAchievement(AchievementType.PlayEasterEvent, value);
        }
        // Trace of the checks: 4 unlocks Egg Hunter 1 and Under5, but not Under4, since 4 is not
        // strictly under 4. 5 unlocks Egg Hunter 5. 3 unlocks Under4. 0 and 9 unlock nothing new.
        Assert.Equal(new[] { "Egg Hunter 1", "Under5", "Egg Hunter 5", "Under4" }, got);
        // The later value 9 does not undo the "under" achievements that were already met.
        Assert.All(a.AchievementDataStore.Achievements, d => Assert.Equal(AchievementStatus.Unlocked, d.GetAchievementStatus()));
    }

    [Fact]
    public void RankFollowsPointsAndIsKeptAcrossARestart()
    {
        Game.Start();
        RankingManager r = RankingManager.Instance;
        Assert.Equal("Unranked", RankingManager.CurrentRank.subRankName);
        r.SetRank(65);
        Assert.Equal("Bronze 2", RankingManager.CurrentRank.subRankName);
        Assert.Equal("Bronze 3", r.GetNextRank().subRankName);
        Assert.Equal("Bronze 1", r.GetPrevRank().subRankName);
        // 65 points with 45 remaining puts the next rank at 110. The badge checks then fail at 109
        // and pass at exactly 110.
        Assert.Equal(45, r.Remaining4NextLevel(65));
        Assert.False(r.CanOpenABadge(109));
        Assert.True(r.CanOpenABadge(110));
        r.SendAnalytic(1);
        // SendAnalytic writes both the event name and a badge message into Game.Log.
        Assert.Contains("send event GD_Player_Badge_1", Game.Log.ToString());
        Assert.Contains("player badge event 1", Game.Log.ToString());

        Game.Restart();
        Assert.Equal("Bronze 2", RankingManager.CurrentRank.subRankName);
    }

    [Theory]
    [InlineData(0, "Unranked", "Bronze 1", 0, 10)]
    [InlineData(10, "Bronze 1", "Bronze 2", 200, 60)]
    [InlineData(900, "Gold 6", null, 0, 0)]
    [InlineData(5000, "Gold 6", null, 0, 0)]
    public void RankEdges(int points, string rank, string next, int value, int remaining)
    {
        Game.Start();
        RankingManager r = RankingManager.Instance;
        r.SetRank(points);
        Assert.Equal(rank, RankingManager.CurrentRank.subRankName);
        // At the top rank, GetNextRank still returns an object whose subRankName is null.
        // Remaining is 0 and no badge can be opened there, even at 100000.
        Assert.Equal(next, r.GetNextRank().subRankName);
        Assert.Equal(remaining, r.Remaining4NextLevel(value));
        Assert.Equal(next != null, r.CanOpenABadge(100000));
    }

    [Fact]
    public void AiRanksGiveGoldSilverAndBronzeSharesInEachBatch()
    {
        Game.Start();
        // Integer division by 6 groups rank ids into bands. Expected order per 100 calls: 4 in
        // band 2, then 15 in band 1, then 81 in band 0.
        int[] tiers = Enumerable.Repeat(2, 4).Concat(Enumerable.Repeat(1, 15)).Concat(Enumerable.Repeat(0, 81)).ToArray();
        for (int batch = 0; batch < 2; batch++)
        {
            // The second batch must repeat the same order, so the pattern restarts every 100
            // calls.
            Assert.Equal(tiers, Enumerable.Range(0, 100).Select(_ => RankingManager.Instance.GetRankID4Ai(100) / 6));
        }
    }

    [Fact]
    public void SkinsAreDrawnByTheirOddsAndTheSelectedOneFallsBack()
    {
        Game.Start();
        SkinStoreManager s = SkinStoreManager.Instance;
        // A fixed seed makes the 4000 draws repeatable. Index 0 must come up about a quarter of
        // the time and index 5 roughly a tenth.
        Random.InitState(7);
        List<int> drawn = Enumerable.Range(0, 4000).Select(_ => s.GetRandomSkinIndex()).ToList();
        Assert.InRange(drawn.Count(i => i == 0), 900, 1100);
        Assert.InRange(drawn.Count(i => i == 5), 330, 450);
        Assert.All(drawn, i => Assert.InRange(i, 0, 5));
        // The sprite-name prefix before '_' identifies each set. Index 0 has three variants (a, b,
        // c), and all eight appear within 300 draws.
        IEnumerable<string> sets = Enumerable.Range(0, 300).Select(_ => s.GetRandomSkin().sprites[0].name.Split('_')[0]).Distinct().OrderBy(n => n);
        Assert.Equal(new[] { "Skin0a", "Skin0b", "Skin0c", "Skin1", "Skin2", "Skin3", "Skin4", "Skin5" }, sets);

        s.SelectedSkinIndex = 4;
        // Skin 4 is chosen while not opened, so starting a match falls back to skin 0 and resets
        // the saved index.
        Game.StartMatch();
        Assert.Equal("Skin0_0", GameManager.Instance.playerCharacter.CharacterParts[0].sprite.name);
        Assert.Equal(0, s.SelectedSkinIndex);
    }

    [Theory]
    [InlineData(2, false, 2)]
    [InlineData(4, true, 4)]
    [InlineData(6, true, 0)]
    public void SelectedSkinIsKeptOnlyWhenItExistsAndIsOpen(int index, bool open, int kept)
    {
        Game.Start();
        SkinStoreManager s = SkinStoreManager.Instance;
        s.SkinStore.skins[4].Opened = open;
        s.SelectedSkinIndex = index;
        // GetSelectedSkin is private and is reached through reflection. Index 2 is kept, 4 is kept
        // only when opened, and 6 is out of range and falls back to 0.
        SkinSprites skin = (SkinSprites)typeof(SkinStoreManager).GetMethod("GetSelectedSkin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, null);
        Assert.Equal("Skin" + kept + "_0", skin.sprites[0].name);
        Assert.Equal(kept, s.SelectedSkinIndex);
    }

    [Fact]
    public void SkinMenuFlagIsSavedForThisVersionOnlyWhileTheSkinsScreenIsOpen()
    {
        Game.Start();
        Game.Do("pause");
        Assert.False(SkinStoreManager.SkinMenuCheck);
        Game.Do("click SkinsButton");
        Game.Do("resume");
        Assert.False(SkinStoreManager.SkinMenuCheck);
        Game.Do("pause");
        // After the skins screen was opened, pausing stores 1 under a key suffixed with the app
        // version. The static flag still reads false during that run.
        Assert.Equal(1, PlayerPrefs.GetInt("SkinMenuCheck_" + Application.version));

        Game.Start();
        Game.Restart();
        Assert.False(SkinStoreManager.SkinMenuCheck);
        Game.Do("click SkinsButton");
        Game.Restart();
        // After a fresh start the flag reads false. Once the skins screen has been opened, the
        // next restart reads true.
        Assert.True(SkinStoreManager.SkinMenuCheck);
    }
}
