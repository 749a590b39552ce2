/*
 * Singleton pool of ShotGun objects, warmed to Values.Instance.ShotGunCount. Returned guns are
 * deactivated and taken guns reactivated, and GetItem returns null when the queue is empty.
 */
using UnityEngine;

public class ShotGunPool : Pool<ShotGun>
{
	private static ShotGunPool instance;

	public static ShotGunPool Instance { get { return instance; } }

	private ShotGun temp;


	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(gameObject);
		SetInitialPosition(Vector3.one * 1000);
		Warm(Values.Instance.ShotGunCount);
	}


	public override void ReturnItem(ShotGun item)
	{
		item.gameObject.SetActive(false);
		base.ReturnItem(item);
	}


	public override ShotGun GetItem()
	{
		if (items.Count > 0)
		{
			temp = items.Dequeue();
			temp.gameObject.SetActive(true);
			return temp;
		}
		return null;
	}
}
