// Stand-in for Unity IAP (not the billing service): Initialize answers the listener with the products added to the
// builder, and each purchase is answered by the purchasing module handed to ConfigurationBuilder.Instance. The standard
// module answers every purchase unpaid (PaymentDeclined) and Apple restore answers false; there is no switch to paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>A store behind Unity IAP: it answers each purchase.</summary>
    public interface IPurchasingModule
    {
        /// <summary>Answers a purchase of the product: null when it is paid, else why it failed.</summary>
        PurchaseFailureReason? Purchase(Product product);
    }

    /// <summary>The store of the platform: without a store to take payment, it answers every purchase unpaid.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        PurchaseFailureReason? IPurchasingModule.Purchase(Product product)
        {
            return PurchaseFailureReason.PaymentDeclined;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly IPurchasingModule module;
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder(IPurchasingModule module)
        {
            this.module = module;
        }

        /// <summary>A configuration whose purchases the first module answers.</summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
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
        /// <summary>Answers listener.OnInitialized with a controller that sells the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder);
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly IPurchasingModule module;

            internal Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                module = builder.module;
                products = new ProductCollection(builder.products.Select(d => new Product(d)));
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(products.WithID(productId));
            }

            /// <summary>Asks the module; a paid purchase gets a receipt and goes to ProcessPurchase, else to OnPurchaseFailed.</summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                PurchaseFailureReason? failure = module.Purchase(product);
                if (failure.HasValue)
                {
                    listener.OnPurchaseFailed(product, failure.Value);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString();
                product.receipt = "{\"Store\":\"" + module.GetType().Name + "\",\"TransactionID\":\"" + product.transactionID + "\"}";
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            /// <summary>There is no store account to restore from: the answer is always false.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
