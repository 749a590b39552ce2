/*
 * Melee weapon held by a character. Equip shows the sprite and sizes the box collider from the
 * data passed to SetWeapon. Attack restarts the attack animation once the cooldown has passed.
 * GiveDamage hits up to three other characters in a box ahead of the owner.
 */
using UnityEngine;

public class MeleeWeaponHolder : WeaponHolder
{
	private MeleeWeaponData data;

	public Animator animator;

	private Collider2D[] enemies;

	[SerializeField]
	private BoxCollider2D weaponCollider;

    private float coolDownFinish;

	private Character tempCharacter;

    public MeleeWeaponData Data
    {
        get
        {
            return data;
        }
    }

    public float CoolDownFinish
    {
        get
        {
            return coolDownFinish;
        }
    }

    private void Awake()
	{
		enemies = new Collider2D[3];
    }

	public void SetWeapon(MeleeWeaponData data)
	{
		this.data = data;
	}

	public override void Equip()
	{
		base.Equip();

        SetWeaponVisual(data.gameSprite);
        animator.Play("Attack", -1, 1f);

		weaponCollider.size = data.gameSize;

		Vector2 offset = weaponCollider.offset;
		// Places the collider just past its own half width. For example, a width of 2 gives
		// offset.x = 2 * 0.51 + 0.37 = 1.39.
		offset.x = weaponCollider.size.x * 0.51f + 0.37f;
		weaponCollider.offset = offset;
	}

	public override void Attack()
	{
		if (coolDownFinish <= Time.time)
		{
			animator.Play("Attack", -1, 0f);
			coolDownFinish = Time.time + data.coolDown;
		}
    }

	public void GiveDamage()
	{
		for (int i = Physics2D.OverlapBoxNonAlloc((Vector2)transform.position + owner.MoveDirection * 2f, new Vector2(4.5f, 3f), owner.rigidbody.rotation,
            enemies, 1 << GameLayers.HitBox.Value), count = 0; count < i; count++)
		{
            tempCharacter = enemies[count].GetComponent<HitBox>().Owner;
			if (tempCharacter.Index != owner.Index)
			{
                tempCharacter.GetHit(data.damage, owner);
			}
        }
    }
}
