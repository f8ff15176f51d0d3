// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension): the billing service. It initializes with the configured products; a purchase fails as declined unless a test's own call set BillingStandIn.SetPays(true).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum InitializationFailureReason { NoProductsAvailable = 1 }
    public enum PurchaseFailureReason
    {
        ExistingPurchasePending = 1, PaymentDeclined = 5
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        public ProductDefinition(string id) { this.id = storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }

        // The store's listing: the title is the product id, each at 0.99 USD.
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata
            {
                localizedTitle = definition.id,
                localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD"
            };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        internal readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        /// <summary>
        /// The modules are ignored in this stub.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The type is ignored, so all products behave alike here, unlike Unity, which keeps it on
        /// the definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id));
            return this;
        }

        /// <summary>
        /// Always hands back the Google Play settings, so any other T fails the cast, where Unity
        /// returns the matching store's configuration.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)googlePlay; }

        // The app's licence key is not kept: nothing here reads it.
        internal class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { }
        }
    }

    public static class UnityPurchasing
    {
        // On a later frame: OnInitialized with the configured products (then the purchases bought
        // and not yet confirmed are delivered again), or OnInitializeFailed when there are none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.ConvertAll(d => new Product(d)).ToArray();
            SdkAnswers.Later(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new BillingStandIn.Store(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
                foreach (string id in BillingStandIn.Unconfirmed())
                    if (store.products.WithID(id) != null) store.Deliver(store.products.WithID(id));
            });
        }
    }
}
