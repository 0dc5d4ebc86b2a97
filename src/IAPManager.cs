/*
 * Sets up Unity IAP with a fixed set of consumable products, reports their store prices, and runs
 * a purchase from the request to a payment record. BuyItem stores the requested product and
 * callback in fields and checks the user's server state. ConfirmBuyItem then starts the store
 * purchase, and the store answers later through ProcessPurchase or OnPurchaseFailed.
 * ProcessPurchase builds a MoneyHistory from the stored product and passes it to
 * ItemManager.AddPayment before running the stored callback. Price queries and purchases do
 * nothing until OnInitialized has stored the controller and extension provider.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The getter goes through GAMEManager.instance and keeps no static of its own; it does not
    /// check GAMEManager.instance for null.
    /// </summary>
    public static IAPManager instance { get { return GAMEManager.instance.iapMgr; } }

    /// <summary>
    /// Both stay null until the store calls OnInitialized, and IsInitialized tests both.
    /// </summary>
    IStoreController storeController;
    IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// These two fields are set by BuyItem and read when the store reports a result, so only one
    /// purchase is tracked at a time; a second BuyItem before the first ends replaces both.
    /// </summary>
    EventDelegate.Callback purchaseCallback;
    Product currProduct;
    /// <summary>
    /// Gem amount per shop number, used only for MoneyHistory.count; a product missing here records
    /// a count of 0.
    /// </summary>
    Dictionary<string, int> gemCounts = new Dictionary<string, int>();
    /// <summary>
    /// Every product registers its store-specific id under this one store name.
    /// </summary>
    string storeName = "GooglePlay";
    public bool isDoing;

    public void InitPurchasing()
    {
        // Skips setup once OnInitialized has stored the controller and extensions.
        if (IsInitialized()) { return; }

        ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each call maps the game's shop number, the key used by BuyItem and the price getters, to
        // the product id for the store named by storeName.
        configurationBuilder.AddProduct("Shop0008", ProductType.Consumable, new IDs()
        {
            {"rongogem160", storeName}
        });
        configurationBuilder.AddProduct("Shop0009", ProductType.Consumable, new IDs()
        {
            {"rongogem1000", storeName}
        });
        configurationBuilder.AddProduct("Shop0010", ProductType.Consumable, new IDs()
        {
            {"rongogem2400", storeName}
        });
        configurationBuilder.AddProduct("Shop0011", ProductType.Consumable, new IDs()
        {
            {"rongogem5000", storeName}
        });
        configurationBuilder.AddProduct("Shop0012", ProductType.Consumable, new IDs()
        {
            {"rongogem13000", storeName}
        });
        configurationBuilder.AddProduct("Shop0013", ProductType.Consumable, new IDs()
        {
            {"rongogem28000", storeName}
        });
        configurationBuilder.AddProduct("Shop0017", ProductType.Consumable, new IDs()
        {
            {"rongopkg001", storeName}
        });
        configurationBuilder.AddProduct("Shop0034", ProductType.Consumable, new IDs()
        {
            {"rongopkg003", storeName}
        });
        configurationBuilder.AddProduct("Shop0030", ProductType.Consumable, new IDs()
        {
            {"rongopkg004", storeName}
        });
        configurationBuilder.AddProduct("Shop0031", ProductType.Consumable, new IDs()
        {
            {"rongopkg005", storeName}
        });
        configurationBuilder.AddProduct("Shop0032", ProductType.Consumable, new IDs()
        {
            {"rongopkg006", storeName}
        });
        configurationBuilder.AddProduct("Shop0033", ProductType.Consumable, new IDs()
        {
            {"rongopkg007", storeName}
        });

        // Only the six gem products get counts; the package products fall through to 0 in
        // GetHistory.
        gemCounts.Add("Shop0008", 160);
        gemCounts.Add("Shop0009", 1000);
        gemCounts.Add("Shop0010", 2400);
        gemCounts.Add("Shop0011", 5000);
        gemCounts.Add("Shop0012", 13000);
        gemCounts.Add("Shop0013", 28000);

        // Setup runs asynchronously, and the store reports back to this object through
        // OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, configurationBuilder);
    }

    public bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {

    }

    /// <summary>
    /// Closes the loading view that BuyItem opened; the stored callback is not run.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        UIManager.instance.FinishLoading();
    }

    /// <summary>
    /// The record is built from currProduct, the product BuyItem stored, not from the event
    /// argument. Returning Complete tells Unity IAP that the consumable is handled and need not be
    /// delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        ItemManager.instance.AddPayment(GetHistory(currProduct));
        UIManager.instance.FinishLoading();
        if (purchaseCallback != null)
            purchaseCallback();

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Example: a finished Shop0010 purchase gives count 2400, payment taken from localizedPrice as
    /// a float, and ownedCount from Money.pinkGem at that moment. historyNo stays 0 until
    /// AddPayment saves the record locally.
    /// </summary>
    MoneyHistory GetHistory(Product product)
    {
        MoneyHistory history;
        history = new MoneyHistory();
        history.historyNo = 0;
        // A missing transaction id is stored as empty text, so context is never null.
        if (product.transactionID != null)
        {
            history.context = product.transactionID;
        }
        else
        {
            history.context = string.Empty;
        }
        history.payment = (float)Convert.ToDouble(product.metadata.localizedPrice);
        history.currencyCode = product.metadata.isoCurrencyCode;
        string shopNo = product.definition.id;
        if (gemCounts.ContainsKey(shopNo))
        {
            history.count = gemCounts[shopNo];
        }
        else
        {
            history.count = 0;
        }
        history.ownedCount = (int)Money.pinkGem.value;
        history.writtenDate = DateTime.Now;
        return history;
    }

    /// <summary>
    /// Returns 0 when the store is not ready, the shop number is unknown or the product cannot be
    /// bought; the code and string getters below return empty text in the same cases.
    /// </summary>
    public float GetProductCostValue(string shopNo)
    {
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(shopNo);
            if (product != null && product.availableToPurchase)
            {
                return (float)Convert.ToDouble(product.metadata.localizedPrice);
            }
        }
        return 0.0f;
    }

    public string GetProductCostCode(string shopNo)
    {
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(shopNo);
            if (product != null && product.availableToPurchase)
            {
                return product.metadata.isoCurrencyCode;
            }
        }
        return string.Empty;
    }

    public string GetProductCostString(string shopNo)
    {
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(shopNo);
            if (product != null && product.availableToPurchase)
            {
                // Joins the localized price and the currency code with a space.
                return product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Shows the loading view before any check. If user data is not loaded yet, it asks
    /// NetworkManager.GetUserInfo with ConfirmBuyItem and FailServerConfirm as callbacks; otherwise
    /// serverEnabled picks between them directly.
    /// </summary>
    public void BuyItem(string shopNo, EventDelegate.Callback callback = null)
    {
        if (IsInitialized())
        {
            UIManager.instance.StartLoading();
            purchaseCallback = callback;
            currProduct = storeController.products.WithID(shopNo);
            if (currProduct != null && currProduct.availableToPurchase)
            {
                if (!User.instance.isLoaded)
                {
                    NetworkManager.instance.GetUserInfo(User.instance.userId, ConfirmBuyItem, FailServerConfirm);
                }
                else
                {
                    if (User.instance.serverEnabled)
                    {
                        ConfirmBuyItem();
                    }
                    else
                    {
                        FailServerConfirm();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Relies on currProduct set by BuyItem; the outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void ConfirmBuyItem()
    {
        storeController.InitiatePurchase(currProduct);
    }
    
    /// <summary>
    /// Closes the loading view and shows the localized ServerFailure alert without starting a
    /// purchase.
    /// </summary>
    public void FailServerConfirm()
    {
        UIManager.instance.FinishLoading();
        UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ServerFailure"));
    }

    public void RestorePurchase()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Restore runs only on iPhone and macOS players, through the Apple extension; the result
        // passed to the callback is ignored.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
            });
        }
    }
}
