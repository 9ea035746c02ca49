/*
 * Handles in-app purchase of one non-consumable full-game product through Unity IAP. Start
 * registers the product and passes this object to UnityPurchasing.Initialize as the listener.
 * OnInitialized stores the controller and extension provider, and IsInitialized blocks purchase
 * and restore requests until both are set. A purchase of the matching product sets
 * PlayerGameState.IsFullGame and loads the M1L5 scene, while failures are shown through the
 * ErrorMessage component unless the user cancelled. On Apple platforms, restore goes through the
 * Apple extension, and a successful restore also loads M1L5.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPStore : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The same string is registered with the builder and compared in ProcessPurchase,
    /// OnPurchaseComplete and PurchaseFullGame, so a change here applies to all of them.
    /// </summary>
    private const string FULL_GAME_PURCHASE_ID = "com.evvavia.roterra.fullgame";

    /// <summary>
    /// Stays null until OnInitialized runs; it is set together with storeExtensionProvider.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    [SerializeField] private ErrorMessage errorMessage;
    [SerializeField] private Button restoreButton;

    /// <summary>
    /// True only after OnInitialized has supplied both objects; both purchase paths check it first.
    /// </summary>
    public bool IsInitialized => storeController != null && storeExtensionProvider != null;

    private void Start()
    {
        // The restore button is shown only on iPhone builds, although RestorePurchases also
        // accepts macOS and tvOS.
        restoreButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);

        InitializePurchasing();
    }

    /// <summary>
    /// String overload of the failure callback; it shows the raw message text rather than a mapped
    /// failure reason.
    /// </summary>
    public void OnInitializeFailed(string message)
    {
        Debug.Log("IAPStore.OnInitializeFailed(): message = " + message);
        errorMessage.DisplayText(message);
    }

    private void InitializePurchasing()
    {
        // Returning early keeps a second call from running Unity IAP initialization again.
        if (IsInitialized)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(FULL_GAME_PURCHASE_ID, ProductType.NonConsumable);
        // Initialization is asynchronous, and its result arrives later through OnInitialized or
        // one of the OnInitializeFailed overloads.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAPStore.OnInitialized(): controller = " + controller + " extensions = " + extensions);

        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAPStore.OnInitializeFailed(): error = " + error);
        errorMessage.Display(error);
        Debug.LogError("IAP Initialization failed! " + error);
    }

    public void PurchaseFullGame()
    {
        Debug.Log("IAPStore.PurchaseFullGame()");
        // Clears any earlier error so a stale message is not left on screen during the new
        // attempt.
        errorMessage.Hide();
        PurchaseProductWithID(FULL_GAME_PURCHASE_ID);
    }

    /// <summary>
    /// Returning Complete tells the store the full-game transaction is finished. Any other product
    /// ID gets Pending, which leaves its transaction unacknowledged.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("IAPStore.ProcessPurchase: " + args.purchasedProduct.definition.id);
        if (string.Equals(args.purchasedProduct.definition.id, FULL_GAME_PURCHASE_ID))
        {
            PlayerGameState.IsFullGame = true;
            ContinueGame();

            return PurchaseProcessingResult.Complete;
        }

        Debug.LogWarning(string.Format("ProcessPurchase: Product purchase {0} not handled", args.purchasedProduct.definition.id));

        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Does the same unlock and scene load as ProcessPurchase, but works from a Product; any other
    /// ID only logs a warning.
    /// </summary>
    public void OnPurchaseComplete(Product product)
    {
        Debug.Log("IAPStore.OnPurchaseComplete():     product.definition.id = " + product.definition.id + "    product.transactionID = " + product.transactionID + "     product.receipt = " + product.receipt);

        if (product.definition.id == FULL_GAME_PURCHASE_ID)
        {
            PlayerGameState.IsFullGame = true;
            ContinueGame();
        }
        else
        {
            Debug.LogWarning(string.Format("OnPurchaseComplete: Product purchase {0} not handled", product.definition.id));
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAPStore.OnPurchaseFailed:    product = " + product + "    failure reason: " + failureReason);
        // A cancelled purchase returns without any UI; every other reason is passed to
        // ErrorMessage.
        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            return; // no need to show UI if user cancels
        }

        errorMessage.Display(failureReason);
    }

    /// <summary>
    /// Checks run in order. Before initialization, any ID shows PurchasingUnavailable. A null
    /// lookup, or a product the store marks unavailable, shows ProductUnavailable. Only after both
    /// checks does the purchase start.
    /// </summary>
    public void PurchaseProductWithID(string productID)
    {
        Debug.Log("IAPStore.PurchaseProductWithID(): productID = " + productID);
        if (!IsInitialized)
        {
            errorMessage.Display(PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        Product product = storeController.products.WithID(productID);
        if (product == null || !product.availableToPurchase)
        {
            errorMessage.Display(PurchaseFailureReason.ProductUnavailable);
            return;
        }

        // The outcome comes back asynchronously through ProcessPurchase or OnPurchaseFailed.
        storeController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        if (!IsInitialized)
        {
            errorMessage.Display(PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        // On any other platform nothing happens and no error is shown.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnPurchaseRestored);
        }
    }

    /// <summary>
    /// On success the game continues to M1L5. On failure, the generic Unknown reason is displayed
    /// because the callback gives only a bool.
    /// </summary>
    private void OnPurchaseRestored(bool success)
    {
        Debug.Log("IAPStore.OnPurchaseRestored(): success = " + success);
        if (success)
        {
            ContinueGame();
        }
        else
        {
            errorMessage.Display(PurchaseFailureReason.Unknown);
        }
    }

    private void ContinueGame()
    {
        Debug.Log("IAPStore.ContinueGame()");
        // Scene changes go through the SceneLoader singleton, which must already exist when a
        // purchase or restore completes.
        SceneLoader.Instance.LoadScene("M1L5");
    }

    public void GoToMainMenu()
    {
        SceneLoader.Instance.LoadScene("MainMenu");
    }

    private enum StoreConfiguration
    {
        None = 0,
        GooglePlay = 1,
        Apple = 2,
        Samsung = 3
    }
}
