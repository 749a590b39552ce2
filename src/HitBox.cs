using UnityEngine;

/// <summary>A character's hit area (layer GameLayers.HitBox); Owner is the Character above it.</summary>
public class HitBox : MonoBehaviour
{
    private Character owner;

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
