/*
 * Runs a match from start to result. StartGame records the mode, shows the loading screen and asks
 * MapGenerator to build the map. Its callback, BeginMatch, resets power-up items, places and
 * dresses the player, and grants random power-ups when stronger is set. It then spawns the bunnies
 * and, in ClosingBorder mode, starts the shrinking and outside-damage coroutines. Update watches
 * for the end: the player dying, or every bunny spawned and none left. EndGame stores rank, kills
 * and survival time in ScoreManager; FinishGame later clears the field and returns to the menu.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    private static GameManager instance;
    public static GameManager Instance { get { return instance; } }

    public static event Action OnGameStart;
    public static event Action OnGameEnd;

    public Character playerCharacter;
    /// <summary>
    /// Update checks for an end only while this is set; EndGame clears it, so a result is recorded
    /// once.
    /// </summary>
    public bool isGameStarted;
    public ClosingArea closingArea;
    public GameObject confetti;
    public PowerUpItem[] powerUpItems;

    /// <summary>Indexed by MeleeWeaponType; 0 is the bare hand.</summary>
    [SerializeField] private MeleeWeaponData[] meleeWeapons;
    /// <summary>Indexed by RangeWeaponType.</summary>
    [SerializeField] private RangeWeaponData[] rangeWeapons;

    private GameMode mode;
    private float startTime;

    public bool EventPlay { get; set; }
    public GameMode Mode { get { return mode; } }
    public MeleeWeaponData[] MeleeWeapons { get { return meleeWeapons; } }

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

    public MeleeWeaponData GetMeleeWeapon(MeleeWeaponType type)
    {
        return meleeWeapons[(int)type].Clone();
    }

    public RangeWeaponData GetRangeWeapon(RangeWeaponType type)
    {
        return rangeWeapons[(int)type].Clone();
    }

    /// <summary>A random point on the map (MapSize wide, centred at the origin), margin away from its edges.</summary>
    public Vector3 GetRandomPosition(float margin)
    {
        // MapSize 100 and margin 8 give half 42, so x and y fall in [-42, 42].
        float half = Values.Instance.MapSize / 2 - margin;
        return new Vector3(Random.Range(-half, half), Random.Range(-half, half), 0);
    }

    public void StartGame(GameMode mode, bool stronger = false, bool[] events = null)
    {
        this.mode = mode;
        UIScreenController.Instance.OpenLoadingScreen();
        // The match begins only in the callback, once the map exists.
        MapGenerator.Instance.CreateMap(() => BeginMatch(stronger));
    }

    private void BeginMatch(bool stronger)
    {
        foreach (PowerUpItem item in powerUpItems)
        {
            item.ResetItem();
        }

        playerCharacter.BunnyInit(GetRandomPosition(8));
        Sprite[] sprites = SkinStoreManager.Instance.GetSelectedSkin().sprites;
        for (int i = 0; i < playerCharacter.CharacterParts.Length; i++)
        {
            // Sprites go to parts by index, so the selected skin needs at least as many sprites as
            // there are parts.
            playerCharacter.CharacterParts[i].sprite = sprites[i];
        }
        playerCharacter.meleeWeaponHolder.SetWeapon(meleeWeapons[0]);
        playerCharacter.meleeWeaponHolder.Equip();
        playerCharacter.AutoAimActive = true;
        FollowingCamera.Instance.Follow();

        // The stronger flag sits in the loop condition, so without it no power-ups are given.
        for (int i = 0; stronger && i < Values.Instance.StartStrongerPowerUpCount; i++)
        {
            // Int bounds exclude the maximum, so with 4 types the value is 0 to 3. The same type
            // may come more than once.
            PowerUpType type = (PowerUpType)Random.Range(0, Enum.GetValues(typeof(PowerUpType)).Length);
            playerCharacter.AddPowerUp(type);
            // Every item showing the drawn type counts one more.
            foreach (PowerUpItem item in powerUpItems)
            {
                if (item.PowerUpType == type)
                {
                    item.IncreaseCount();
                }
            }
        }

        // Reset before Spawn, so the win check counts only this match's bunnies.
        Character.SpawnedBunnies = 0;
        BunnyManager.Instance.Spawn(Values.Instance.BunnyCount);
        UIScreenController.Instance.OpenGameScreen();

        // The inner square starts at the outer size, so the whole area begins open in either mode.
        SetInnerSize(OuterSize);
        if (mode == GameMode.ClosingBorder)
        {
            StartCoroutine(ShrinkRoutine());
            StartCoroutine(OutsideDamageRoutine());
        }
        startTime = Time.time;
        isGameStarted = true;
        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    private void Update()
    {
        if (!isGameStarted)
        {
            return;
        }
        if (!playerCharacter.IsAlive)
        {
            // The player is already off the list, so the rank is one more than those left: with 3
            // left, the player is 4th.
            EndGame(1 + Character.AliveCharacters.Count);
        }
        else if (Character.SpawnedBunnies >= Values.Instance.BunnyCount && BunnyManager.Instance.bunnyCountOnField == 0)
        {
            // Both parts are needed; a field that is empty only because spawning has not finished
            // is no win.
            confetti.SetActive(true);
            EndGame(1);
        }
    }

    private void EndGame(int rank)
    {
        isGameStarted = false;
        // Stops the shrink and damage routines, so a finished match takes no more border damage.
        StopAllCoroutines();
        ScoreManager.LastRank = rank;
        ScoreManager.LastKill = playerCharacter.KillCount;
        // Truncated to whole seconds: 42.9 seconds records 42.
        ScoreManager.LastSurviveTime = (int)(Time.time - startTime);
        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
        UIScreenController.Instance.OpenResultScreen();
    }

    public void FinishGame()
    {
        isGameStarted = false;
        StopAllCoroutines();
        BunnyManager.Instance.ReturnAll();
        playerCharacter.MoveDirection = Vector2.zero;
        // Moves the player far off the map until the next match places them again.
        playerCharacter.position = Utilities.v3_one * -1000f;
        EventPlay = false;
        UIScreenController.Instance.OpenMenuScreen();
    }

    public void ResetConfetti()
    {
        confetti.SetActive(false);
    }

    #region ClosingBorder
    /// <summary>Half size of the closing area's outer square, in its own units (as ClosingArea truncates it).</summary>
    private float OuterSize { get { return (int)(Values.Instance.GridSize / 2); } }

    /// <summary>
    /// Current half size of the inner square, in the closing area's own units.
    /// </summary>
    private float innerSize;

    private void SetInnerSize(float half)
    {
        innerSize = half;
        // inners[k] faces the outer corner k: (-h,-h), (h,-h), (-h,h), (h,h).
        closingArea.SetInnerSize(new Vector3[]
        {
            new Vector3(-half, -half),
            new Vector3(half, -half),
            new Vector3(-half, half),
            new Vector3(half, half)
        });
    }

    /// <summary>Waits ShrinkWaitTime, shrinks for ShrinkTime, again and again: ShrinkDuration of shrinking down to MinShrinkSize.</summary>
    private IEnumerator ShrinkRoutine()
    {
        // Covers the distance from OuterSize down to MinShrinkSize in ShrinkDuration seconds of
        // actual shrinking, waits excluded. OuterSize 50, MinShrinkSize 10 and ShrinkDuration 20
        // give 2 units a second.
        float speed = (OuterSize - Values.Instance.MinShrinkSize) / Values.Instance.ShrinkDuration;
        while (innerSize > Values.Instance.MinShrinkSize)
        {
            yield return new WaitForSeconds(Values.Instance.ShrinkWaitTime);
            // t grows by frame time, so each phase lasts about ShrinkTime seconds. Both loops also
            // stop once the minimum is reached.
            for (float t = 0; t < Values.Instance.ShrinkTime && innerSize > Values.Instance.MinShrinkSize; t += Time.deltaTime)
            {
                yield return null;
                // The clamp lands the last step exactly on MinShrinkSize, which ends the outer
                // loop.
                SetInnerSize(Mathf.Max(Values.Instance.MinShrinkSize, innerSize - speed * Time.deltaTime));
            }
        }
    }

    /// <summary>Each second, characters outside the inner square lose OutsideDamage.</summary>
    private IEnumerator OutsideDamageRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // The closing area sits at the origin; its scale maps its units onto the map.
            float half = innerSize * closingArea.transform.localScale.x;
            // Walks backwards because GetHit can kill, and Die removes the character from this
            // very list.
            for (int i = Character.AliveCharacters.Count - 1; i >= 0; i--)
            {
                Character c = Character.AliveCharacters[i];
                // The test is square, not round: with half 20, a character at (21, 0) is hit and
                // one at (15, 15) is not.
                if (Mathf.Abs(c.position.x) > half || Mathf.Abs(c.position.y) > half)
                {
                    c.GetHit(Values.Instance.OutsideDamage);
                }
            }
        }
    }
    #endregion
}
