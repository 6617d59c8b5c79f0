// The billing stand-in: stands in for Unity IAP (UnityEngine.Purchasing), the store plug-in, with the
// few members that PurchaseManager calls. No store is reachable: the products are known but have no
// price, and every purchase answers unpaid (OnPurchaseFailed, PaymentDeclined). Only a test's own call
// to UnityPurchasing.MarkPaid lets the next purchase of that product through, with a receipt.
// Host.Reset clears the marks.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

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
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.WithID(id) == null)
            {
                Product p = new Product();
                p.definition.id = id;
                p.definition.type = type;
                products.all.Add(p);
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly List<string> paid = new List<string>();
        static int transactions;

        [ModuleInitializer]
        internal static void Init()
        {
            Host.OnReset += () => { paid.Clear(); transactions = 0; };
        }

        // Stand-in only, for tests: the next purchase of this product is paid.
        public static void MarkPaid(string productId) { paid.Add(productId); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized runs before Initialize returns here; Unity IAP calls it later, once
            // the store has answered.
            listener.OnInitialized(new Store(listener, builder.products), new Extensions());
        }

        class Extensions : IExtensionProvider { }

        class Store : IStoreController
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p == null)
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                else if (!paid.Remove(productId))
                    listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    p.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + productId + "." + ++transactions + "\",\"Payload\":\"\"}";
                    // The returned Pending or Complete is ignored here; with Unity IAP a Pending
                    // purchase stays open and is delivered again until ConfirmPendingPurchase is
                    // called.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                }
            }
        }
    }
}
