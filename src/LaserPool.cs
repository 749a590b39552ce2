/*
 * Singleton pool of Laser objects, warmed to Values.Instance.LaserCount. Items are deactivated
 * when returned and reactivated when taken, and GetItem returns null once the queue is empty.
 */
using UnityEngine;

public class LaserPool : Pool<Laser>
{
	private static LaserPool instance;

	public static LaserPool Instance { get { return instance; } }

	private Laser temp;


	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(gameObject);
		SetInitialPosition(Vector3.one * 1000);
		Warm(Values.Instance.LaserCount);
	}


	public override void ReturnItem(Laser item)
	{
		item.gameObject.SetActive(false);
		base.ReturnItem(item);
	}


	public override Laser GetItem()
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
