using UnityEngine;

public class BunnyPerception : MonoBehaviour
{
    [SerializeField] private float wanderChangeTime = 2f;

    private Bunny bunny;
    private Vector2 wanderDirection;
    private float nextWanderChange;

    private void Awake()
    {
        bunny = GetComponent<Bunny>();
    }

    /// <summary>
    /// Away from the nearest character in detection range once health is at CriticHealth or below,
    /// else towards a random point of the map, picked anew every wanderChangeTime seconds.
    /// </summary>
    public Vector2 GetDirection()
    {
        if (bunny.Health <= bunny.CriticHealth)
        {
            Character nearest = Character.FindNearest(bunny, Values.Instance.CharacterDetectionRange);
            if (nearest != null)
            {
                return (bunny.position - nearest.position).normalized;
            }
        }
        if (nextWanderChange <= Time.time)
        {
            nextWanderChange = Time.time + wanderChangeTime;
            wanderDirection = ((Vector2)(GameManager.Instance.GetRandomPosition(8) - bunny.position)).normalized;
        }
        return wanderDirection;
    }

    public void ResetPerception()
    {
        wanderDirection = Vector2.zero;
        nextWanderChange = 0;
    }
}
