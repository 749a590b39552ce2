/*
 * Ranged weapon that fires a pooled laser beam along the holder's rotation when the cooldown has
 * passed and ammo remains, spending one round per shot. Dropping the weapon returns it to the
 * laser pool.
 */
using UnityEngine;

public class Laser : RangeWeapon
{
    private LaserBeam beam;

    public override void Attack()
    {
        if (data.coolDownFinish <= Time.time && data.ammo > 0)
        {
            // For example, a 0.5 cooldown fired at time 10 allows the next shot at 10.5.
            data.coolDownFinish = Time.time + data.coolDown;
            data.ammo--;
            Quaternion rotation = weaponHolder.transform.rotation;

            beam = LaserBeamPool.Instance.GetItem();
            if (beam != null)
                beam.Fire(weaponHolder.owner, weaponHolder.position + weaponHolder.Direction * 3, rotation, Utilities.DegtoVector2(rotation.eulerAngles.z) * speed, data.damage, data.range, data.minDamagePergentage);
        }
    }

    public override void FinishAttack()
    {
    }

    public override void Drop()
    {
        base.Drop();
        LaserPool.Instance.ReturnItem(this);
    }
}
