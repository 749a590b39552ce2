/// <summary>
/// Ranged weapon kinds, whose order indexes IdleRangeWeapon.sprites.
/// </summary>
public enum RangeWeaponType
{
    Laser,
    Flame,
    MiniGun,
    ShotGun,
    Triple
}
