using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character drawn for a skin shot: one image per character part.
/// </summary>
public class SkinshotCanvas : MonoBehaviour
{
    public Image[] images = new Image[6];

    public void SetSkin(int skinIndex)
    {
        Sprite[] sprites = SkinStoreManager.Instance.SkinStore.skins[skinIndex].SkinSprites.sprites;
        for (int i = 0; i < images.Length && i < sprites.Length; i++)
        {
            images[i].sprite = sprites[i];
        }
    }
}
