/*
 * Keeps currency totals in PlayerPrefs and tells listeners of each change. CurrencyData reads and
 * writes its total straight through a save key, so every read goes to PlayerPrefs and the value
 * survives restarts. Add writes the new sum, then passes it to the callback given at construction.
 * CurrencyManager builds the star currency at wake under the key StarCurrency and forwards each
 * new total to the static OnStarCurrencyChanged event.
 */
using System;
using UnityEngine;

namespace DalraVo.Currency
{
    /// <summary>
    /// A saved amount of one currency; Add reports the new total.
    /// </summary>
    public class CurrencyData
    {
        private readonly string saveKey;
        private readonly Action<int> onChanged;

        public string Name { get; private set; }

        /// <summary>
        /// Defaults to 0 when nothing is saved under the key.
        /// </summary>
        public int TotalAmount
        {
            get { return PlayerPrefs.GetInt(saveKey, 0); }
            private set { PlayerPrefs.SetInt(saveKey, value); }
        }

        public CurrencyData(string name, string saveKey, Action<int> onChanged)
        {
            Name = name;
            this.saveKey = saveKey;
            this.onChanged = onChanged;
        }

        public void Add(int amount)
        {
            // Reads, adds and writes back; a negative amount lowers the total.
            TotalAmount += amount;
            if (onChanged != null)
            {
                onChanged(TotalAmount);
            }
        }
    }

    public class CurrencyManager : MonoBehaviour
    {
        private static CurrencyManager instance;
        public static CurrencyManager Instance { get { return instance; } }

        public static event Action<int> OnStarCurrencyChanged;

        [SerializeField] private string starName = "Star";

        private CurrencyData starCurrency;
        public CurrencyData StarCurrency { get { return starCurrency; } }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            // The lambda looks up the static event at each change, so listeners added after wake
            // still hear it.
            starCurrency = new CurrencyData(starName, "StarCurrency", total =>
            {
                if (OnStarCurrencyChanged != null)
                {
                    OnStarCurrencyChanged(total);
                }
            });
        }
    }
}
