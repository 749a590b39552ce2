/*
 * Rapid-fire weapon. Each Attack after the cooldown, with ammo left, spends one ammo and fires one
 * pooled bullet from three units ahead of the holder at a slightly random angle. Drop returns the
 * gun to MiniGunPool.
 */
using UnityEngine;

/// <summary>
/// مدل مینی گان و عملکرد آن
/// </summary>
public class MiniGun : RangeWeapon
{
	private Bullet bullet;


	public override void Attack()
	{
		if (data.coolDownFinish <= Time.time && data.ammo > 0)
		{
			Vector3 eulerAngle = weaponHolder.transform.rotation.eulerAngles;
			data.coolDownFinish = Time.time + data.coolDown;
			data.ammo--;
			Vector3 bulletPos = weaponHolder.position + weaponHolder.Direction * 3;
			// مینی گان کمی پراکندگی در شلیک دارد
			eulerAngle.z -= Random.Range(-10, 10);

			bullet = BulletPool.Instance.GetItem();
			// With an empty pool, ammo and cooldown are still spent but no bullet appears.
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage, data.range, data.minDamageRange, data.minDamagePergentage);
		}
	}


	public override void FinishAttack()
	{
	}


	public override void Drop()
	{
		base.Drop();
		MiniGunPool.Instance.ReturnItem(this);
	}
}
