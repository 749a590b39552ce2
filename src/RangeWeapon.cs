using UnityEngine;

public class RangeWeapon : MonoBehaviour
{
    public RangeWeaponData data;

    public WeaponHolder weaponHolder;

    public float speed;

    public virtual void Attack()
    {
    }

    public virtual void FinishAttack()
    {
    }

    /// <summary>Leaves the holder; subclasses then return the weapon to its pool.</summary>
    public virtual void Drop()
    {
        weaponHolder = null;
    }
}
