// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension, .Security; not available here). Initialising gives the
// declared products at once, priced as Unity's own editor store prices them. Every purchase is answered as unpaid
// (OnPurchaseFailed with PaymentDeclined) unless UnityPurchasing.PurchaseAnswer says it was paid; only tests set that.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists in this stub, while Unity IAP's ProductType also has NonConsumable
    /// and Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { NoProductsAvailable }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, decimal price, string currencyCode) { localizedPriceString = priceString; localizedPrice = price; isoCurrencyCode = currencyCode; }
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }
        public Product[] all { get; private set; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Exists(p => p.id == id)) products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        /// <summary>
        /// Every T gets the one Google Play configuration, so asking for any other extension type
        /// throws InvalidCastException here, while Unity IAP returns the configuration registered
        /// for that type.
        /// </summary>
        public T Configure<T>() { return (T)(object)googlePlay; }

        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string PublicKey;
            /// <summary>
            /// The key is only kept, and nothing in this stub reads it.
            /// </summary>
            public void SetPublicKey(string key) { PublicKey = key; }
        }
    }

    public static class UnityPurchasing
    {
        // The billing answer to a purchase: true = paid. Stays unpaid except where a test sets it.
        public static Func<Product, bool> PurchaseAnswer = product => false;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            Product[] all = builder.products.ConvertAll(d => new Product(d, new ProductMetadata("$0.01", 0.01m, "USD"))).ToArray();
            listener.OnInitialized(new StoreController(listener, new ProductCollection(all)), new ExtensionProvider());
        }

        class ExtensionProvider : IExtensionProvider { }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;
            int transactions;
            public StoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
                if (!PurchaseAnswer(product)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.transactionID = "T" + (++transactions);
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                // The returned PurchaseProcessingResult is dropped here, so a Pending answer
                // leaves nothing outstanding, whereas Unity IAP keeps such a transaction pending
                // until ConfirmPendingPurchase is called for it.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// This stub does nothing here because no purchase is ever held pending, unlike Unity
            /// IAP, where this call completes a pending transaction.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreCallback { }

    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }
}

namespace UnityEngine.Purchasing.Security
{
    internal static class NamespaceAnchor { }
}
