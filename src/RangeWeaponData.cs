/*
 * Ranged weapon settings plus runtime state: coolDownFinish is the Time.time of the next allowed
 * shot, and ammo counts down with each shot.
 */
using System;

[Serializable]
public class RangeWeaponData
{
    public RangeWeaponType type;
    public float coolDown;
    public float coolDownFinish;
    public int ammo;
    public int damage;
    public float range;
    public float minDamageRange;
    public int minDamagePergentage;

    public RangeWeaponData Clone()
    {
        return (RangeWeaponData)MemberwiseClone();
    }
}
