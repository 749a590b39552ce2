/*
 * Weapon that fires three parallel bullets per ready Attack, all using the holder's rotation and
 * aim direction, each dealing a third of the damage. Drop returns the gun to TriplePool.
 */
using UnityEngine;

/// <summary>
/// نوع اسلحه سه شلیک و عملکرد آن
/// </summary>
public class Triple : RangeWeapon
{
	private Bullet bullet;


	public override void Attack()
	{
		if (data.coolDownFinish <= Time.time && data.ammo > 0)
		{
			data.coolDownFinish = Time.time + data.coolDown;
			Quaternion rotation = weaponHolder.transform.rotation;
			Vector3 eulerAngle = rotation.eulerAngles;
			data.ammo--;
			Vector2 bulletPos = weaponHolder.position + weaponHolder.Direction * 3;
			// Built from the aim angle plus 90, so the offset is perpendicular to the shot and
			// scaled to two thirds of DegtoVector2's result.
			Vector2 sideOffset = Utilities.DegtoVector2(eulerAngle.z + 90) / 1.5f;

			bullet = BulletPool.Instance.GetItem();
			// The middle bullet starts half a Direction behind the two side bullets. Damage uses
			// integer division, so 10 gives 3 per bullet.
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos - weaponHolder.Direction/2, rotation, Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage/3, data.range, data.minDamageRange, data.minDamagePergentage);
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos + sideOffset, rotation, Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 3, data.range, data.minDamageRange, data.minDamagePergentage);
			
			bullet = BulletPool.Instance.GetItem();
			if (bullet != null)
				bullet.Fire(weaponHolder.owner, bulletPos - sideOffset, rotation, Utilities.DegtoVector2(eulerAngle.z) * speed, data.damage / 3, data.range, data.minDamageRange, data.minDamagePergentage);
		}
	}


	public override void FinishAttack()
	{
	}


	public override void Drop()
	{
		base.Drop();
		TriplePool.Instance.ReturnItem(this);
	}
}
