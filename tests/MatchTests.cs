/*
 * Plays whole matches through the Game helpers and checks what the scene shows at each stage.
 * Covered are the loading screen, map layout and bunny spawning, joystick movement, power-ups, the
 * closing border, and the defeat and victory boards with the return to the menu. Each test starts
 * on fresh prefs and steps frames with "wait" commands. The checks read children lists,
 * GameManager, ScoreManager and AdManager's private gamePlaying flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MatchTests
{
    private static Character Player => GameManager.Instance.playerCharacter;

    // AdManager's own record of OnGameStart / OnGameEnd.
    private static bool AdSeesMatch => (bool)typeof(AdManager).GetField("gamePlaying", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdManager.Instance);

    /// <summary>
    /// Only children whose own active flag is set; a child that is active but under an inactive
    /// parent still counts.
    /// </summary>
    private static List<Transform> Shown(string name) => Game.Find<Transform>(name).Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();

    /// <summary>
    /// The first line of the screen dump names the open screen, e.g. "screen: Game".
    /// </summary>
    private static string Open() => Game.Do("screen").Split('\n')[0];

    [Fact]
    public void PlayOpensTheLoadingScreenWithOnlyItsContainer()
    {
        Game.Start();
        // Reseeding after Start, so what the click sets off draws from a known random stream.
        UnityEngine.Random.InitState(1);
        Assert.Null(Game.Do("click PlayButton"));

        Assert.Equal("screen: Loading", Game.Do("screen"));
        Assert.True(Game.Find<LoadingScreen>("LoadingScreen").gameObject.activeSelf);
        // The loading screen object is active but none of its children are.
        Assert.Empty(Shown("LoadingScreen"));
        Assert.False(GameManager.Instance.isGameStarted);
    }

    [Fact]
    public void MatchStartLaysOutTheMapPlacesThePlayerAndSpawnsBunniesOffCamera()
    {
        // A camera size of 30 gives the spawn check below a known view to stay out of.
        Game.Start(overrides: "{\"initialCameraSize\":30}");
        SkinStoreManager.Instance.SelectedSkinIndex = 2;
        UnityEngine.Random.InitState(1);
        int starts = 0;
        GameManager.OnGameStart += () => starts++;
        Game.Do("click PlayButton");
        Game.WaitFor(() => GameManager.Instance.isGameStarted);

        Transform cam = Camera.main.transform;
        HashSet<Transform> seen = new HashSet<Transform>();
        // Steps one frame per loop until every bunny has been seen once, up to BunnyCount.
        for (int frame = 0; seen.Count < Values.Instance.BunnyCount; frame++, Engine.Step())
        {
            List<Transform> fresh = Shown("BunnyManager").Where(seen.Add).ToList();
            // At most one new bunny appears per frame, and all of them within 30 frames.
            Assert.True(fresh.Count <= 1 && frame < 30);
            // Each new bunny is outside the view: with size 30 and a 1080 by 1920 view the half
            // width is 30 * 1080 / 1920 = 16.875 and the half height 30, so at least one of those
            // bounds must be exceeded.
            Assert.All(fresh, b => Assert.True(Mathf.Abs(b.position.x - cam.position.x) > 30 * 1080 / 1920f || Mathf.Abs(b.position.y - cam.position.y) > 30));
        }
        Assert.Equal(Values.Instance.BunnyCount, BunnyManager.Instance.bunnyCountOnField);

        // container, placing radius, layers it keeps clear of (of its own and earlier kinds)
        int T = 1 << GameLayers.Tree.Value, W = 1 << GameLayers.Wall.Value, B = 1 << GameLayers.Box.Value, X = 1 << GameLayers.Weapon.Value;
        // Kinds are listed in placing order, so an index compare later tells whether another
        // object is of the same or an earlier kind.
        var kinds = new[] { ("TreeContainer", 6f, T), ("WallContainer", 2f, W), ("TentContainer", 12f, W | T), ("PowerUpPool", 4f, B | W | T),
            ("BoxContainer", 4f, B | W), ("MeleeWeaponContainer", 3f, B | X | W), ("RangeWeaponContainer", 3f, B | X | W) };
        // Easter-prefixed children are skipped, so only the ordinary layout is counted.
        var placed = kinds.SelectMany((k, i) => Shown(k.Item1).Where(t => !t.name.StartsWith("Easter")).Select(t => (i, t))).ToList();
        // 12 trees, 10 walls, 3 tents, 3 power-ups, 4 boxes, 3 melee and 8 ranged weapons: 43
        // objects.
        Assert.Equal(12 + 10 + 3 + 3 + 4 + 3 + 8, placed.Count);
        // Every object lies within 42 units of the origin on both axes.
        Assert.All(placed, p => Assert.True(Mathf.Abs(p.t.position.x) <= 42 && Mathf.Abs(p.t.position.y) <= 42, p.t.name));
        foreach (var a in placed)
        {
            // For a tent (radius 12, mask Wall | Tree) the check covers only walls and trees of
            // its own or earlier kinds. Any such tree must then be at least 12 plus that tree's
            // collider radius away.
            Assert.All(placed.Where(b => b.t != a.t && b.i <= a.i && (kinds[a.i].Item3 & 1 << b.t.gameObject.layer) != 0),
                b => Assert.True(Vector2.Distance(a.t.position, b.t.position) >= kinds[a.i].Item2 + b.t.GetComponent<CircleCollider2D>().radius, a.t.name + " near " + b.t.name));
        }

        Assert.True(Mathf.Abs(Player.position.x) <= 42 && Mathf.Abs(Player.position.y) <= 42);
        // Skin index 2 gives the six parts the sprites Skin2_0 to Skin2_5 in order.
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "Skin2_" + i), Player.CharacterParts.Select(s => s.sprite.name));
        Assert.Equal(MeleeWeaponType.BareHand, Player.meleeWeaponHolder.Data.type);
        Assert.Equal("screen: Game", Open());
        Assert.Equal(1, starts);
        Assert.True(AdSeesMatch);
    }

    [Fact]
    public void JoystickFieldDragMovesThePlayerWhileHeld()
    {
        Game.Start();
        Game.StartMatch();
        AnalogController stick = Game.Find<AnalogController>("Joystick");
        Vector3 from = Player.position;

        // A drag of 100 straight up from the origin takes hold of the stick.
        Assert.Null(Game.Do("drag JoystickField 0 100"));
        Assert.True(stick.analogData.isActive);
        Vector2 start = stick.analogData.startPosition;
        Game.Do("wait 0.5");
        // Half a second of holding moves the player 3 to 5 units up with x unchanged to three
        // decimals.
        Assert.InRange(Player.position.y - from.y, 3, 5);
        Assert.Equal(from.x, Player.position.x, 3);
        // a second touch while it is held does not take it over
        Game.Find<AnalogField>("JoystickField").OnPointerEnter(new PointerEventData(null) { position = Vector2.zero });
        Assert.Equal(start, stick.analogData.startPosition);

        // Releasing frees the stick, and the player then stays exactly where it stopped.
        Assert.Null(Game.Do("release"));
        Assert.False(stick.analogData.isActive);
        Vector3 stop = Player.position;
        Game.Do("wait 0.5");
        Assert.Equal(stop, Player.position);
    }

    [Fact]
    public void StrongerStartShowsEachPowerUpWithItsCountAndANormalStartHidesThem()
    {
        Game.Start();
        // Seed 2 makes the stronger start hand out counts of 1 and 2, as asserted below.
        UnityEngine.Random.InitState(2);
        Game.Find<MenuScreen>("MenuScreen").StartStronger();
        Game.WaitFor(() => GameManager.Instance.isGameStarted);

        PowerUpItem[] items = GameManager.Instance.powerUpItems;
        Assert.Equal(new[] { 1, 2 }, items.Select(i => i.Count).Where(n => n > 0).OrderBy(n => n));
        string screen = Game.Do("screen");
        Assert.All(items, i =>
        {
            // Each item is shown only with a count above 0, and its text and screen line
            // "<type>Count: n" appear only for counts above 1.
            Assert.Equal(i.Count > 0, i.gameObject.activeInHierarchy);
            Assert.Equal(i.Count > 1 ? i.Count.ToString() : "", i.countText.text);
            Assert.Equal(i.Count > 1, screen.Contains("\n" + i.PowerUpType + "Count: " + i.Count));
        });

        // Dying and closing the result leads to a normal start, which must leave no power-up
        // showing.
        Player.GetHit(1000);
        Game.Do("wait 0.1");
        Assert.Null(Game.Do("click CloseButton"));
        Game.StartMatch();
        Assert.Empty(Shown("PowerUps"));
    }

    [Fact]
    public void ClosingBorderShrinksAsSetAndHurtsThoseOutside()
    {
        // One-second waits, a minimum size of 10 and 50 damage outside, so the border's stages fit
        // in a few seconds of waiting.
        Game.Start(overrides: "{\"shrinkWaitTime\":1,\"shrinkTime\":1,\"shrinkDuration\":2,\"minShrinkSize\":10,\"outsideDamage\":50}");
        Game.StartMatch();
        // At x 20 the player is inside a border of 30 but outside one of 10.
        Player.position = new Vector3(20, 0, 0);
        Mesh mesh = Game.Find<MeshFilter>("ClosingArea").mesh;
        // vertex 19 is the inner square's corner (h, h)
        Game.Do("wait 0.9");
        // Still unshrunk at 0.9 s: the corner sits at 50.
        Assert.Equal(new Vector3(50, 50, 0), mesh.vertices[19]);
        Game.Do("wait 1.2");
        // By 2.1 s the corner is at 30 and it holds there at 2.9 s, with the player unhurt.
        Assert.Equal(30, mesh.vertices[19].x, 0);
        Game.Do("wait 0.8");
        Assert.Equal(30, mesh.vertices[19].x, 0);
        Assert.Equal(100, Player.Health);
        Game.Do("wait 1.1");
        // By 4.0 s the opposite corner is at (-10, -10), the minimum size, and the player, now
        // outside, has lost 50 health.
        Assert.Equal(new Vector3(-10, -10, 0), mesh.vertices[16]);
        Assert.Equal(50, Player.Health);
        // The four inner square vertices are fully transparent and all others have alpha 128.
        Assert.All(mesh.colors32.Select((c, i) => (c, i)), v => Assert.Equal(v.i >= 16 && v.i < 20 ? 0 : 128, v.c.a));

        Game.Do("wait 1.2");
        Assert.False(Player.IsAlive);
        Assert.Equal("screen: Result", Open());
        // The player's rank is one behind every character still alive.
        Assert.Equal(1 + Character.AliveCharacters.Count, ScoreManager.LastRank);
    }

    [Theory]
    [InlineData(1, "SecondIcon")]
    [InlineData(2, "ThirdIcon")]
    [InlineData(9, "DefeatIcon")]
    public void PlayerDeathShowsTheDefeatBoardAndATapGoesBackToTheMenu(int left, string icon)
    {
        Game.Start();
        Game.StartMatch();
        Game.WaitFor(() => BunnyManager.Instance.bunnyCountOnField == 10);
        Game.Do("wait 2");
        // The first `left` bunnies are spared and the rest are killed by the player.
        foreach (Bunny b in Shown("BunnyManager").Skip(left).Select(t => t.GetComponent<Bunny>()))
        {
            b.GetHit(1000, Player);
        }
        Player.GetHit(1000);
        Game.Do("wait 0.1");

        Assert.Equal("screen: Result", Open());
        // For left 2: rank 3, 8 kills, 2 seconds survived, and the ThirdIcon shown; left 9 gives
        // rank 10 and the DefeatIcon.
        Assert.Equal((left + 1, 10 - left, 2), (ScoreManager.LastRank, ScoreManager.LastKill, ScoreManager.LastSurviveTime));
        Assert.Contains("DefeatRank: #" + (left + 1), Game.Do("screen"));
        Assert.Equal(new[] { "ResultBackground", "CloseButton", "DefeatBoard", icon }, Shown("ResultScreen").Select(t => t.name));
        // The ad manager's own flag shows it heard that the match ended.
        Assert.False(AdSeesMatch);

        Assert.Null(Game.Do("click ResultBackground"));
        Assert.Equal("screen: Menu", Open());
        // Going back to the menu removes every bunny and resets the field count to 0.
        Assert.Empty(Shown("BunnyManager"));
        Assert.Equal(0, BunnyManager.Instance.bunnyCountOnField);
    }

    [Fact]
    public void LastAliveWinsWithConfettiAndOnlyCloseLeavesResettingIt()
    {
        Game.Start();
        Game.StartMatch();
        Game.WaitFor(() => BunnyManager.Instance.bunnyCountOnField == 10);
        Game.Do("wait 3");
        foreach (Bunny b in Shown("BunnyManager").Select(t => t.GetComponent<Bunny>()))
        {
            b.GetHit(1000, Player);
        }
        Game.Do("wait 0.1");

        Assert.Equal("screen: Result", Open());
        // All ten killed after 3 seconds: rank 1, 10 kills, 3 seconds survived.
        Assert.Equal((1, 10, 3), (ScoreManager.LastRank, ScoreManager.LastKill, ScoreManager.LastSurviveTime));
        Assert.Contains("VictoryLastKill: 10", Game.Do("screen"));
        Assert.Equal(new[] { "ResultBackground", "CloseButton", "VictoryBoard", "VictoryIcon" }, Shown("ResultScreen").Select(t => t.name));
        Assert.Equal(new[] { "VictoryLastKill", "LastVictoryTime", "VictoryStarCount", "VictoryAnim" }, Shown("VictoryBoard").Select(t => t.name));
        GameObject confetti = GameManager.Instance.confetti;
        Assert.True(confetti.activeSelf);

        Assert.Null(Game.Do("click ResultBackground"));
        // On the victory board a background tap does not leave; only CloseButton does, and it
        // turns the confetti and VictoryAnim off.
        Assert.Equal("screen: Result", Open());
        Assert.Null(Game.Do("click CloseButton"));
        Assert.Equal("screen: Menu", Open());
        Assert.False(confetti.activeSelf);
        Assert.False(Game.Find<Animator>("VictoryAnim").gameObject.activeSelf);

        // The screen is reused: a defeat after the win hides the win's star count.
        Game.StartMatch();
        Player.GetHit(1000);
        Game.Do("wait 0.1");
        // The result screen is reused, so the defeat must hide the star count left from the win.
        Assert.False(Game.Find<Transform>("VictoryStarCount").gameObject.activeSelf);
    }

    [Fact]
    public void NoWinBeforeEveryBunnyIsOutAndLeavingStopsTheSpawnerForAFreshMatch()
    {
        // a view over the whole map leaves no spot to spawn a bunny on
        Game.Start(overrides: "{\"initialCameraSize\":200}");
        Game.StartMatch();
        Game.Do("wait 1");
        // With no bunnies spawned the match goes on rather than counting as won.
        Assert.Equal((0, "screen: Game"), (BunnyManager.Instance.bunnyCountOnField, Open()));
        Player.meleeWeaponHolder.SetWeapon(GameManager.Instance.GetMeleeWeapon(MeleeWeaponType.Axe));
        Player.GetHit(1000);
        Game.Do("wait 0.1");
        Assert.Null(Game.Do("click CloseButton"));
        // A small view now would let bunnies spawn, so 0 after a second shows the spawner stopped
        // when the match was left.
        JsonUtility.FromJsonOverwrite("{\"initialCameraSize\":10}", Values.Instance);
        Game.Do("wait 1");
        Assert.Equal(0, BunnyManager.Instance.bunnyCountOnField);

        Game.StartMatch("PlaySmallButton");
        // The new match restores health 100, no kills and bare hands, although the axe was held
        // when the player died.
        Assert.True(Player.IsAlive && Player.Health == 100 && Player.KillCount == 0);
        Assert.Equal(MeleeWeaponType.BareHand, Player.meleeWeaponHolder.Data.type);
        Game.WaitFor(() => BunnyManager.Instance.bunnyCountOnField == 10);
        foreach (Bunny b in Shown("BunnyManager").Select(t => t.GetComponent<Bunny>()))
        {
            // Bunnies killed with no attacker win the match for the player but add no kills.
            b.GetHit(1000);
        }
        Game.Do("wait 0.1");
        Assert.Equal("screen: Result", Open());
        Assert.Equal((1, 0), (ScoreManager.LastRank, ScoreManager.LastKill));
    }
}
