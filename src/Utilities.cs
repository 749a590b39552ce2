using UnityEngine;

public static class Utilities
{
    public static readonly Vector3 v3_one = Vector3.one;

    /// <summary>Unit vector pointing at the given angle in degrees.</summary>
    public static Vector2 DegtoVector2(float deg)
    {
        float rad = deg * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }
}
