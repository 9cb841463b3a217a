using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Buys and restores the single pro unlock through Unity IAP, and receives the store callbacks as
/// the IStoreListener.
/// </summary>
public class PurchaseManager: MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static so a completed initialization outlives this object. Later instances then
    /// skip InitializePurchasing.
    /// </summary>
    private static IStoreController _mStoreController;
    private static IExtensionProvider _mStoreExtensionProvider;

    // for pro version
    public static string ProVersionStoreId = "games.vector.gocha.proversion";

    public Button BuyButton;
    public Button RestoreButton;

    void Awake() {
    }

    // Use this for initialization
    void Start()
    {
        // Pro users get no buy button. Restore is always wired.
        if (GameGlobal.instance.IsPro)
        {
            BuyButton.gameObject.SetActive(false);
        }
        else
        {
            BuyButton.onClick.AddListener(BuyConsumable);
        }
        RestoreButton.onClick.AddListener(RestorePurchases);

        // Initialization is asynchronous. Until OnInitialized runs, buying and restoring only log
        // and return. A failed attempt leaves the controller null, so the next Start retries.
        if (_mStoreController == null) {
            InitializePurchasing ();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(ProVersionStoreId, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }
  
    private bool IsInitialized()
    {
        // Both are assigned together in OnInitialized.
        return _mStoreController != null && _mStoreExtensionProvider != null;
    }

    public void BuyConsumable()
    {
        BuyProductId(ProVersionStoreId);
    }

    private void BuyProductId(string productId)
    {
        if (IsInitialized())
        {
            Product product = _mStoreController.products.WithID(productId);
            // The lookup yields null for an id that was not added in InitializePurchasing.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The result arrives later through ProcessPurchase or OnPurchaseFailed.
                _mStoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Restoring works only on Apple platforms. Restored purchases come back through
    /// ProcessPurchase, which grants pro the same way as a new purchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        Debug.Log("RestorePurchases started ...");
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = _mStoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        _mStoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _mStoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Pro is granted and saved before Complete is returned, because Complete tells the store the
    /// purchase was delivered. Unrecognized ids are also completed, without granting anything.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, ProVersionStoreId, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameGlobal.instance.IsPro = true;
            GameGlobal.instance.Save();
            BuyButton.gameObject.SetActive(false);
        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here....
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
