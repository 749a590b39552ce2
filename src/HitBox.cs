using UnityEngine;

/// <summary>A character's hit area (layer GameLayers.HitBox); Owner defaults to the Character above it.</summary>
public class HitBox : MonoBehaviour
{
    [SerializeField] private Character owner;

    public Character Owner
    {
        get
        {
            if (owner == null)
            {
                owner = GetComponentInParent<Character>();
            }
            return owner;
        }
    }
}
