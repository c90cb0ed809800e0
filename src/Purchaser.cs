/*
 * Handles Unity IAP for one non-consumable product, the remove-ad item. Start begins
 * initialization only when no controller is held. Unity IAP then calls OnInitialized or
 * OnInitializeFailed, and each raises a GameEventManager event. The controller and extension
 * provider are stored in static fields, and buying, restoring and the state query all check them
 * first. Until then these calls do nothing or report Initializing. The owned state is read from
 * the product's receipt each time rather than kept here.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : NormalSingleton<Purchaser>, IStoreListener
{
    /// <summary>
    /// Static, so every Purchaser instance shares one store connection and a later instance does
    /// not initialize again.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    public static string kProductIdRemoveAd = "com.gallevan.nonogramadventure.removead";

    public void Load()
    {

    }

    void Start()
    {
        if(storeController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if(IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIdRemoveAd, ProductType.NonConsumable);

        // Initialization is asynchronous; the outcome arrives through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public void BuyRemoveAd()
    {
        BuyProductID(kProductIdRemoveAd);
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(productId);

            // A missing or unavailable product is skipped without raising any event; only
            // store-side failures reach OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                storeController.InitiatePurchase(product);
            }
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Restoring runs only on iOS and macOS players; on other platforms the method does
        // nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            
            apple.RestoreTransactions((result) =>
            {
            });
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;

        // Listeners learn that purchases and GetItemPurchaseStateRemoveAd are now usable through
        // this event.
        GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnPurchaserInitialized", -1, ""));
    }

    public ItemPurchaseState GetItemPurchaseStateRemoveAd()
    {
        if (!IsInitialized())
        {
            return ItemPurchaseState.Initializing;
        }

        Product product = storeController.products.WithID(kProductIdRemoveAd);

        // Each case traced: receipt plus availableToPurchase gives Refunded; receipt alone gives
        // Purchased; no receipt or no product gives NotPurchased.
        if(product != null && product.hasReceipt)
        {
            if(product.availableToPurchase)
            {
                return ItemPurchaseState.Refunded;
            }

            return ItemPurchaseState.Purchased;
        }

        return ItemPurchaseState.NotPurchased;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The failure reason enum is passed as the event's integer argument so listeners can tell
        // causes apart.
        GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnPurchaserInitializeFailed", (int)error, ""));
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, kProductIdRemoveAd, System.StringComparison.Ordinal))
        {

        }

        // Returning Complete tells Unity IAP the transaction is finished, so it is not delivered
        // again on a later launch.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnPurchaserPurchaseFailed", (int)failureReason, ""));
    }
}
