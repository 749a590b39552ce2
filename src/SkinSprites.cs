using System;
using UnityEngine;

/// <summary>
/// One sprite per character part (6).
/// </summary>
[Serializable]
public class SkinSprites
{
    public Sprite[] sprites = new Sprite[6];
}
