// Stand-in for the billing service (UnityEngine.Purchasing): the store initialises with the
// products asked for and gives no price; every purchase fails as not paid, unless a test has
// called PayNextPurchase, which makes the next one paid with a receipt whose Payload holds json
// and signature.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public override string ToString() => id + " (" + type + ")";
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here, whereas in Unity IAP it reflects whether the store currently offers
        /// the product.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        static bool payNext;
        static int transactions;

        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void PayNextPurchase() => payNext = true;

        /// <summary>
        /// Calls OnInitialized before returning, with every product the builder added; the real
        /// UnityPurchasing initialises asynchronously and reports to the listener later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (var d in builder.products) store.products.all.Add(new Product { definition = d });
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            /// <summary>
            /// Reports success at once without restoring anything, where the real Apple extension
            /// asks the store first.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);

            public void InitiatePurchase(Product product)
            {
                if (!payNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                payNext = false;
                var id = "T" + ++transactions;
                var json = JsonConvert.SerializeObject(new { orderId = id, productId = product.definition.id, purchaseState = 0 });
                var payload = JsonConvert.SerializeObject(new { json, signature = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(id)) });
                product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = id, Payload = payload });
                // The returned result is ignored here, so no purchase is ever left pending as
                // Unity IAP allows.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
