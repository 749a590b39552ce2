/*
 * Serializable melee weapon settings. Clone makes a shallow copy, so the copy shares the source's
 * Sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class MeleeWeaponData
{
    public MeleeWeaponType type;
    public Sprite gameSprite;
    public Vector2 gameSize;
    public float coolDown;
    public int damage;

    public MeleeWeaponData Clone()
    {
        return (MeleeWeaponData)MemberwiseClone();
    }
}
