/*
 * Singleton pool of Triple objects, warmed to Values.Instance.TripleCount. Items are deactivated
 * when returned and reactivated when taken, and GetItem returns null when the queue is empty.
 */
using UnityEngine;

public class TriplePool : Pool<Triple>
{
	private static TriplePool instance;

	public static TriplePool Instance { get { return instance; } }
	private Triple temp;


	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(gameObject);
		SetInitialPosition(Vector3.one * 1000);
		Warm(Values.Instance.TripleCount);
	}


	public override void ReturnItem(Triple item)
	{
		item.gameObject.SetActive(false);
		base.ReturnItem(item);
	}

	public override Triple GetItem()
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
