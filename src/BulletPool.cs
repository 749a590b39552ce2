/*
 * Keeps the one BulletPool instance. At wake it parks the pool's items at (3000, 3000, 3000) and
 * warms it with BulletCount bullets.
 */
using UnityEngine;

public class BulletPool : Pool<Bullet>
{
    private static BulletPool instance;

    public static BulletPool Instance { get { return instance; } }

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
        SetInitialPosition(Vector3.one * 3000);
        Warm(Values.Instance.BulletCount);
    }
}
