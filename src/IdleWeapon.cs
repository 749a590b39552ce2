/*
 * Weapon lying on the ground; Awake caches its required sprite renderer and circle collider for
 * subclasses.
 */
using UnityEngine;

/// <summary>
/// اسلحه متصل به زمین
/// </summary>
[RequireComponent(typeof(SpriteRenderer), typeof(CircleCollider2D))]
public class IdleWeapon : MonoBehaviour
{
	protected SpriteRenderer renderer;
	protected CircleCollider2D collider;


	private void Awake()
	{
		renderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<CircleCollider2D>();
	}
}
