/*
 * Moves a pooled projectile by its rigidbody and returns it to BulletPool when it has travelled
 * its range or when it enters another character's hit box. Fire must run before the bullet counts
 * as alive; until then, and after Die, Update and the trigger do nothing.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private Rigidbody2D rigidbody;
    private Character owner;
    private Vector3 startPosition;
    private int damage;
    private float range;
    private float minDamageRange;
    private int minDamagePergentage;
    private bool isAlive;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Full damage up to minDamageRange, then damage * minDamagePergentage / 100; back to the pool at range.
    /// </summary>
    public void Fire(Character owner, Vector3 position, Quaternion rotation, Vector2 velocity, int damage, float range, float minDamageRange, int minDamagePergentage)
    {
        this.owner = owner;
        this.damage = damage;
        this.range = range;
        this.minDamageRange = minDamageRange;
        this.minDamagePergentage = minDamagePergentage;
        startPosition = position;
        transform.position = position;
        transform.rotation = rotation;
        rigidbody.velocity = velocity;
        isAlive = true;
    }

    private void Update()
    {
        if (isAlive && Vector3.Distance(startPosition, transform.position) >= range)
        {
            Die();
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (!isAlive || coll.gameObject.layer != GameLayers.HitBox.Value)
        {
            return;
        }
        Character hitted = coll.GetComponent<HitBox>().Owner;
        // A bullet passing through its own shooter's hit box keeps flying.
        if (hitted == owner)
        {
            return;
        }
        // A hit at exactly minDamageRange still counts as near.
        bool near = Vector3.Distance(startPosition, transform.position) <= minDamageRange;
        // Die runs before GetHit, so a second trigger in the same step finds the bullet dead and
        // deals no more damage.
        Die();
        // Integer maths truncates: damage 25 at 30 percent gives 750 / 100 = 7.
        hitted.GetHit(near ? damage : damage * minDamagePergentage / 100, owner);
    }

    private void Die()
    {
        isAlive = false;
        rigidbody.velocity = Vector2.zero;
        BulletPool.Instance.ReturnItem(this);
    }
}
