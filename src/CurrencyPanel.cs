/*
 * Shows the star currency total next to its name, which is pluralised with "s" unless the count is
 * exactly one. The panel refreshes when enabled and then follows CurrencyManager's change event.
 */
using UnityEngine;
using TMPro;
using DalraVo.Currency;

public class CurrencyPanel : MonoBehaviour
{
    public TextMeshProUGUI currencyCountText;
    public TextMeshProUGUI currencyTypeText;

    void OnEnable()
    {
        ShowPanel();
        CurrencyManager.OnStarCurrencyChanged += Handle_StarCountChanges;
    }

    void OnDisable()
    {
        // Paired with the subscription in OnEnable, so a disabled panel stops receiving updates
        // from the static event.
        CurrencyManager.OnStarCurrencyChanged -= Handle_StarCountChanges;
    }

    public void ShowPanel()
    {
        UpdateCount(CurrencyManager.Instance.StarCurrency.TotalAmount);
    }

    void Handle_StarCountChanges(int count)
    {
        UpdateCount(count);
    }

    void UpdateCount(int count)
    {
        currencyCountText.text = count.ToString();
        // Only a count of exactly 1 is singular; 0 gets the plural name.
        if(count == 1)
        {
            currencyTypeText.text = CurrencyManager.Instance.StarCurrency.Name;
        }
        else
        {
            currencyTypeText.text = CurrencyManager.Instance.StarCurrency.Name + "s";
        }
    }
}
