/*
 * Drives a fighter. Each frame while it is alive, it can aim at the nearest other live character,
 * faces its target or else its move direction, moves at CharacterSpeed and attacks whenever it has
 * a target. BunnyInit puts it on the field and into the static AliveCharacters list, GetHit lowers
 * its health, and Die takes it out of the list again. FindNearest reads that list, so characters
 * only see each other between those calls. Touching an idle weapon takes it, except for bunnies.
 * Attacks use a range weapon until its ammo runs out, then the melee holder.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighter on the field: the player, and the base of Bunny.
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>Characters alive in the match (BunnyInit adds, Die removes).</summary>
    public static readonly List<Character> AliveCharacters = new List<Character>();

    /// <summary>Bunnies placed since the count was last cleared (GameManager clears it at each start).</summary>
    public static int SpawnedBunnies;

    public Rigidbody2D rigidbody;
    public SpriteRenderer[] CharacterParts;
    public MeleeWeaponHolder meleeWeaponHolder;
    public WeaponHolder rangeWeaponHolder;

    protected int index;
    protected List<PowerUpType> powerUpList;
    /// <summary>
    /// Kept from frame to frame, so a character that stops moving keeps facing its last direction.
    /// </summary>
    protected Vector2 rotationDirection;
    protected bool isAutoAimActive;

    private int health;
    private bool isAlive;
    private int killCount;
    /// <summary>
    /// Set only through SetTarget, so the marked character always matches this field.
    /// </summary>
    private Character target;
    private RangeWeapon rangeWeapon;
    private Collider2D lastPicked;
    private float lastPickTime;

    public int Index { get { return index; } }
    public int Health { get { return health; } }
    public bool IsAlive { get { return isAlive; } }
    public int KillCount { get { return killCount; } }
    public bool Hiding { get; set; }
    public Vector2 MoveDirection { get; set; }
    public bool AutoAimActive { get { return isAutoAimActive; } set { isAutoAimActive = value; } }
    protected bool isBunny { get { return this is Bunny; } }

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    protected virtual void Awake()
    {
        // The player: no bunny has a negative index.
        index = -1;
        powerUpList = new List<PowerUpType>();
        meleeWeaponHolder.owner = this;
        rangeWeaponHolder.owner = this;
    }

    protected virtual void Update()
    {
        if (!isAlive)
        {
            return;
        }
        if (isAutoAimActive)
        {
            SetTarget(FindNearest(this, Values.Instance.CharacterDetectionRange));
        }
        if (target != null)
        {
            // Facing the target beats facing the move direction, so a fighter can walk one way
            // while turning towards an enemy.
            rotationDirection = (target.position - position).normalized;
        }
        else if (MoveDirection != Vector2.zero)
        {
            rotationDirection = MoveDirection;
        }

        // A joystick direction is a unit vector, so speed is CharacterSpeed. A zero direction
        // stops the body.
        rigidbody.velocity = MoveDirection * Values.Instance.CharacterSpeed;
        if (rotationDirection != Vector2.zero)
        {
            // Atan2 gives the angle from the x axis: direction (0, 1) gives 90 degrees.
            float angle = Mathf.Atan2(rotationDirection.y, rotationDirection.x) * Mathf.Rad2Deg;
            // The body and the transform are turned together, so the physics rotation and the
            // drawn rotation agree within the same frame.
            rigidbody.rotation = angle;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        if (target != null)
        {
            Attack(rotationDirection);
        }
    }

    /// <summary>The nearest other live character within range, or null.</summary>
    public static Character FindNearest(Character from, float range)
    {
        Character nearest = null;
        // Compares squared distances, starting from range squared, so only characters within range
        // qualify. A character at exactly range counts. On equal distances the later one in the
        // list wins.
        float best = range * range;
        foreach (Character c in AliveCharacters)
        {
            float distance = (c.position - from.position).sqrMagnitude;
            if (c != from && distance <= best)
            {
                best = distance;
                nearest = c;
            }
        }
        return nearest;
    }

    public void AddPowerUp(PowerUpType type)
    {
        powerUpList.Add(type);
    }

    private void SetTarget(Character newTarget)
    {
        // Recolours only on a change. The old target turns fully transparent (alpha 0) and the new
        // one white.
        if (newTarget != target)
        {
            if (target != null)
            {
                target.TargetColorChange(new Color(1, 1, 1, 0));
            }
            if (newTarget != null)
            {
                newTarget.TargetColorChange(Color.white);
            }
            target = newTarget;
        }
    }

    /// <summary>The range weapon while it has ammo (dropped once empty), else the melee holder.</summary>
    private void Attack(Vector2 direction)
    {
        if (rangeWeapon != null)
        {
            rangeWeaponHolder.Direction = direction;
            rangeWeapon.Attack();
            // Checked after the shot, so the last round is still fired before the weapon is
            // dropped.
            if (rangeWeapon.data.ammo <= 0)
            {
                DropRangeWeapon();
            }
        }
        else
        {
            meleeWeaponHolder.Attack();
        }
    }

    /// <summary>
    /// Does nothing without a weapon, so BunnyInit and Die can call it every time.
    /// </summary>
    private void DropRangeWeapon()
    {
        if (rangeWeapon != null)
        {
            rangeWeapon.Drop();
            rangeWeapon = null;
        }
    }

    /// <summary>
    /// Resets any character for a match, the player included. The Contains check keeps a character
    /// that is re-initialised while listed from appearing twice.
    /// </summary>
    public virtual void BunnyInit(Vector3 pos)
    {
        position = pos;
        health = Values.Instance.CharacterHealth;
        isAlive = true;
        killCount = 0;
        Hiding = false;
        MoveDirection = Vector2.zero;
        powerUpList.Clear();
        SetTarget(null);
        DropRangeWeapon();
        if (isBunny)
        {
            // Only bunnies count. GameManager compares this with BunnyCount to know that every
            // bunny has been placed.
            SpawnedBunnies++;
        }
        if (!AliveCharacters.Contains(this))
        {
            AliveCharacters.Add(this);
        }
    }

    /// <summary>
    /// Does nothing here; a subclass may override it to show being targeted.
    /// </summary>
    protected virtual void TargetColorChange(Color c)
    {
    }

    /// <summary>
    /// Hits on a dead character are ignored, so a kill is credited once. Health can go below zero:
    /// 10 health hit for 25 leaves -15 and dies. A null enemy, as with border damage, credits no
    /// one.
    /// </summary>
    public virtual void GetHit(int amount, Character enemy = null)
    {
        if (!isAlive)
        {
            return;
        }
        health -= amount;
        if (health <= 0)
        {
            if (enemy != null)
            {
                enemy.killCount++;
            }
            Die();
        }
    }

    protected virtual void Die()
    {
        isAlive = false;
        // Leaving the list at once keeps FindNearest and GameManager's rank count from seeing the
        // dead character.
        AliveCharacters.Remove(this);
        rigidbody.velocity = Vector2.zero;
        SetTarget(null);
        DropRangeWeapon();
        // Only a real death leaves an icon; the body still holds where it died (a bunny is parked first).
        if (health <= 0)
        {
            DeathIconPool.Instance.ShowIcon(rigidbody.position);
        }
    }

    /// <summary>Takes a touched idle weapon: melee into the holder, range from its type's pool.</summary>
    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Two of our colliders touching one weapon in a step send it twice: take it once.
        if (!isAlive || isBunny || coll.gameObject.layer != GameLayers.Weapon.Value || (coll == lastPicked && lastPickTime == Time.time))
        {
            return;
        }
        // Recorded before the weapon is handled, so a second trigger from the same collider in
        // this step is turned away.
        lastPicked = coll;
        lastPickTime = Time.time;
        IdleMeleeWeapon melee = coll.GetComponent<IdleMeleeWeapon>();
        if (melee != null)
        {
            meleeWeaponHolder.SetWeapon(melee.Data);
            meleeWeaponHolder.Equip();
            MapGenerator.Instance.ReturnMeleeWeapon(melee);
            return;
        }
        IdleRangeWeapon idle = coll.GetComponent<IdleRangeWeapon>();
        // A type with no pool gives null, and the idle weapon stays on the field.
        RangeWeapon weapon = idle != null ? TakeRangeWeapon(idle.Data.type) : null;
        if (weapon == null)
        {
            return;
        }
        // The old weapon is dropped only once a new one was obtained, so a failed pick keeps what
        // the character holds.
        DropRangeWeapon();
        rangeWeapon = weapon;
        // The picked weapon takes over the idle weapon's data, ammo included.
        weapon.data = idle.Data;
        weapon.weaponHolder = rangeWeaponHolder;
        // With worldPositionStays false and zeroed local values, the weapon sits at the holder's
        // origin and turns with it.
        weapon.transform.SetParent(rangeWeaponHolder.transform, false);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        MapGenerator.Instance.ReturnRangeWeapon(idle);
    }

    private static RangeWeapon TakeRangeWeapon(RangeWeaponType type)
    {
        switch (type)
        {
            case RangeWeaponType.Laser: return LaserPool.Instance.GetItem();
            case RangeWeaponType.MiniGun: return MiniGunPool.Instance.GetItem();
            case RangeWeaponType.ShotGun: return ShotGunPool.Instance.GetItem();
            case RangeWeaponType.Triple: return TriplePool.Instance.GetItem();
        }
        return null;
    }

    /// <summary>
    /// A static list outlives scenes, so destroyed characters must be taken off it.
    /// </summary>
    private void OnDestroy()
    {
        AliveCharacters.Remove(this);
    }
}
