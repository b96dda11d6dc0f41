// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes with the configured products; a purchase answers unpaid unless a test paid for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Host;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { UserCancelled }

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
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    // Only for the scripts' collection initializer; the stand-in sells under the product id.
    public class IDs : IEnumerable
    {
        public void Add(string id, params string[] stores) { }

        IEnumerator IEnumerable.GetEnumerator() { yield break; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// This is always true here, while in Unity IAP it follows what the store reports for the
        /// product.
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
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        static bool payNext;
        static int transactions;

        static StandardPurchasingModule()
        {
            Frames.Reset += () => payNext = false;
        }

        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();

        /// <summary>Test hook: the NEXT purchase, and only that one, is paid. Nothing else pays.</summary>
        public static void PayNextPurchaseForTest() => payNext = true;

        internal static string TakePayment()
        {
            if (!payNext)
                return null;
            payNext = false;
            return "test-transaction-" + (++transactions);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule first) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store ids are ignored and every product gets the fixed price string $4.99, while
            // Unity IAP takes the localized price from the store.
            products.all.Add(new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedPriceString = "$4.99" }
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreController(listener, builder.products);
            // Initialization always succeeds and OnInitializeFailed is never called, though Unity
            // IAP calls it when the store cannot be reached.
            Frames.Post(() =>
            {
                Device.Print("store", "initialized: " + string.Join(", ", builder.products.all.Select(p => p.definition.id + " " + p.metadata.localizedPriceString)));
                listener.OnInitialized(store, store);
            });
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public T GetExtension<T>() => default(T);

        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            Device.Print("store", "purchase " + id + " " + product.metadata.localizedPriceString);
            string transaction = StandardPurchasingModule.TakePayment();
            Frames.Post(() =>
            {
                if (transaction == null)
                {
                    Device.Print("store", "purchase " + id + " not paid: " + PurchaseFailureReason.UserCancelled);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                // The receipt always names Google Play and has an empty payload whatever the
                // platform, while Unity IAP names the store that made the sale.
                product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"\"}";
                Device.Print("store", "purchase " + id + " paid: " + transaction);
                // The result that ProcessPurchase returns is ignored here, while Unity IAP keeps a
                // purchase pending when the listener answers Pending.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }
}
