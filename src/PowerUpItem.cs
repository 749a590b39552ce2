/*
 * UI slot for one power-up type that counts pickups. The slot is shown on the first increase, the
 * number appears only above one, and ResetItem zeroes the count and hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpItem : MonoBehaviour
{
    [SerializeField]
    private PowerUpType powerUpType;

    public Text countText;

    private int count;

    public PowerUpType PowerUpType
    {
        get
        {
            return powerUpType;
        }
    }

    public int Count
    {
        get
        {
            return count;
        }
        private set
        {
            count = value;
            // Counts of 0 and 1 show empty text; a number appears from 2 upward.
            if (count > 1)
            {
                countText.text = count.ToString();
            }
            else
            {
                countText.text = string.Empty;
            }
        }
    }

    public void IncreaseCount()
    {
        Count++;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public void ResetItem()
    {
        Count = 0;
        gameObject.SetActive(false);    
    }
}
