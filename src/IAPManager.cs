/*
 * Sets up in-app purchasing and relays purchase results to the game. The constructor registers ten
 * consumable and three non-consumable product ids and starts Unity Purchasing, which later calls
 * back into this object. A purchase begins in OnPurchaseClicked. ProcessPurchase then reports the
 * product id through purchaseCompleteCallback and leaves the transaction pending until
 * ConfirmPurchase is called with that id. The price getters read store metadata once
 * initialization has supplied a controller.
 */
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;
using WyrmTale;

public class IAPManager : IStoreListener
{
    /// <summary>
    /// Stays null until OnInitialized runs. The price getters check for that, but ConfirmPurchase
    /// and OnPurchaseClicked use it directly, so they need initialization to have succeeded first.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Invoked with a StringValueArgs carrying the product id, both from ProcessPurchase and from
    /// OnPurchaseFailed on a duplicate transaction.
    /// </summary>
    public ValueChangedCallback purchaseCompleteCallback;

    /// <summary>
    /// Set by OnPurchaseClicked and read only for logging and the duplicate-transaction check.
    /// </summary>
    protected string requestedPurchaseId;
    protected static string testPurchaseId = "android.test.purchased";

    public IAPManager()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("coffee_1", ProductType.Consumable);
        builder.AddProduct("coffee_2", ProductType.Consumable);
        builder.AddProduct("coffee_3", ProductType.Consumable);
        builder.AddProduct("coffee_4", ProductType.Consumable);
        builder.AddProduct("coffee_5", ProductType.Consumable);

        builder.AddProduct("cups_1", ProductType.Consumable);
        builder.AddProduct("cups_2", ProductType.Consumable);
        builder.AddProduct("cups_3", ProductType.Consumable);
        builder.AddProduct("cups_4", ProductType.Consumable);
        builder.AddProduct("cups_5", ProductType.Consumable);

        builder.AddProduct("vip_access", ProductType.NonConsumable);
        builder.AddProduct("double_rewards", ProductType.NonConsumable);
        builder.AddProduct("remove_ads", ProductType.NonConsumable);

        // Initialization is asynchronous: the store later calls OnInitialized or
        // OnInitializeFailed on this instance.
        UnityPurchasing.Initialize(this, builder);

        Logger.LogWarning("Init started", LoggingType.Regular);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        Logger.LogWarning("Init compelte", LoggingType.Regular);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Logger.LogError("Init failed", LoggingType.Regular);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Logger.LogWarning("Purchase processed " + e.purchasedProduct.definition.id + " " + requestedPurchaseId + " ;", LoggingType.Regular);

        // Products with an empty id are not reported, and without an attached callback the
        // purchase is only logged.
        if (purchaseCompleteCallback != null && e.purchasedProduct.definition.id != string.Empty)
        {
            purchaseCompleteCallback(new StringValueArgs(e.purchasedProduct.definition.id));
        }

        // Pending keeps the transaction open on the store side until ConfirmPurchase passes the
        // product to ConfirmPendingPurchase.
        return PurchaseProcessingResult.Pending;
    }

    public void ConfirmPurchase(string purchaseId)
    {
        Product product = null;

        // Scans every registered product. If several match, the last one wins. An unknown id
        // leaves product null, so nothing is confirmed.
        foreach (Product candidate in controller.products.all)
        {
            Logger.Log(candidate.definition.id, LoggingType.Regular);

            if (candidate.definition.id == purchaseId)
            {
                Logger.Log("Found " + candidate.definition.id, LoggingType.Regular);

                product = candidate;
            }
        }

        Logger.Log("Confirming purchase " + purchaseId + " " + product + " !", LoggingType.Regular);

        if (product != null)
        {
            Logger.LogWarning("Purchase cofirmed " + purchaseId, LoggingType.Regular);

            controller.ConfirmPendingPurchase(product);
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Logger.Log("Purchase failed " + product.definition.id + " because " + reason, LoggingType.Regular);

        // A duplicate transaction is reported through the callback like a completed purchase,
        // while every other failure reason is only logged.
        if (reason == PurchaseFailureReason.DuplicateTransaction)
        {
            if (purchaseCompleteCallback != null && requestedPurchaseId != string.Empty)
            {
                purchaseCompleteCallback(new StringValueArgs(product.definition.id));
            }
        }
    }

    public string GetItemPrice(string itemId)
    {
        // Before initialization, or for an id not registered in the constructor, the price getters
        // fall back to an empty string, or to 0 for the decimal price.
        if (controller != null)
        {
            Product productInfo = controller.products.WithID(itemId);
            if (productInfo != null)
            {
                return productInfo.metadata.localizedPriceString;
            }
        }

        return string.Empty;
    }

    public decimal GetItemPriceDecimal(string itemId)
    {
        if (controller != null)
        {
            Product productInfo = controller.products.WithID(itemId);
            if (productInfo != null)
            {
                return productInfo.metadata.localizedPrice;
            }
        }

        return 0;
    }

    public string GetItemCurrency(string itemId)
    {
        if (controller != null)
        {
            Product productInfo = controller.products.WithID(itemId);
            if (productInfo != null)
            {
                return productInfo.metadata.isoCurrencyCode;
            }
        }

        return string.Empty;
    }

    public void OnPurchaseClicked(string productId)
    {
        Logger.Log("Purchase initiated " + productId, LoggingType.Regular);
        // Remembered before the purchase starts so the later store callbacks can log and check it.
        requestedPurchaseId = productId;
        controller.InitiatePurchase(productId);
    }

    public void RestorePurchases()
    {
        // Goes through the Apple extension, and the callback's success flag is only logged.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(delegate (bool result)
        {
            if (result)
            {
                Logger.Log("Restore ok", LoggingType.Regular);
            }
            else
            {
                Logger.Log("Restore not ok", LoggingType.Regular);
            }
        });
    }
}
