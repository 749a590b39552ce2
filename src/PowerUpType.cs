/// <summary>
/// Power-up kinds, from health regeneration to mask.
/// </summary>
public enum PowerUpType
{
    HealthRegen,
    SpeedUp,
    BulletSpeedUp,
    Shield,
    Mask
}
