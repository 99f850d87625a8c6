// Stand-in for the app store behind Unity IAP (Unity can't run here): it initializes with the products the game gives it,
// priced from its own catalog (Stubs/catalog.json), and answers every purchase unpaid (PaymentDeclined) on the next frame.
// Only a test's own call to PayNextPurchase makes the next purchase pay; its receipt is signed with this process's key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using StandIns;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        internal const string StoreName = GooglePlay.Name;

        private static readonly ECDsa Key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        internal static readonly byte[] PublicKey = Key.ExportSubjectPublicKeyInfo();

        private static bool _payNext;

        private class Catalog
        {
            public string isoCurrencyCode = "USD";
            public string currencySymbol = "$";
            public decimal defaultPrice = 0.99m;
            public Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        }

        // Test hook: the next purchase is paid. Nothing in the game or the player calls it.
        public static void PayNextPurchase()
        {
            _payNext = true;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[store] initialize with " + builder.Products.Count + " products");
            PluginRunner.NextFrame(() =>
            {
                if (IsGone(listener)) return;
                if (builder.Products.Count == 0)
                {
                    Debug.Log("[store] no products available");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var catalog = ReadCatalog();
                var products = builder.Products.Select(d => new Product(d, Price(catalog, d))).ToList();
                Debug.Log("[store] initialized: " + string.Join(", ", products.Select(p =>
                    p.definition.id + " " + p.metadata.localizedPriceString + " " + p.metadata.isoCurrencyCode)));
                var controller = new Controller(listener, new ProductCollection(products));
                listener.OnInitialized(controller, controller);
            });
        }

        private static Catalog ReadCatalog()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Stubs", "catalog.json");
            try
            {
                return JsonConvert.DeserializeObject<Catalog>(File.ReadAllText(path)) ?? new Catalog();
            }
            catch (Exception e)
            {
                Debug.LogError("[store] cannot read the catalog " + path + ": " + e.Message);
                return new Catalog();
            }
        }

        private static ProductMetadata Price(Catalog catalog, ProductDefinition definition)
        {
            decimal price;
            if (!catalog.prices.TryGetValue(definition.storeSpecificId, out price)
                && !catalog.prices.TryGetValue(definition.id, out price))
            {
                price = catalog.defaultPrice;
            }
            // The price string is the catalog's symbol plus two decimals in invariant culture,
            // e.g. 0.99 with "$" gives "$0.99", whatever the user's locale; a real store formats
            // it for the user's locale.
            var text = catalog.currencySymbol + price.ToString("0.00", CultureInfo.InvariantCulture);
            return new ProductMetadata(price, text, catalog.isoCurrencyCode);
        }

        private static bool IsGone(IStoreListener listener)
        {
            var unityObject = listener as Object;
            return unityObject is not null && unityObject == null;
        }

        // A receipt as the store issues it: the payload and its signature by this process's key.
        private static string IssueReceipt(Product product, string transactionId)
        {
            var payload = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {"packageName", Application.identifier},
                {"productId", product.definition.storeSpecificId},
                {"orderId", transactionId},
                {"purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}
            });
            var signature = Key.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256);
            return JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {"Store", StoreName},
                {"TransactionID", transactionId},
                {"Payload", payload},
                {"Signature", Convert.ToBase64String(signature)}
            });
        }

        private class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;

            public ProductCollection products { get; }

            public Controller(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                var paid = _payNext;
                _payNext = false;
                Debug.Log("[store] purchase " + product.definition.id + " (" + product.definition.storeSpecificId + ") "
                          + product.metadata.localizedPriceString + ": " + (paid ? "paid" : "payment declined"));
                PluginRunner.NextFrame(() =>
                {
                    if (IsGone(_listener)) return;
                    if (!paid)
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = "GPA." + Guid.NewGuid().ToString("N");
                    product.receipt = IssueReceipt(product, product.transactionID);
                    var result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    Debug.Log("[store] purchase " + product.definition.id + " processed: " + result);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default;
            }

            /// <summary>
            /// This reports success without replaying any purchase; on the App Store, restoring
            /// calls ProcessPurchase again for each owned non-consumable before the callback.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[store] restore transactions: nothing to restore");
                callback?.Invoke(true);
            }
        }
    }
}
