// Stand-in for the in-app billing store (DalraVo.IAP over UnityEngine.Purchasing): a catalog of the no-ads product; purchases fail unless a test sets AnswerPaid.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Minimal Unity IAP product types plus a singleton store. One frame after Start, the store
    /// builds a one-product catalog from noAdsProductId, noAdsPrice and currencyCode and raises
    /// OnStoreInitialized, or raises OnStoreInitializeFailed when the id is empty. Purchase and
    /// RestorePurchases answer before returning, through IAPListener's static events. They succeed
    /// only while AnswerPaid is set and the product is in the catalog, so calls made before the
    /// catalog exists fail. IAPButton wires its button to Purchase.
    /// </summary>
    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class ProductCollection
    {
        public Product[] all;

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    /// <summary>
    /// Declares only products here, while Unity's IStoreController also declares purchase and
    /// confirmation methods.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}

namespace DalraVo.IAP
{
    public static class IAPListener
    {
        public static event Action<string> OnPurchaseCompleted;
#pragma warning disable 0067
        /// <summary>The stand-in store never leaves a purchase pending.</summary>
        public static event Action<string> OnPurchasePending;
#pragma warning restore 0067
        public static event Action<string> OnPurchaseFailed;

        internal static void Completed(string productId)
        {
            if (OnPurchaseCompleted != null)
            {
                OnPurchaseCompleted(productId);
            }
        }

        internal static void Failed(string productId)
        {
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed(productId);
            }
        }
    }

    public class IAPStoreManager : MonoBehaviour
    {
        private class Controller : IStoreController
        {
            public ProductCollection products { get; set; }
        }

        private static IAPStoreManager instance;
        public static IAPStoreManager Instance { get { return instance; } }

        public static event Action OnStoreInitialized;
        public static event Action OnStoreInitializeFailed;

        public string noAdsProductId = "noads";
        [SerializeField] private decimal noAdsPrice = 2.99m;
        [SerializeField] private string currencyCode = "USD";

        /// <summary>Test switch: the store answers paid (purchases and restores succeed). Nothing else sets it.</summary>
        public bool AnswerPaid;

        public IStoreController StoreController { get; private set; }
        /// <summary>True while restored purchases are being reported.</summary>
        public bool IsNoAdsRestore { get; private set; }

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
        }

        /// <summary>Answers a frame later: a real store's initialisation reports after the scene has started.</summary>
        private IEnumerator Start()
        {
            yield return null;
            if (string.IsNullOrEmpty(noAdsProductId))
            {
                Debug.Log("Store: would fail to initialise, no products");
                if (OnStoreInitializeFailed != null)
                {
                    OnStoreInitializeFailed();
                }
                yield break;
            }
            Debug.Log("Store: would initialise with product " + noAdsProductId);
            Product product = new Product
            {
                definition = new ProductDefinition { id = noAdsProductId, storeSpecificId = noAdsProductId },
                metadata = new ProductMetadata { isoCurrencyCode = currencyCode, localizedPrice = noAdsPrice }
            };
            StoreController = new Controller { products = new ProductCollection { all = new[] { product } } };
            if (OnStoreInitialized != null)
            {
                OnStoreInitialized();
            }
        }

        public bool HasProductInCatalog(string productId)
        {
            return GetProduct(productId) != null;
        }

        public Product GetProduct(string productId)
        {
            return StoreController != null ? StoreController.products.WithID(productId) : null;
        }

        public void Purchase(string productId)
        {
            bool paid = AnswerPaid && HasProductInCatalog(productId);
            Debug.Log("Store: would charge for " + productId + (paid ? ": paid" : ": unpaid, failed"));
            if (paid)
            {
                IAPListener.Completed(productId);
            }
            else
            {
                IAPListener.Failed(productId);
            }
        }

        /// <summary>Reports owned products as completed with IsNoAdsRestore set; an unpaid store owns none.</summary>
        public void RestorePurchases()
        {
            Debug.Log("Store: would restore purchases" + (AnswerPaid ? ": " + noAdsProductId : ": none"));
            if (AnswerPaid && HasProductInCatalog(noAdsProductId))
            {
                IsNoAdsRestore = true;
                IAPListener.Completed(noAdsProductId);
                IsNoAdsRestore = false;
            }
        }
    }

    public class IAPButton : MonoBehaviour
    {
        public Button button;
        public string productId;

        private void Start()
        {
            button.onClick.AddListener(() => IAPStoreManager.Instance.Purchase(productId));
        }

        public void ShowButton()
        {
            button.gameObject.SetActive(true);
        }

        public void HideButton()
        {
            button.gameObject.SetActive(false);
        }
    }
}
