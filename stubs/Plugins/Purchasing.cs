// Stand-in for Unity IAP (UnityEngine.Purchasing): products initialise, every purchase answers unpaid unless a test makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>
    /// Store-specific ids of one product: { { id, GooglePlay.Name } }.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                storeIds[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        private readonly GooglePlayConfiguration googlePlayConfiguration = new GooglePlayConfiguration();

        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored; Unity IAP uses them to choose the stores it binds.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Only the Google Play configuration exists here, so any other configuration type, such as
        /// Apple's, throws, while Unity IAP binds one for each store of the module.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            if (googlePlayConfiguration is T configuration)
            {
                return configuration;
            }
            throw new ArgumentException("No binding for configuration type " + typeof(T));
        }

        /// <summary>
        /// storeIDs is ignored, so each product keeps its own id in every store, unlike Unity IAP,
        /// which maps the store-specific ids.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;

            public void SetPublicKey(string key)
            {
                publicKey = key;
            }
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public decimal localizedPrice { get; private set; }

        internal ProductMetadata(string title, decimal price)
        {
            localizedTitle = title;
            localizedPrice = price;
            localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    /// <summary>
    /// Switch of the billing stand-in: purchases answer PaymentDeclined until a test makes them pay.
    /// </summary>
    public static class BillingStandIn
    {
        internal static bool purchasesPay;

        public static void SetTestPurchasesPay(bool pay)
        {
            purchasesPay = pay;
        }
    }

    /// <summary>
    /// Initialisation answers on the next loop step with one product per AddProduct, priced from a
    /// fixed table in the order the products were added.
    /// </summary>
    public static class UnityPurchasing
    {
        private static readonly decimal[] prices = { 0.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.Post(() =>
            {
                if (builder.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }

                Product[] products = new Product[builder.products.Count];
                for (int i = 0; i < products.Length; i++)
                {
                    ProductDefinition definition = builder.products[i];
                    // The price follows only the position in builder.products: the fourth product
                    // gets 19.99 ("$19.99"), and the seventh and later all get 99.99. The title is
                    // the product id, where Unity IAP reads both from the store.
                    products[i] = new Product(definition, new ProductMetadata(definition.id, prices[Math.Min(i, prices.Length - 1)]));
                }
                listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new StoreExtensions());
            });
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private int transactionCount;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                    return;
                }

                EngineLoop.Post(() =>
                {
                    if (!BillingStandIn.purchasesPay)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }

                    transactionCount++;
                    product.transactionID = "local-" + transactionCount;
                    product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID
                        + "\",\"Payload\":\"" + productId + "\"}";
                    // The returned PurchaseProcessingResult is ignored, so Pending changes nothing
                    // here. Unity IAP holds a Pending purchase until ConfirmPendingPurchase, which
                    // in this stub only logs.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                Debug.Log("Purchase confirmed: " + product.definition.id);
            }
        }

        private class StoreExtensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T extension)
                {
                    return extension;
                }
                return default(T);
            }

            /// <summary>
            /// This answers true on the next loop step without restoring anything, where Unity IAP
            /// asks the App Store.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                EngineLoop.Post(() => callback?.Invoke(true));
            }
        }
    }
}
