/*
 * Base for held weapons. It keeps the owner, a sprite renderer and an aim direction, and offers
 * empty virtual Equip and Attack methods for subclasses to override.
 */
using UnityEngine;

public class WeaponHolder : MonoBehaviour
{
    public SpriteRenderer weaponSprite;

    public Character owner;

    public Vector2 position { get { return transform.position; } }

    private Vector2 direction;

    public Vector2 Direction
    {
        get { return direction; }
        set { direction = value; }
    }

	protected void SetWeaponVisual(Sprite sprite)
	{
        weaponSprite.sprite = sprite;
    }

    public virtual void Equip()
    {

    }

    public virtual void Attack()
    {

    }
}
