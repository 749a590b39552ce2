/*
 * Holds ranged weapon data. SetData shows the sprite indexed by the weapon type, and it throws
 * when sprites has no entry at that index.
 */
using UnityEngine;

public class IdleRangeWeapon : IdleWeapon
{
    /// <summary>One sprite per RangeWeaponType, in its order.</summary>
    public Sprite[] sprites;

    private RangeWeaponData data;

    public RangeWeaponData Data { get { return data; } set { data = value; } }

    public void SetData(RangeWeaponData data)
    {
        this.data = data;
        renderer.sprite = sprites[(int)data.type];
    }
}
