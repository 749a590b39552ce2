/*
 * Builds the whole game scene in code under one inactive "Scene" root. Build first clears static
 * delegate fields, then loads Values from json and adds the service managers, camera, player,
 * pools, map templates, the GameManager with its weapon tables, the UI screens and the screenshot
 * capture. Template objects sit under Engine.PrefabRoot through the prefabs field, which keeps
 * Host.Find from reporting them. Small helpers create objects with the shared blank sprite, and
 * Set writes fields by reflection, including private ones. All wiring finishes before the root is
 * activated at the end, so components first wake with every reference already set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalraVo;
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.IAP;
using DalraVo.Ranking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene as the engine would load it: every component wired as the Inspector would wire it,
/// blank placeholder art, Values' settings from a json file. Built under an inactive root, then woken.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Shared 4x4 placeholder sprite. It is created at the start of Build, before any helper uses
    /// it.
    /// </summary>
    private static Sprite blank;
    /// <summary>
    /// Parent of every template made by Obstacle, Body, Gun and IdleWeapon, and of the Bunny and
    /// DeathIcon.
    /// </summary>
    private static Transform prefabs;

    public static void Build(string valuesPath)
    {
        Engine.Reset();
        // A new scene starts as a new process would: no handler of an earlier scene stays on a static event.
        foreach (Type t in typeof(Values).Assembly.GetTypes().Concat(typeof(AnalyticManager).Assembly.GetTypes())
            .Where(t => !t.ContainsGenericParameters && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine"))))
        {
            // Only writable static delegate fields (events included) are nulled, and readonly ones
            // are left alone. Open generic types and UnityEngine namespaces were filtered out
            // above.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                f.SetValue(null, null);
            }
        }
        // Matches the CanvasScaler reference resolution set below, 1080x1920.
        UnityEngine.Screen.SetResolution(1080, 1920, true);
        blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        prefabs = Engine.PrefabRoot.transform;
        GameObject root = new GameObject("Scene");
        // The root is made inactive before anything is added, so every child is inactive in the
        // hierarchy and no component wakes until it is activated.
        root.SetActive(false);
        Transform r = root.transform;

        Values values = Make("Values", r).AddComponent<Values>();
        // Only fields named in the json are overwritten, and the rest keep their defaults. A
        // missing file makes ReadAllText throw.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(valuesPath), values);
        Canvas canvas = Make("Canvas", r, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).GetComponent<Canvas>();
        Transform ui = canvas.transform;
        CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1080, 1920);
        values.canvasScaler = scaler;
        values.uiCanvasRect = (RectTransform)ui;

        ClownEvents events = Make("ClownEvents", r).AddComponent<ClownEvents>();
        Set(events, "url", new Uri(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(valuesPath)), "sheet.json")).AbsoluteUri);
        Make("Store", r).AddComponent<IAPStoreManager>();
        Make("Social", r).AddComponent<SocialPlatformsManager>();
        Make("Currency", r).AddComponent<CurrencyManager>();
        BuildMeta(r);

        Camera camera = Make("Main Camera", r, typeof(Camera), typeof(FollowingCamera)).GetComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        ClosingArea area = Make("ClosingArea", r).AddComponent<ClosingArea>();
        area.sortingLayerName = "Default";
        area.sortingOrder = 10;

        // The player lives in the scene root, not among templates, and gets its own trigger circle
        // besides the HitBox child.
        Character player = BuildCharacter<Character>("Player", r);
        player.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        BuildPools(r);
        BuildMap(r);

        GameManager game = Make("GameManager", r).AddComponent<GameManager>();
        game.playerCharacter = player;
        game.closingArea = area;
        game.confetti = Make("Confetti", r);
        game.confetti.SetActive(false);
        // The arguments are width, height, cool-down and damage. Stick, for example, is 2 by 1
        // with cool-down 0.6 and 15 damage.
        Set(game, "meleeWeapons", new[]
        {
            Melee(MeleeWeaponType.BareHand, 1, 1, 0.5f, 10), Melee(MeleeWeaponType.Stick, 2, 1, 0.6f, 15),
            Melee(MeleeWeaponType.Knife, 1.5f, 0.6f, 0.4f, 20), Melee(MeleeWeaponType.Sword, 3, 1, 0.7f, 30),
            Melee(MeleeWeaponType.Axe, 2.5f, 1.5f, 0.9f, 40)
        });
        // The arguments are cool-down, ammo, damage, range, minimum-damage range and percentage.
        // Laser is 1, 20, 60, 20, 0 and 40.
        Set(game, "rangeWeapons", new[]
        {
            Range(RangeWeaponType.Laser, 1f, 20, 60, 20, 0, 40), Range(RangeWeaponType.Flame, 0.1f, 100, 5, 6, 3, 50),
            Range(RangeWeaponType.MiniGun, 0.15f, 60, 20, 15, 8, 50), Range(RangeWeaponType.ShotGun, 0.8f, 12, 50, 10, 5, 50),
            Range(RangeWeaponType.Triple, 0.5f, 20, 30, 18, 9, 50)
        });

        BuildScreens(ui, game);
        BuildCapture(r, ui);
        // The whole scene wakes here at once, with all references wired.
        root.SetActive(true);
    }

    private static void BuildMeta(Transform r)
    {
        SkinStore store = ScriptableObject.CreateInstance<SkinStore>();
        // Six skins, of which indices 0 to 2 are open by default. Only Skin0 gets three
        // alternative sprite sets, and the others get an empty array.
        for (int i = 0; i < 6; i++)
        {
            Skin skin = new Skin { name = "Skin" + i };
            Set(skin, "skinSprites", Sprites("Skin" + i));
            Set(skin, "openedByDefault", i < 3);
            skin.multipleSkinSprites = i == 0 ? new[] { Sprites("Skin0a"), Sprites("Skin0b"), Sprites("Skin0c") } : new SkinSprites[0];
            store.skins.Add(skin);
        }
        Set(Make("SkinStoreManager", r).AddComponent<SkinStoreManager>(), "skinStore", store);

        RankingData ranking = ScriptableObject.CreateInstance<RankingData>();
        // Three leagues of six sub-ranks make the 18 ranks. The id is league*6+sub-rank, and
        // reachPoint is 10+50*id: Silver 2 is id 7 at 360 points, and Gold 6 is id 17 at 860,
        // below the total of 900.
        ranking.RankCount = 18;
        ranking.TotalPoint = 900;
        // The unranked level sits at id -1 and 0 points, below every league.
        ranking.ZeroRank = new SubRank { subRankId = -1, reachPoint = 0, subRankName = "Unranked" };
        string[] leagues = { "Bronze", "Silver", "Gold" };
        for (int l = 0; l < 3; l++)
        {
            Rank rank = new Rank { subRanks = new SubRank[6] };
            for (int s = 0; s < 6; s++)
            {
                int id = l * 6 + s;
                rank.subRanks[s] = new SubRank { subRankId = id, reachPoint = 10 + id * 50, subRankName = leagues[l] + " " + (s + 1) };
            }
            ranking.Ranking.Add(rank);
        }
        Make("RankingManager", r).AddComponent<RankingManager>().LevellingData = ranking;

        AchievementDataStore achievements = ScriptableObject.CreateInstance<AchievementDataStore>();
        achievements.Achievements = new List<AchievementData>();
        foreach (int target in new[] { 1, 5 })
        {
            AchievementData data = ScriptableObject.CreateInstance<AchievementData>();
            // Fields are filled by their serialized names through JsonUtility. Targets 1 and 5
            // give rewards of 10 and 50.
            JsonUtility.FromJsonOverwrite("{\"displayName\":\"Egg Hunter " + target + "\",\"id\":\"easter" + target + "\",\"type\":"
                + (int)AchievementType.PlayEasterEvent + ",\"description\":\"Play the event " + target + " times\",\"targetPoint\":"
                + target + ",\"reward\":" + target * 10 + ",\"largerIsBetter\":true}", data);
            achievements.Achievements.Add(data);
        }
        Set(Make("AchievementSystem", r).AddComponent<AchievementSystem>(), "achievementDataStore", achievements);
    }

    private static T BuildCharacter<T>(string name, Transform parent) where T : Character
    {
        GameObject g = Make(name, parent);
        Rigidbody2D body = g.AddComponent<Rigidbody2D>();
        // Visual holds the sprite parts, and the two hands hang under it.
        Transform visual = Make("Visual", g.transform).transform;
        Transform left = Make("HandL", visual).transform;
        Transform right = Make("HandR", visual).transform;
        SpriteRenderer[] parts = new SpriteRenderer[6];
        string[] names = { "Hand0", "Hand1", "Hand2", "Body", "Head", "Hat" };
        for (int i = 0; i < 6; i++)
        {
            // Index 0 and 1 go under HandL, 2 under HandR, and Body, Head and Hat under Visual, so
            // CharacterParts follows the names array order.
            parts[i] = Make(names[i], i < 2 ? left : i == 2 ? right : visual).AddComponent<SpriteRenderer>();
            parts[i].sprite = blank;
        }
        GameObject hit = Make("HitBox", g.transform);
        // A separate child on the HitBox layer carries the radius-1 hit circle.
        hit.layer = GameLayers.HitBox.Value;
        hit.AddComponent<CircleCollider2D>().radius = 1;
        hit.AddComponent<HitBox>();

        MeleeWeaponHolder melee = Make("MeleeWeaponHolder", g.transform).AddComponent<MeleeWeaponHolder>();
        melee.weaponSprite = Make("MeleeWeapon", melee.transform).AddComponent<SpriteRenderer>();
        melee.animator = melee.gameObject.AddComponent<Animator>();
        // A 0.3-long Attack clip fires GiveDamage halfway, at 0.15.
        melee.animator.SetClip("Attack", 0.3f, new AnimationEvent { functionName = "GiveDamage", time = 0.15f });
        // weaponCollider is set through Set, which also reaches non-public fields.
        Set(melee, "weaponCollider", melee.gameObject.AddComponent<BoxCollider2D>());
        WeaponHolder range = Make("RangeWeaponHolder", g.transform).AddComponent<WeaponHolder>();
        range.weaponSprite = Make("RangeWeapon", range.transform).AddComponent<SpriteRenderer>();

        // The character component is added after all its parts exist, and its references are
        // filled right after.
        T character = g.AddComponent<T>();
        character.rigidbody = body;
        character.CharacterParts = parts;
        character.meleeWeaponHolder = melee;
        character.rangeWeaponHolder = range;
        return character;
    }

    private static void BuildPools(Transform r)
    {
        // The Bunny is a deactivated template under prefabs that BunnyManager clones.
        Bunny bunny = BuildCharacter<Bunny>("Bunny", prefabs);
        bunny.perception = bunny.gameObject.AddComponent<BunnyPerception>();
        bunny.TargetPoint = Make("TargetPoint", bunny.transform).AddComponent<SpriteRenderer>();
        bunny.gameObject.SetActive(false);
        Make("BunnyManager", r).AddComponent<BunnyManager>().prefab = bunny;

        // Body gives a Rigidbody2D with a trigger circle of the given radius.
        Bullet bullet = Body("Bullet", 0.2f).AddComponent<Bullet>();
        Make("BulletPool", r).AddComponent<BulletPool>().prefab = bullet;
        GameObject beam = Body("LaserBeam", 0.3f);
        beam.AddComponent<SpriteRenderer>().sprite = blank;
        // The trail material uses the shader looked up by name, Sprites/Default.
        beam.AddComponent<TrailRenderer>().material = new Material(Shader.Find("Sprites/Default"));
        Make("LaserBeamPool", r).AddComponent<LaserBeamPool>().prefab = beam.AddComponent<LaserBeam>();
        // Gun speeds are Laser 20, MiniGun 30, ShotGun 25 and Triple 25. No pool is made for
        // Flame.
        Make("LaserPool", r).AddComponent<LaserPool>().prefab = Gun<Laser>(20);
        Make("MiniGunPool", r).AddComponent<MiniGunPool>().prefab = Gun<MiniGun>(30);
        Make("ShotGunPool", r).AddComponent<ShotGunPool>().prefab = Gun<ShotGun>(25);
        Make("TriplePool", r).AddComponent<TriplePool>().prefab = Gun<Triple>(25);
        Make("DeathIconPool", r).AddComponent<DeathIconPool>().prefab = Make("DeathIcon", prefabs, typeof(SpriteRenderer)).transform;
        // Power-up boxes share the Box layer with a radius-1 circle.
        Make("PowerUpPool", r).AddComponent<PowerUpPool>().prefab = Obstacle("PowerUpBox", GameLayers.Box.Value, 1);
    }

    private static void BuildMap(Transform r)
    {
        GameObject g = Make("MapGenerator", r);
        MapGenerator map = g.AddComponent<MapGenerator>();
        map.mapGround = Make("Ground", g.transform).AddComponent<SpriteRenderer>();
        // Index 0 is the normal ground and 1 the Easter ground.
        map.grounds = new[] { Art("Ground"), Art("EasterGround") };
        map.TreeContainer = Make("TreeContainer", r).transform;
        map.WallContainer = Make("WallContainer", r).transform;
        map.BoxContainer = Make("BoxContainer", r).transform;
        map.EggContainer = Make("EggContainer", r).transform;
        map.TentContainer = Make("TentContainer", r).transform;
        map.MeleeWeaponContainer = Make("MeleeWeaponContainer", r).transform;
        map.RangeWeaponContainer = Make("RangeWeaponContainer", r).transform;
        // Layer numbers are read once and reused for all obstacles below.
        int tree = GameLayers.Tree.Value, wall = GameLayers.Wall.Value, box = GameLayers.Box.Value;
        map.treeOnePrefab = Obstacle("BlueTree", tree, 1.5f);
        map.treeTwoPrefab = Obstacle("GreenTree", tree, 1.5f);
        map.treeThreePrefab = Obstacle("YellowTree", tree, 1.5f);
        map.treeFourPrefab = Obstacle("DarkGreenTree", tree, 1.5f);
        // The small Easter trees get radius 1, and the others 1.5.
        map.easterTreePrefabs = new[] { Obstacle("EasterBlueTree", tree, 1.5f), Obstacle("EasterBlueSmallTree", tree, 1),
            Obstacle("EasterPurpleTree", tree, 1.5f), Obstacle("EasterYellowTree", tree, 1.5f), Obstacle("EasterYellowSmallTree", tree, 1) };
        map.easterWallPrefabs = new[] { Obstacle("EasterFlower", wall, 1), Obstacle("EasterBunnyStatue", wall, 1.5f),
            Obstacle("EasterEggStatue", wall, 1.5f), Obstacle("EasterWell", wall, 1.5f) };
        map.easterEggPrefab = Obstacle("EasterEgg", box, 0.5f);
        map.goldenEggPrefab = Obstacle("GoldenEgg", box, 0.5f);
        map.eggsVisuals = new[] { Art("EggBlue"), Art("EggPink"), Art("EggYellow") };
        map.rockPrefab = Obstacle("Rock", wall, 1);
        map.campFirePrefab = Obstacle("CampFire", wall, 1);
        map.wallPrefab = Obstacle("Wall", wall, 1.5f);
        map.wall1Prefab = Obstacle("Wall1", wall, 1.5f);
        map.wall2Prefab = Obstacle("Wall2", wall, 1.5f);
        map.wall3Prefab = Obstacle("Wall3", wall, 1.5f);
        map.wall4Prefab = Obstacle("Wall4", wall, 1.5f);
        map.blueTentPrefab = Obstacle("BlueTent", wall, 2);
        map.greenTentPrefab = Obstacle("GreenTent", wall, 2);
        map.redTentPrefab = Obstacle("RedTent", wall, 2);
        map.ammoBoxPrefab = Obstacle("AmmoBox", box, 1);
        map.healthBoxPrefab = Obstacle("HealthBox", box, 1);
        map.idleMeleeWeaponPrefab = IdleWeapon<IdleMeleeWeapon>("IdleMeleeWeapon");
        map.idleRangeWeaponPrefab = IdleWeapon<IdleRangeWeapon>("IdleRangeWeapon");
        // The order is Laser, Flame, MiniGun, ShotGun, Triple, the same order as the range weapon
        // table in Build.
        map.idleRangeWeaponPrefab.sprites = new[] { Art("Laser"), Art("Flame"), Art("MiniGun"), Art("ShotGun"), Art("Triple") };
    }

    private static void BuildScreens(Transform ui, GameManager game)
    {
        UIScreenController controller = Make("UIScreenController", ui).AddComponent<UIScreenController>();

        // The first screen is not made through Screen, so it stays out of controller.screens and
        // is referenced only as firstScreen.
        FirstScreen first = Make("FirstScreen", ui).AddComponent<FirstScreen>();
        first.ScreenContainer = (RectTransform)Make("ScreenContainer", first.transform, typeof(RectTransform)).transform;
        first.playButton = Button("FirstPlayButton", first.ScreenContainer);
        first.gameObject.SetActive(false);
        controller.firstScreen = first;

        MenuScreen menu = Screen<MenuScreen>("MenuScreen", UIScreenType.Menu, ui, controller);
        menu.canvasGroup = menu.gameObject.AddComponent<CanvasGroup>();
        Transform m = menu.ScreenContainer = (RectTransform)Make("ScreenContainer", menu.transform, typeof(RectTransform)).transform;
        // The game name label shows Application.productName.
        menu.GameName = Label("GameName", m, Application.productName).gameObject;
        menu.PlayButtonNormal = Make("PlayButtonNormal", m);
        menu.playButton = Button("PlayButton", menu.PlayButtonNormal.transform);
        menu.playSmallButton = Button("PlaySmallButton", m);
        menu.PlayButtonMultiple = Button("PlayButtonMultiple", m).gameObject;
        menu.nameField = Make("NameField", m).AddComponent<InputField>();
        menu.skinsButton = Button("SkinsButton", m);
        menu.achievementButton = Button("AchievementButton", m);
        menu.achievementNotifyHover = Make("AchievementNotifyHover", menu.achievementButton.transform);
        menu.achievementNotifyIconImage = Make("AchievementNotifyIcon", menu.achievementButton.transform).AddComponent<Image>();
        menu.achievementNotifyIcon = Art("AchievementNotify");
        menu.badgeNotifyIcon = Art("BadgeNotify");
        menu.LeaderboardButton = Button("LeaderboardButton", m);
        menu.ShareButton = Button("ShareButton", m);
        menu.TutorialHolder = Make("TutorialHolder", m);
        menu.TutorialBigButton = Button("TutorialButton", menu.TutorialHolder.transform);
        menu.TutorialSmallButton = Button("TutorialSmallButton", menu.TutorialHolder.transform);
        menu.RateButton = Button("RateButton", m);
        menu.CrossPromo = Make("CrossPromo", m);
        menu.SocialMediaButtons = Make("SocialMediaButtons", m);
        menu.CurrencyPanel = Button("CurrencyPanel", m);
        // The CurrencyPanel component sits on the button's own object, with its two labels as
        // children.
        CurrencyPanel panel = menu.CurrencyPanel.gameObject.AddComponent<CurrencyPanel>();
        panel.currencyCountText = Label("CurrencyCount", panel.transform);
        panel.currencyTypeText = Label("CurrencyType", panel.transform);
        menu.EventButton = Button("EventButton", m);
        menu.eventTimeRemaining = Label("EventTimeRemaining", menu.EventButton.transform);
        menu.LoadingBackground = Make("LoadingBackground", m).AddComponent<Image>();
        IAPButton noAds = Make("NoAds", m).AddComponent<IAPButton>();
        noAds.button = Button("NoAdsButton", noAds.transform);
        noAds.productId = "noads";
        // ui.parent is the scene root, so AdManager sits beside the canvas, not inside it.
        AdManager ads = Make("AdManager", ui.parent).AddComponent<AdManager>();
        ads.noAdsButton = noAds;
        // The ad timings are set by serialized names, and each interval list has three steps.
        JsonUtility.FromJsonOverwrite("{\"interstitialWaitTime\":30,\"interstitialMinPlayTime\":5,\"interstitialAdWaitIntervals\":[5,10,30],"
            + "\"rewardedAdWaitIntervals\":[5,10,30],\"rewardedAdShowGaps\":[1,2,3],\"showBannerWaitTime\":5}", ads);

        TutorialScreen tutorial = Screen<TutorialScreen>("TutorialScreen", UIScreenType.Tutorial, ui, controller);
        tutorial.mobilePageContainer = Make("MobilePages", tutorial.transform).transform;
        tutorial.webglPageContainer = Make("WebGLPages", tutorial.transform).transform;
        // Only the mobile pages are used, and the WebGL container starts hidden.
        tutorial.webglPageContainer.gameObject.SetActive(false);
        tutorial.actionWebGLButtonText = Label("WebGLActionText", tutorial.webglPageContainer);
        // Three pages: Prev on pages 1 and 2, Next on pages 0 and 1. Every page starts hidden.
        for (int i = 0; i < 3; i++)
        {
            Transform page = Make("Page" + i, tutorial.mobilePageContainer).transform;
            Label("PageText", page, "Tutorial page " + (i + 1));
            if (i > 0)
            {
                Button("PrevButton", page).onClick.AddListener(tutorial.OpenPrevPage);
            }
            if (i < 2)
            {
                Button("NextButton", page).onClick.AddListener(tutorial.OpenNextPage);
            }
            page.gameObject.SetActive(false);
        }
        Button action = Button("ActionButton", tutorial.transform);
        action.onClick.AddListener(tutorial.Handle_ActionButton);
        tutorial.actionMobileButtonText = Label("ActionText", action.transform);

        // The achievement and skins screens each have only a back button that returns to the menu.
        Button("BackButton", Screen<UIScreen>("AchievementScreen", UIScreenType.Achievement, ui, controller).transform).onClick.AddListener(controller.OpenMenuScreen);
        Button("BackButton", Screen<UIScreen>("SkinsScreen", UIScreenType.Skins, ui, controller).transform).onClick.AddListener(controller.OpenMenuScreen);
        Make("LoadingTips", Screen<LoadingScreen>("LoadingScreen", UIScreenType.Loading, ui, controller).transform).SetActive(false);

        UIScreen gameScreen = Screen<UIScreen>("GameScreen", UIScreenType.Game, ui, controller);
        AnalogController joystick = Make("Joystick", gameScreen.transform).AddComponent<AnalogController>();
        Make("JoystickField", gameScreen.transform).AddComponent<AnalogField>().analogController = joystick;
        Transform powerUps = Make("PowerUps", gameScreen.transform).transform;
        // There is one item per PowerUpType value, in Enum.GetValues order, and powerUpItems[i]
        // holds the item for the i-th value. Each object is named after the value plus "Item".
        Array types = Enum.GetValues(typeof(PowerUpType));
        game.powerUpItems = new PowerUpItem[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            PowerUpItem item = Make(types.GetValue(i) + "Item", powerUps).AddComponent<PowerUpItem>();
            Set(item, "powerUpType", types.GetValue(i));
            // The count uses legacy Text, not a TMP label.
            item.countText = Make(types.GetValue(i) + "Count", item.transform).AddComponent<Text>();
            item.gameObject.SetActive(false);
            game.powerUpItems[i] = item;
        }

        EndGameScreen result = Screen<EndGameScreen>("ResultScreen", UIScreenType.Result, ui, controller);
        Transform e = result.transform;
        // The result background is a Button, stored as Container.
        result.Container = Button("ResultBackground", e);
        result.Close = Button("CloseButton", e);
        result.VictoryBoard = Make("VictoryBoard", e);
        result.VictoryLastKill = Label("VictoryLastKill", result.VictoryBoard.transform);
        result.LastVictoryTime = Label("LastVictoryTime", result.VictoryBoard.transform);
        result.VictoryIcon = Make("VictoryIcon", e);
        // Parts of the victory board: hidden with it on a defeat.
        result.VictoryStarCount = Make("VictoryStarCount", result.VictoryBoard.transform);
        result.VictoryAnim = Make("VictoryAnim", result.VictoryBoard.transform).AddComponent<Animator>();
        // The Show clip is 1 long.
        result.VictoryAnim.SetClip("Show", 1f);
        result.DefeatBoard = Make("DefeatBoard", e);
        result.DefeatRank = Label("DefeatRank", result.DefeatBoard.transform);
        result.DefeatLastKill = Label("DefeatLastKill", result.DefeatBoard.transform);
        result.DefeatSurviveTime = Label("DefeatSurviveTime", result.DefeatBoard.transform);
        result.DefeatIcon = Make("DefeatIcon", e);
        result.SecondIcon = Make("SecondIcon", e);
        result.ThirdIcon = Make("ThirdIcon", e);
        // The screenshot screen is registered with no children.
        Screen<UIScreen>("ScreenshotScreen", UIScreenType.Screenshot, ui, controller);

        RatePopup rate = Make("RatePopup", ui).AddComponent<RatePopup>();
        rate.popup = Make("RatePopupWindow", rate.transform);
        rate.rateButton = Button("RateNowButton", rate.popup.transform);
        rate.laterButton = Button("RateLaterButton", rate.popup.transform);
        // The rate window starts hidden, and the RatePopup object itself stays active.
        rate.popup.SetActive(false);
    }

    private static void BuildCapture(Transform r, Transform ui)
    {
        CaptureScreenshot capture = Make("CaptureScreenshot", r).AddComponent<CaptureScreenshot>();
        // The secondary camera renders into 540x960 with a 24-bit depth buffer, half the 1080x1920
        // reference size.
        RenderTexture target = new RenderTexture(540, 960, 24);
        Camera second = Make("SecondaryCamera", r).AddComponent<Camera>();
        second.targetTexture = target;
        second.backgroundColor = new Color(0.2f, 0.6f, 0.9f, 1);
        second.gameObject.SetActive(false);
        // These two capture fields are non-public and are written through Set.
        Set(capture, "secondaryCamera", second);
        Set(capture, "capturedTexture", target);
        capture.cs = ui.GetComponent<CanvasScaler>();
        capture.screenshotCanvasObject = Make("ScreenshotCanvas", r);
        ScreenshotScoreboard board = capture.screenshotCanvasObject.AddComponent<ScreenshotScoreboard>();
        board.rankText = Label("ScoreboardRank", board.transform);
        board.killText = Label("ScoreboardKill", board.transform);
        board.surviveTimeText = Label("ScoreboardTime", board.transform);
        capture.skinshotCanvas = Make("SkinshotCanvas", r).AddComponent<SkinshotCanvas>();
        // Six images, one for each of the six character parts made in BuildCharacter.
        for (int i = 0; i < 6; i++)
        {
            capture.skinshotCanvas.images[i] = Make("SkinPart" + i, capture.skinshotCanvas.transform).AddComponent<Image>();
        }
        capture.skinshotCanvas.gameObject.SetActive(false);
        capture.iconTexture = new Texture2D(72, 72);
        Color[] logo = new Color[72 * 72];
        // The 72x72 icon is filled entirely with white.
        for (int i = 0; i < logo.Length; i++)
        {
            logo[i] = Color.white;
        }
        capture.iconTexture.SetPixels(logo);
        capture.paddingX = 20;
        capture.paddingY = 400;
        capture.ScreenshotBackgrounRawImage = Make("ScreenshotBackground", r).AddComponent<RawImage>();
        capture.screenshotCanvasObject.SetActive(false);
    }

    /// <summary>
    /// SetParent with false keeps the default local position, rotation and scale relative to the
    /// parent. Components are added in the order given.
    /// </summary>
    private static GameObject Make(string name, Transform parent, params Type[] types)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent, false);
        foreach (Type t in types)
        {
            g.AddComponent(t);
        }
        return g;
    }

    /// <summary>
    /// Screens join controller.screens in creation order and start inactive.
    /// </summary>
    private static T Screen<T>(string name, UIScreenType type, Transform ui, UIScreenController controller) where T : UIScreen
    {
        T screen = Make(name, ui).AddComponent<T>();
        screen.screenType = type;
        screen.gameObject.SetActive(false);
        controller.screens.Add(screen);
        return screen;
    }

    private static Button Button(string name, Transform parent)
    {
        // The RectTransform is added first, then an Image with the blank sprite, then the Button.
        GameObject g = Make(name, parent, typeof(RectTransform));
        g.AddComponent<Image>().sprite = blank;
        return g.AddComponent<Button>();
    }

    private static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        // The label defaults to empty text.
        TextMeshProUGUI label = Make(name, parent, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static Sprite Art(string name)
    {
        // Each art sprite is a new sprite over the shared blank texture, and only its name tells
        // one from another.
        Sprite sprite = Sprite.Create(blank.texture, blank.rect, new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    private static SkinSprites Sprites(string name)
    {
        SkinSprites sprites = new SkinSprites();
        // Fills as many slots as SkinSprites.sprites has, with names such as "Skin0_0", "Skin0_1".
        for (int i = 0; i < sprites.sprites.Length; i++)
        {
            sprites.sprites[i] = Art(name + "_" + i);
        }
        return sprites;
    }

    private static Transform Obstacle(string name, int layer, float radius)
    {
        // A template under prefabs with the given layer, the blank sprite and a solid circle
        // collider.
        GameObject g = Make(name, prefabs, typeof(SpriteRenderer));
        g.layer = layer;
        g.GetComponent<SpriteRenderer>().sprite = blank;
        g.AddComponent<CircleCollider2D>().radius = radius;
        return g.transform;
    }

    private static GameObject Body(string name, float radius)
    {
        GameObject g = Make(name, prefabs);
        g.AddComponent<Rigidbody2D>();
        CircleCollider2D collider = g.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        // Unlike obstacles, these bodies are triggers.
        collider.isTrigger = true;
        return g;
    }

    private static T Gun<T>(float speed) where T : RangeWeapon
    {
        GameObject g = Make(typeof(T).Name, prefabs, typeof(SpriteRenderer));
        // The object is deactivated before the component is added, so the gun does not wake here.
        // The object is named after the type, e.g. "Laser".
        g.SetActive(false);
        T gun = g.AddComponent<T>();
        gun.speed = speed;
        return gun;
    }

    private static T IdleWeapon<T>(string name) where T : IdleWeapon
    {
        GameObject g = Make(name, prefabs);
        g.layer = GameLayers.Weapon.Value;
        T weapon = g.AddComponent<T>();
        // The weapon's circle collider is made a trigger, so it can be overlapped without blocking
        // movement.
        g.GetComponent<CircleCollider2D>().isTrigger = true;
        return weapon;
    }

    private static MeleeWeaponData Melee(MeleeWeaponType type, float width, float height, float coolDown, int damage)
    {
        // Width and height form gameSize, and the sprite is named after the weapon type.
        return new MeleeWeaponData { type = type, gameSprite = Art(type.ToString()), gameSize = new Vector2(width, height), coolDown = coolDown, damage = damage };
    }

    private static RangeWeaponData Range(RangeWeaponType type, float coolDown, int ammo, int damage, float range, float minDamageRange, int percentage)
    {
        // The percentage argument goes into the minDamagePergentage field.
        return new RangeWeaponData { type = type, coolDown = coolDown, ammo = ammo, damage = damage, range = range, minDamageRange = minDamageRange, minDamagePergentage = percentage };
    }

    /// <summary>Sets a field as the Inspector would, private serialized ones included.</summary>
    private static void Set(object target, string field, object value)
    {
        Type t = target.GetType();
        FieldInfo f = null;
        // GetField with NonPublic does not return private fields declared on a base class, so the
        // search climbs base types until the name is found.
        while (f == null && t != null)
        {
            f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            t = t.BaseType;
        }
        f.SetValue(target, value);
    }
}
