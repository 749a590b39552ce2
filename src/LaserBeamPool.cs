using UnityEngine;

/// <summary>
/// روش کار پولینگ را باید حتما بدانید
/// </summary>
public class LaserBeamPool : Pool<LaserBeam>
{
	private static LaserBeamPool instance;

	public static LaserBeamPool Instance { get { return instance; } }


	/// <summary>
	/// Parks pooled beams at (2000,2000,2000) and creates LaserBeamCount of them up front.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(gameObject);
		SetInitialPosition(Vector3.one * 2000);
		Warm(Values.Instance.LaserBeamCount);
	}

}
