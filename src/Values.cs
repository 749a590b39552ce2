/*
 * A scene-wide store of game tuning values, filled in the Unity Inspector and exposed through
 * read-only properties. The first instance to run Awake becomes the shared Instance, and any later
 * copy destroys its own GameObject. Awake also works out the canvas scale from the screen height
 * and loads the nickname list from a Resources text asset. The player's name is not cached here:
 * it is read from and written to PlayerPrefs on each access.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Values : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake and never cleared, so it holds the first Values that woke and stays null
    /// until then.
    /// </summary>
    static Values instance;
    /// <summary>
    /// There is no lazy lookup or creation, so scripts whose Awake runs before this one's can read
    /// null.
    /// </summary>
    public static Values Instance
    {
        get
        {
            return instance;
        }
    }

    #region GAME SETTINGS
    /// <summary>
    /// Any Inspector entries are replaced in Awake by the lines of the nickNames text asset.
    /// </summary>
    public string[] names;
    [Header("Game Settings")]
    [SerializeField] int aiCount;
    /// <summary>
    /// Game settings are stored as authored, and nothing in this class checks their ranges or the
    /// order between paired values such as health and max health.
    /// </summary>
    [SerializeField] int zombieCount;
    [SerializeField] int zombieHealth;
    /// <summary>
    /// No clamp ties zombieHealth to this maximum here, so a larger starting health passes through
    /// unchanged.
    /// </summary>
    [SerializeField] int maxZombieHealth;
    [SerializeField] int chickenHealth;
    [SerializeField] int maxChickenHealth;
    [SerializeField] int chickenCount;
    [SerializeField] float chickenSpeedMultiplier;
    [SerializeField] int bunnyCount;
    [SerializeField] int startStrongerPowerUpCount;
    /// <summary>
    /// Kept as the raw authored string, and this class never parses it as a date.
    /// </summary>
    [SerializeField] string eventEndDate;

    [Header("Map Settings")]

    [SerializeField] float gridSize;
    [SerializeField] float mapSize;

    [SerializeField] int outsideDamage;

    [SerializeField] int easterEggCount;
    [SerializeField] int goldenEggCount;
    [SerializeField] int easterBlueTreeCount;
    [SerializeField] int easterBlueSmallTreeCount;
    [SerializeField] int easterPurpleTreeCount;
    [SerializeField] int easterYellowTreeCount;
    [SerializeField] int easterYellowSmallTreeCount;
    [SerializeField] int easterBunnyStatueCount;
    [SerializeField] int easterEggStatueCount;
    [SerializeField] int easterFlowerCount;
    [SerializeField] int easterWellCount;
    [SerializeField] int blueTreeCount;
    [SerializeField] int greenTreeCount;
    [SerializeField] int yellowTreeCount;
    [SerializeField] int darkGreenTreeCount;
    [SerializeField] int wallCount;
    [SerializeField] int wall1Count;
    [SerializeField] int wall2Count;
    [SerializeField] int wall3Count;
    [SerializeField] int wall4Count;
    [SerializeField] int rockCount;
    [SerializeField] int campFireCount;
    [SerializeField] int redTentCount;
    [SerializeField] int greenTentCount;
    [SerializeField] int blueTentCount;
    [SerializeField] int healthBoxCount;
    [SerializeField] int ammoBoxCount;
    [SerializeField] int powerupBoxCount;

    /// <summary>
    /// An int, while mapSize is a float, so callers comparing the two mix integer and float sizes.
    /// </summary>
    [SerializeField] int minShrinkSize;
    /// <summary>
    /// Attributes apply to the next declaration, so this tooltip belongs to shrinkDuration despite
    /// the blank line.
    /// </summary>
    [Tooltip("The time elapsed until the map is completely closed(waiting times not included)")]

    [SerializeField] float shrinkDuration;
    [SerializeField] float shrinkTime;
    [SerializeField] float shrinkWaitTime;

    [Header("Map Weapon Settings")]
    [SerializeField] int meleeWeaponCount;
    [SerializeField] int laserCount;
    [SerializeField] int flameCount;
    [SerializeField] int miniGunCount;
    [SerializeField] int shotGunCount;
    [SerializeField] int tripleCount;
    [SerializeField] int bulletCount;
    [SerializeField] int laserBeamCount;


    [Header("Character Settings")]

    [SerializeField] float characterSpeed;
    [SerializeField] float characterMass;

    [SerializeField] int characterHealth;
    [SerializeField] int maxCharacterHealth;

    [SerializeField] int collectHealthAmount;
    [SerializeField] int aiAvoidCollisionForce;

    [SerializeField] float hitSlowDownMultiplier;
    [SerializeField] float hitSlowDownDuration;

    [SerializeField] float speedBoostMultiplier;
    [SerializeField] float speedBoostDuration;
    [SerializeField] float reachMaximumBoostTime;

    [SerializeField] float pushBackForce;


    [SerializeField] float characterDetectionRange;



    [Header("Power Up Settings")]

    [SerializeField] int healthRegenAmount;
    /// <summary>
    /// Attaches to healthRegenRate, the interval, while healthRegenAmount is what gets added each
    /// time.
    /// </summary>
    [Tooltip("Add every x second(s) health regen amount to character")]
    [SerializeField] int healthRegenRate;
    [SerializeField] float speedUpAmount;
    [SerializeField] float bulletSpeedUpAmount;
    /// <summary>
    /// Whole-number percentages, with no 0–100 limit enforced in this class.
    /// </summary>
    [SerializeField] int shieldProtectionPergentage;
    [SerializeField] int maskProtectionPergentage;



    [Header("Camera Settings")]

    [SerializeField] float initialCameraSize;

    [Header("UI Settings")]
    public CanvasScaler canvasScaler;
    public RectTransform uiCanvasRect;
    /// <summary>
    /// Never serialized and written only in Awake, so it is always recomputed at startup and is
    /// zero before that.
    /// </summary>
    [HideInInspector] float canvasScale;

#pragma warning disable 0169
    [Header("Wanna Rate Popup Settings")]
    public RatePopupValues rate;
    [Header("Later Rate Settings")]
    public RatePopupValues laterRate;
#pragma warning restore 0169
    #endregion

    /// <summary> Getters</summary>
    #region GAME SETTINGS GETTERS
    public int AiCount
    { get { return aiCount; } }

    /// <summary>
    /// Every getter below only returns its field and has no setter, so other code can read the
    /// tuning but not change it at runtime.
    /// </summary>
    public int ZombieCount
    { get { return zombieCount; } }
    public int ZombieHealth
    { get { return zombieHealth; } }
    public int MaxZombieHealth
    { get { return maxZombieHealth; } }


    public int ChickenHealth
    { get { return chickenHealth; } }
    public int MaxChickenHealth
    { get { return maxChickenHealth; } }
    public int ChickenCount
    { get { return chickenCount; } }
    public float ChickenSpeedMultiplier
    { get { return chickenSpeedMultiplier; } }

    public int BunnyCount
    { get { return bunnyCount; } }

    public int StartStrongerPowerUpCount
    { get { return startStrongerPowerUpCount; } }

    public string EventEndDate
    { get { return eventEndDate; } }

    /// <summary> Map Settings Getters</summary>

    public float GridSize
    { get { return gridSize; } }
    public float MapSize
    { get { return mapSize; } }

    public int OutsideDamage
    { get { return outsideDamage; } }

    public int EasterEggCount
    { get { return easterEggCount; } }
    public int GoldenEggCount
    { get { return goldenEggCount; } }
    public int EasterBlueTreeCount
    { get { return easterBlueTreeCount; } }
    public int EasterBlueSmallTreeCount
    { get { return easterBlueSmallTreeCount; } }
    public int EasterPurpleTreeCount
    { get { return easterPurpleTreeCount; } }
    public int EasterYellowTreeCount
    { get { return easterYellowTreeCount; } }
    public int EasterYellowSmallTreeCount
    { get { return easterYellowSmallTreeCount; } }
    public int EasterBunnyStatueCount
    { get { return easterBunnyStatueCount; } }
    public int EasterEggStatueCount
    { get { return easterEggStatueCount; } }
    public int EasterFlowerCount
    { get { return easterFlowerCount; } }
    public int EasterWellCount
    { get { return easterWellCount; } }

    public int BlueTreeCount
    { get { return blueTreeCount; } }
    public int GreenTreeCount
    { get { return greenTreeCount; } }
    public int YellowTreeCount
    { get { return yellowTreeCount; } }
    public int DarkGreenTreeCount
    { get { return darkGreenTreeCount; } }
    public int WallCount
    { get { return wallCount; } }
    public int Wall1Count
    { get { return wall1Count; } }
    public int Wall2Count
    { get { return wall2Count; } }
    public int Wall3Count
    { get { return wall3Count; } }
    public int Wall4Count
    { get { return wall4Count; } }
    public int RockCount
    { get { return rockCount; } }
    public int CampFireCount
    { get { return campFireCount; } }
    public int RedTentCount
    { get { return redTentCount; } }
    public int GreenTentCount
    { get { return greenTentCount; } }
    public int BlueTentCount
    { get { return blueTentCount; } }

    public int HealthBoxCount { get { return healthBoxCount; } }
    public int AmmoBoxCount { get { return ammoBoxCount; } }
    public int PowerupBoxCount { get { return powerupBoxCount; } }

    public int MinShrinkSize
    { get { return minShrinkSize; } }

    public float ShrinkDuration
    { get { return shrinkDuration; } }
    public float ShrinkTime
    { get { return shrinkTime; } }
    public float ShrinkWaitTime
    { get { return shrinkWaitTime; } }

    /// <summary> Map Weapon Settings Getters</summary>

    public int MeleeWeaponCount
    { get { return meleeWeaponCount; } }
    public int LaserCount
    { get { return laserCount; } }
    public int FlameCount
    { get { return flameCount; } }
    public int MiniGunCount
    { get { return miniGunCount; } }
    public int ShotGunCount
    { get { return shotGunCount; } }
    public int TripleCount
    { get { return tripleCount; } }
    public int BulletCount
    { get { return bulletCount; } }
    public int LaserBeamCount
    { get { return laserBeamCount; } }

    /// <summary> Character Settings Getters</summary>

    public float CharacterSpeed
    { get { return characterSpeed; } }
    public float CharacterMass
    { get { return characterMass; } }

    public int CharacterHealth
    { get { return characterHealth; } }
    public int MaxCharacterHealth
    { get { return maxCharacterHealth; } }

    public int CollectHealthAmount
    { get { return collectHealthAmount; } }
    public int AIAvoidCollisionForce
    { get { return aiAvoidCollisionForce; } }

    public float HitSlowDownMultiplier
    { get { return hitSlowDownMultiplier; } }
    public float HitSlowDownDuration
    { get { return hitSlowDownDuration; } }

    public float SpeedBoostMultiplier
    { get { return speedBoostMultiplier; } }
    public float SpeedBoostDuration
    { get { return speedBoostDuration; } }
    public float ReachMaximumBoostTime
    { get { return reachMaximumBoostTime; } }

    public float PushBackForce
    { get { return pushBackForce; } }

    public float CharacterDetectionRange
    { get { return characterDetectionRange; } }


    /// <summary> Power Up Settings</summary>

    public int HealthRegenAmount
    { get { return healthRegenAmount; } }
    public int HealthRegenRate
    { get { return healthRegenRate; } }
    public float SpeedUpAmount
    { get { return speedUpAmount; } }
    public float BulletSpeedUpAmount
    { get { return bulletSpeedUpAmount; } }
    public int ShieldProtectionPergentage
    { get { return shieldProtectionPergentage; } }

    public int MaskProtectionPergentage
    { get { return maskProtectionPergentage; } }

    /// <summary>  Camera Settings Getters</summary>
    public float InitialCameraSize
    { get { return initialCameraSize; } }
    #endregion

    /// <summary>
    /// Reference height divided by the screen height. With a reference of 1920 on a 960-pixel-tall
    /// screen this is 2.
    /// </summary>
    public float CanvasScale { get => canvasScale; }

    /// <summary>
    /// Runs the singleton check first, then the canvas-scale and nickname setup that other scripts
    /// read through the properties.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake wins. A later duplicate destroys its whole GameObject,
        // including any other components on it.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy is deferred until the end of the frame, so the duplicate still runs the
            // canvas and nickname lines below before it is removed.
            Destroy(gameObject);
        }

        // referenceResolution.y is a float, so this is float division and keeps the fraction. A
        // 1080 reference on a 1440 screen gives 0.75.
        canvasScale = canvasScaler.referenceResolution.y/Screen.height;
        // Resources.Load returns null when no TextAsset named nickNames exists under a Resources
        // folder, and the next line would then throw.
        TextAsset textData = Resources.Load<TextAsset>("nickNames");
        // Splitting on both '\r' and '\n' and dropping empties handles CRLF and LF files and blank
        // lines alike. For example, "Ann\r\nBo\r\n\r\n" gives ["Ann", "Bo"]. A line holding only
        // spaces is kept as an entry.
        names = textData.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Backed directly by PlayerPrefs under the "PlayerName" key, so it is shared across scenes and
    /// does not depend on Instance.
    /// </summary>
    public string PlayerName
    {
        // Until a name has been stored, the application's product name is returned.
        get => PlayerPrefs.GetString("PlayerName", Application.productName);
        // The value is handed to PlayerPrefs as is, with no check for empty or null.
        set => PlayerPrefs.SetString("PlayerName", value);
    }
}
