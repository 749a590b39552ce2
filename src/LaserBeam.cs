/*
 * Pooled projectile. Fire places and launches the beam and starts a coroutine that measures
 * distance travelled each frame, grows the sprite, scrolls the trail texture, and calls Die once
 * the range is used up. Hit damage falls linearly from the full damage at launch to minDamage at
 * full range. Die stops the coroutine, clears the trail and hands the beam back to LaserBeamPool
 * for reuse.
 */
using UnityEngine;
using System.Collections;

/// <summary>
///  Laser in range.
/// </summary>
public class LaserBeam : MonoBehaviour
{
	private Rigidbody2D rigidbody;
	private TrailRenderer tail;
	private int damage;
	private float remainingDistance;
	private float range;
	private int minDamage;
	private Coroutine dieRoutine;
	private Character hitted;
	private Character owner;
	private bool isAlive;
	private Vector2 offset;
	private Vector3 v3One = Vector3.one;
	private Vector2 v2Zero = Vector2.zero;
	private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

	public Rigidbody2D Rigidbody { get { return rigidbody; } }
	public bool IsAlive { get { return isAlive; } private set { isAlive = value; } }


	private void Awake()
	{
		rigidbody = GetComponent<Rigidbody2D>();
		tail = GetComponent<TrailRenderer>();
		Renderer renderer = GetComponent<SpriteRenderer>();
		// The trail takes the sprite's sorting layer and order so both draw at the same depth.
		tail.sortingLayerName = renderer.sortingLayerName;
		tail.sortingOrder = renderer.sortingOrder;
		tail.enabled = false;
	}


	public void Fire(Character owner, Vector3 position, Quaternion rotation, Vector2 velocity, int damage, float range, int maxDistancePergentage)
	{
		this.owner = owner;
		transform.position = position;
		transform.rotation = rotation;
		Rigidbody.velocity = velocity;
		// Example: damage 40 with maxDistancePergentage 25 gives minDamage 10.
		minDamage = (int)(damage * (maxDistancePergentage / 100f));
		this.damage = damage;
		this.range = range;
		dieRoutine = StartCoroutine(WaitForDie(position));
		tail.enabled = true;
		IsAlive = true;
	}


	public int GetHitDamage()
	{
		// Example: damage 40, minDamage 10, range 20 and remainingDistance 10 give 30 * 0.5 + 10 =
		// 25.
		return (int)((damage - minDamage) * (remainingDistance / range) + minDamage);
	}


	private void Die()
	{
		IsAlive = false;
		if (dieRoutine != null)
		{
			StopCoroutine(dieRoutine);
			dieRoutine = null;
		}
		Rigidbody.velocity = Vector2.zero;
		tail.enabled = false;
		tail.Clear();
		LaserBeamPool.Instance.ReturnItem(this);
	}


	private IEnumerator WaitForDie(Vector3 position)
	{
		offset.x = 0;
		while ((remainingDistance = range - Vector3.Distance(position, transform.position)) > 0)
		{
			// Scale grows from 2 at launch (ratio 1) to 4 at the end of the range (ratio 0).
			transform.localScale = v3One * 2 * (2 - remainingDistance / range);
			// Steps back 0.2 each frame, and the remainder keeps the offset above -1 so the
			// texture loops.
			offset.x = (offset.x - 0.2f) % 1;
			tail.material.SetTextureOffset("_MainTex", offset);
			yield return waitForEndOfFrame;
		}
		// Zeroed so any damage read afterwards is minDamage, and the scale is reset before
		// pooling.
		remainingDistance = 0;
		transform.localScale = v3One;
		Die();
	}


	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.layer == GameLayers.HitBox.Value)
		{
			hitted = coll.GetComponent<HitBox>().Owner;
			// A hit does not end the beam; it keeps flying and can strike further hit boxes.
			hitted.GetHit(GetHitDamage(), owner);
		}
	}

}
