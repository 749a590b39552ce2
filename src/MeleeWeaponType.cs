/// <summary>
/// Melee weapon kinds, from bare hands through to the axe.
/// </summary>
public enum MeleeWeaponType
{
    BareHand,
    Stick,
    Knife,
    Sword,
    Axe
}
