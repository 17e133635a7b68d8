// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the configured products with the prices of its
// catalogue (US dollars) and answers every purchase unpaid (declined); only a test's own call to
// FakeStore.ApprovePurchase approves one; restore finds nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Only the price fields exist here; Unity IAP's product metadata also carries a localized
        /// title and description.
        /// </summary>
        internal ProductMetadata(string priceString, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }

        public string localizedPriceString { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        internal Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (string.Equals(p.definition.id, id, StringComparison.Ordinal))
                {
                    return p;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules passed in are ignored here, whereas in Unity IAP they decide which store the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped here, since ProductDefinition keeps only the id, while Unity
        /// IAP keeps the type on the definition. Adding an id a second time replaces the earlier
        /// entry, so the store lists each id once.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => string.Equals(p.id, id, StringComparison.Ordinal));
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public interface IStoreListener
    {
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        // The store answers on the next frame, as the real one answers asynchronously: by then every Awake of the
        // scene has run (IAPManager is built in ShopWindow.Awake and its OnInitialized reads DiscountOffer.Instance).
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }
            FakeStore.Initialize(listener, builder);
        }
    }

    // The store itself. Nothing in here approves a purchase: every purchase the game asks for is answered declined,
    // unless a test calls ApprovePurchase.
    public static class FakeStore
    {
        // The store's price list, in US dollars: the products the game lists; each discounted one costs less.
        private static readonly Dictionary<string, decimal> catalogue = new Dictionary<string, decimal>
        {
            { "studio.selvobex.almostthere.stars", 0.99m },
            { "studio.selvobex.almostthere.1pass", 0.99m },
            { "studio.selvobex.almostthere.4passes", 2.99m },
            { "studio.selvobex.almostthere.4passes_disc", 1.49m },
            { "studio.selvobex.almostthere.unlimited", 5.99m },
            { "studio.selvobex.almostthere.unlimited_disc", 2.99m }
        };
        private static List<PendingAnswer> answers = new List<PendingAnswer>();
        private static StoreController current;
        private static bool hooked;

        private class PendingAnswer
        {
            public int askedAt;
            public Action deliver;
            public string purchaseId;
        }

        private class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public readonly IStoreListener listener;
            private readonly ProductCollection collection;

            public StoreController(IStoreListener listener, ProductCollection collection)
            {
                this.listener = listener;
                this.collection = collection;
            }

            public ProductCollection products
            {
                get { return collection; }
            }

            public void InitiatePurchase(string productId)
            {
                Product product = collection.WithID(productId);
                if (product == null)
                {
                    Engine.Print("[Store] purchase of unknown product " + productId + " asked: unavailable");
                    return;
                }
                Engine.Print("[Store] purchase of " + productId + " asked: no payment made, it will be declined");
                Queue(new PendingAnswer
                {
                    purchaseId = productId,
                    deliver = () =>
                    {
                        Engine.Print("[Store] purchase of " + productId + " failed: " + PurchaseFailureReason.PaymentDeclined);
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T)
                {
                    return (T)(object)this;
                }
                return default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.Print("[Store] restore transactions asked: nothing to restore");
                Queue(new PendingAnswer
                {
                    deliver = () =>
                    {
                        if (callback != null)
                        {
                            // The callback always gets false here, which Unity IAP uses for a
                            // restore that failed, not for one that succeeded and found nothing.
                            callback(false);
                        }
                    }
                });
            }
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> list = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                list.Add(new Product(definition, MetadataFor(definition.id)));
            }
            StoreController controller = new StoreController(listener, new ProductCollection(list.ToArray()));
            current = controller;
            Engine.Print("[Store] initializing with " + list.Count + " products");
            Queue(new PendingAnswer
            {
                deliver = () =>
                {
                    Engine.Print("[Store] initialized");
                    listener.OnInitialized(controller, controller);
                }
            });
        }

        /// <summary>
        /// For tests only: the store reports a paid purchase of <paramref name="productId"/> to the game's listener
        /// (ProcessPurchase), at once. A purchase of that product the game asked for and that is not answered yet is
        /// answered paid instead of declined. Without such a one, the paid purchase is delivered all the same, as the
        /// real store delivers one paid outside the game. The store must be initialized and list the product.
        /// </summary>
        public static PurchaseProcessingResult ApprovePurchase(string productId)
        {
            if (current == null)
            {
                throw new InvalidOperationException("The store is not initialized (no IStoreListener yet).");
            }
            Product product = current.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("The store lists no product " + productId, "productId");
            }
            answers.RemoveAll(a => string.Equals(a.purchaseId, productId, StringComparison.Ordinal));
            Engine.Print("[Store] purchase of " + productId + " paid (approved by a test)");
            PurchaseProcessingResult result = current.listener.ProcessPurchase(new PurchaseEventArgs(product));
            Engine.Print("[Store] purchase of " + productId + " processed: " + result);
            return result;
        }

        private static ProductMetadata MetadataFor(string id)
        {
            decimal price;
            if (catalogue.TryGetValue(id, out price))
            {
                return new ProductMetadata(price.ToString("0.00", CultureInfo.InvariantCulture), "USD", price);
            }
            return new ProductMetadata(string.Empty, string.Empty, 0m);
        }

        private static void Queue(PendingAnswer answer)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
            answer.askedAt = Time.frameCount;
            answers.Add(answer);
        }

        // Answers what was asked in an earlier frame.
        private static void Tick()
        {
            int now = Time.frameCount;
            List<PendingAnswer> due = answers.FindAll(a => a.askedAt < now);
            foreach (PendingAnswer answer in due)
            {
                if (answers.Remove(answer))
                {
                    answer.deliver();
                }
            }
        }
    }
}
