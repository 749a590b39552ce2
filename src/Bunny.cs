/*
 * A pooled enemy character that steers each frame by adding its perception's direction to its
 * current heading. When killed by a hit it drops a golden egg at its body's position. Its Die
 * override hands it back to BunnyManager's pool before running the base death. Its AI type sets a
 * critical-health threshold as a fraction of the maximum character health.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bunny : Character
{
    private AIType aiType;
    public AIType AIType
    {
        get => aiType;
        // Integer division sets the threshold: Coward gets a third of the maximum and any other
        // type a fifth, so a maximum of 100 gives 33 or 20.
        private set
        {
            aiType = value;
            if (aiType == AIType.Coward)
            {
                criticHealth = Values.Instance.MaxCharacterHealth / 3;
            }
            else
            {
                criticHealth = Values.Instance.MaxCharacterHealth / 5;
            }
        }
    }
    public BunnyPerception perception;

    private int criticHealth;
    public int CriticHealth { get => criticHealth; }

    private int indexInField;
    public int IndexInField { get => indexInField; set => indexInField = value; }
    public SpriteRenderer TargetPoint;

    protected override void Awake()
    {
        index = transform.GetSiblingIndex();
        powerUpList = new List<PowerUpType>();
    }

    // Use this for initialization
    protected void Start()
    {
        // Setting through the property rather than the field is what fills criticHealth.
        this.AIType = AIType.Coward;
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (IsAlive)
        {
            // The sum is normalized, so the heading stays unit length and turns gradually toward
            // the perceived direction instead of snapping to it.
            MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
            if (!isAutoAimActive)
            {
                rotationDirection = MoveDirection;
            }
        }
        base.Update();
    }

    public override void BunnyInit(Vector3 pos)
    {
        AutoAimActive = false;
        base.BunnyInit(pos);
        this.perception.ResetPerception();
        TargetPoint.color = new Color(1, 1, 1, 0);
    }

    protected override void TargetColorChange(Color c)
    {
        base.TargetColorChange(c);
        TargetPoint.color = c;
    }

    public override void GetHit(int amount, Character enemy = null)
    {
        // The alive state is captured before the base hit so that the egg is dropped only on the
        // hit that kills, not on later hits to a dead bunny.
        bool alive = IsAlive;
        base.GetHit(amount, enemy);

        Hiding = false;
        if (Health <= 0 && alive != IsAlive)
        {
            if (enemy != null && enemy.Index == GameManager.Instance.playerCharacter.Index && isBunny)
            {
                
            }
            MapGenerator.Instance.LocateAnGoldenEgg(rigidbody.position);
        }
    }

    protected override void Die()
    {
        BunnyManager.Instance.ReturnItem(this);
        base.Die();
    }

    /// <summary>
    /// Runs the base death without returning to the pool; BunnyManager.ReturnAll needs this because
    /// it removes bunnies from its own list and returns them itself.
    /// </summary>
    public void Kill()
    {
        base.Die();
    }
}
