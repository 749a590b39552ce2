/*
 * Singleton pool of MiniGun objects, warmed to Values.Instance.MiniGunCount. Returned guns are
 * deactivated and taken guns reactivated, and GetItem returns null when the queue is empty.
 */
using UnityEngine;

public class MiniGunPool : Pool<MiniGun>
{

	private static MiniGunPool instance;


	public static MiniGunPool Instance { get { return instance; } }
	private MiniGun temp;


	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(gameObject);
		SetInitialPosition(Vector3.one * 1000);
		Warm(Values.Instance.MiniGunCount);
	}


	public override void ReturnItem(MiniGun item)
	{
		item.gameObject.SetActive(false);
		base.ReturnItem(item);
	}

	public override MiniGun GetItem()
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
