using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Unity IAP listener. Purchase outcomes go out as PurchasesEventMessage through MessagesSystem.
/// </summary>
public class Purchases : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// True only after OnInitialized. OnInitializeFailed leaves it false.
    /// </summary>
    public bool IsInitialzed => _storeController != null;
    public bool IsInitializing { get; private set; }

    /// <summary>
    /// Matches the platform check in RestorePurchases.
    /// </summary>
    public bool IsRestoreSupported => Application.platform == RuntimePlatform.IPhonePlayer ||
                                      Application.platform == RuntimePlatform.OSXPlayer;


    private IStoreController _storeController;
    private IAppleExtensions _appleExtensions;

    public Product GetProduct(ShopItemId id)
    {
        Product product = null;
        // Products are registered under the ShopItemId name in Initialize, so the lookup uses
        // id.ToString() rather than the store string.
        if (_storeController != null) product = _storeController.products.WithID(id.ToString());
        return product;
    }

    public void BuyProduct(ShopItemId id)
    {
        // If Purchasing has been initialized ...
        if (_storeController != null)
        {
            // Lookup the product.
            var product = GetProduct(id);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.LogFormat("Purchasing product asychronously: '{0}'", product.definition.id);
                // StartBuy is sent before InitiatePurchase. The two failure branches below only
                // log and send no message.
                MessagesSystem.Send(this, new PurchasesEventMessage(PurchasesEventMessage.EventType.StartBuy, product, null, PurchaseFailureReason.Unknown));
                // ... buy the product. Expect ProcessPurchase(...) or OnPurchaseFailed(...) to be called.
                _storeController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialzed)
        {
            // ... report the situation and stop restoring. Consider either waiting longer or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            // Begin the asynchronous process of restoring purchases.
            _appleExtensions.RestoreTransactions((result) =>
            {
                Debug.Log($"RestorePurchases continuing: {result}. If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log($"RestorePurchases FAIL. Not supported on this platform. Current = {Application.platform}");
        }
    }

    private void Initialize()
    {
        // A call after a successful initialization does nothing. IsInitializing covers the time
        // until the asynchronous callback arrives.
        if (_storeController != null) return;
        IsInitializing = true;
        Debug.Log("-> Purchases.Initialize");
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        foreach (var id in (ShopItemId[])Enum.GetValues(typeof(ShopItemId)))
            if (ProductsMeta.ProductExists(id))
            {
                // Products without a ShopData entry are skipped, so ProcessPurchase never looks up
                // a reward for an unregistered item.
                if (ScriptableSingleton<GameSettings>.Instance.ShopData.FindItem(id) == null)
                {
                    Debug.LogErrorFormat("ProductsStrings: Product [{0}] not found!", id);
                    continue;
                }

                var productType = ProductsMeta.ProductTypes[id];
                var productIDs = new IDs
                {
                    {ProductsMeta.AppleProductsStrings[id], AppleAppStore.Name},
                    {ProductsMeta.GoogleProductsStrings[id], GooglePlay.Name}
                };
                // Registered under the enum name, which ProcessPurchase parses back with
                // Enum.Parse.
                builder.AddProduct(id.ToString(), productType, productIDs);
            }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    void Start()
    {
        Initialize();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("-> Purchases.ProcessPurchase: " + e.purchasedProduct.definition.id);

        // Stays true unless the validator throws IAPSecurityException.
        var validPurchase = true; // Presume valid for platforms with no R.V.

        // Bound to Application.identifier, so a receipt issued for another bundle id fails
        // validation.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);

            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (var productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
            // An invalid receipt sends FailedBuy with reason Unknown and grants no reward.
            MessagesSystem.Send(this, new PurchasesEventMessage(PurchasesEventMessage.EventType.FailedBuy, e.purchasedProduct, null, PurchaseFailureReason.Unknown));
        }

        // Complete is returned on every path, including invalid receipts and award failures, so
        // the store does not redeliver them.
        if (validPurchase)
        {
            try
            {
                // Enum.Parse throws for a name that is not a ShopItemId. Like a missing item or
                // reward, this is only logged, and no SuccessBuy is sent.
                var shopItemId = (ShopItemId)Enum.Parse(typeof(ShopItemId), e.purchasedProduct.definition.id);
                var reward = ScriptableSingleton<GameSettings>.Instance.ShopData.FindItem(shopItemId).Reward;

                // Awarded before the message so SuccessBuy carries the reward result.
                var rewardResult = reward.Award();

                MessagesSystem.Send(this, new PurchasesEventMessage(PurchasesEventMessage.EventType.SuccessBuy, e.purchasedProduct, rewardResult, PurchaseFailureReason.Unknown));
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogError("-> Purchases.OnPurchaseFailed: " + product.definition.id + ", " + reason);
        MessagesSystem.Send(this, new PurchasesEventMessage(PurchasesEventMessage.EventType.FailedBuy, product, null, reason));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IsInitializing = false;
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _appleExtensions = extensions.GetExtension<IAppleExtensions>();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("-> Purchases.OnInitializeFailed:" + error);
        IsInitializing = false;
        // Keeps IsInitialzed false, so BuyProduct and RestorePurchases only log.
        _storeController = null;
    }
}
