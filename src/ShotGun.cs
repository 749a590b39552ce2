/*
 * Spread weapon. Each Attack after the cooldown, with ammo left, spends one ammo and fires five
 * pooled bullets from a single point 2.9 units ahead, each dealing a fifth of the weapon damage.
 * Drop returns the gun to ShotGunPool.
 */
using UnityEngine;

/// <summary>
///  نوع اسلحه و کار هایی که باید برای آن انجام شود
/// </summary>
public class ShotGun : RangeWeapon
{
	private Bullet bullet;


	public override void Attack()
	{
		if (data.coolDownFinish <= Time.time && data.ammo > 0)
		{
			Vector3 eulerAngle = weaponHolder.transform.rotation.eulerAngles;
			data.coolDownFinish = Time.time + data.coolDown;
			data.ammo--;
			Vector3 bulletPos = weaponHolder.position + weaponHolder.Direction * 2.9f;

			bullet = BulletPool.Instance.GetItem();
			// Integer division: damage 12 gives 2 per bullet (10 in total), and damage below 5
			// gives 0.
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage/5, data.range, data.minDamageRange, data.minDamagePergentage);
			// Starting from aim angle A, the five bullets go out at A, A-7.5, A-15, A+7.5 and
			// A+15, a 30 degree fan.
			eulerAngle.z -= 7.5f;
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 5, data.range, data.minDamageRange, data.minDamagePergentage);
			eulerAngle.z -= 7.5f;
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 5, data.range, data.minDamageRange, data.minDamagePergentage);

			// Adding 22.5 jumps from A-15 to A+7.5, moving to the other side of the aim line.
			eulerAngle.z += 22.5f;
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 5, data.range, data.minDamageRange, data.minDamagePergentage);
			eulerAngle.z += 7.5f;
			// Each empty-pool fetch skips only that one pellet; the others still fire.
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos, Quaternion.Euler(eulerAngle), Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 5, data.range, data.minDamageRange, data.minDamagePergentage);
		}
	}


	public override void FinishAttack()
	{
	}


	public override void Drop()
	{
		base.Drop();
		ShotGunPool.Instance.ReturnItem(this);
	}
}
