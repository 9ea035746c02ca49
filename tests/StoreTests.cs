/*
 * Drives the paywall and the store through their buttons and dialogs. The store scene is assembled
 * in code by BuildStore and registered in the constructor. OpenPaywall loads the paywall level
 * through SceneLoader and waits for IAPStore to appear, and Click invokes a button's onClick and
 * runs two frames. The UI, ErrorPanel and ErrorText helpers read objects under the canvas even
 * when they are inactive. Tests cover the declined purchase, a paid purchase through PaidModule
 * that unlocks the level, the Restore button shown only on Apple platforms, and the text that
 * PurchaseDialog and ErrorMessage show for each failure reason.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J24: the paywall and the store. The store scene is built in code as its scene file would hold it; the billing
/// stand-in answers every purchase unpaid, and only the test-only PaidModule below answers paid.
/// </summary>
public class StoreTests : TestWorld
{
    /// <summary>A store that takes every payment: it lives among the tests alone.</summary>
    class PaidModule : IPurchasingModule
    {
        /// <summary>
        /// A null failure reason means the purchase went through.
        /// </summary>
        public PurchaseFailureReason? Purchase(Product product)
        {
            return null;
        }
    }

    public StoreTests()
    {
        // English, so that the error texts asserted below match.
        LocalizationManager.LanguagePreference = "en";
        // Registers the paywall level with GameScenes so SceneLoader can reach it.
        GameScenes.RegisterLevel(Constants.LEVEL_PAYWALL, 3);
        UnityHost.RegisterScene(Constants.SCENE_STORE, BuildStore);
        // A bare Main Menu scene is enough to see the store's way back arrive there.
        UnityHost.RegisterScene(Constants.SCENE_MAIN_MENU, () => GameScenes.Make("Main Menu", null));
    }

    /// <summary>
    /// The store scene: IAPStore with its error panel (a child LocalizedText) and Restore button, the Buy, Restore and
    /// Main Menu buttons, and StoreController with its PurchaseDialog (result text, failure text, two button groups).
    /// </summary>
    static void BuildStore()
    {
        // Every button, the error panel and the dialog sit under this canvas, which UI() searches.
        Transform canvas = GameScenes.Make("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        var error = GameScenes.Make("Error Message", canvas, typeof(RectTransform), typeof(ErrorMessage));
        // The error panel's text starts from the error_store_unavailable key.
        GameScenes.Make("Text", error.transform, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LocalizedText))
            .GetComponent<LocalizedText>().key = "error_store_unavailable";
        var store = GameScenes.Make("IAP Store", null, typeof(IAPStore)).GetComponent<IAPStore>();
        // Fills the store's errorMessage field with this panel; restoreButton is filled the same
        // way just below.
        GameScenes.SetField(store, "errorMessage", error.GetComponent<ErrorMessage>());
        // Buy, Restore and Main Menu call the store's methods directly when clicked.
        MakeButton("Buy", canvas, store.PurchaseFullGame);
        GameScenes.SetField(store, "restoreButton", MakeButton("Restore", canvas, store.RestorePurchases));
        MakeButton("Main Menu", canvas, store.GoToMainMenu);

        // The dialog's two texts and two button groups are its children, so UI paths such as
        // Purchase Dialog/Result reach them.
        var dialog = GameScenes.Make("Purchase Dialog", canvas, typeof(RectTransform), typeof(PurchaseDialog));
        GameScenes.SetField(dialog.GetComponent<PurchaseDialog>(), "resultsText", MakeText("Result", dialog.transform));
        GameScenes.SetField(dialog.GetComponent<PurchaseDialog>(), "failureText", MakeText("Failure", dialog.transform));
        GameScenes.SetField(dialog.GetComponent<PurchaseDialog>(), "successButtonsTransform",
            GameScenes.Make("Success Buttons", dialog.transform, typeof(RectTransform)).transform);
        GameScenes.SetField(dialog.GetComponent<PurchaseDialog>(), "failureButtonsTransform",
            GameScenes.Make("Failure Buttons", dialog.transform, typeof(RectTransform)).transform);
        // StoreController lives outside the canvas and holds the dialog that it fills.
        GameScenes.SetField(GameScenes.Make("Store Controller", null, typeof(StoreController)).GetComponent<StoreController>(),
            "purchaseDialog", dialog.GetComponent<PurchaseDialog>());
    }

    static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        // Each button is later found by its name through GameObject.Find in Click.
        var button = GameScenes.Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Text MakeText(string name, Transform parent)
    {
        // Legacy UI Text, the type held by the dialog's result and failure fields, unlike the
        // TextMeshPro error text.
        return GameScenes.Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
    }

    /// <summary>Loads the paywall level the way the game does and runs frames until the store scene has started.</summary>
    static void OpenPaywall()
    {
        // Asking for the paywall level is expected to land in the store scene while the game is
        // locked; RunUntil allows one second, 60 frames.
        SceneLoader.Instance.LoadScene(Constants.LEVEL_PAYWALL);
        Assert.True(RunUntil(() => Object.FindObjectOfType<IAPStore>() != null, 1f));
        // Two more frames so that the store's start has run.
        UnityHost.Frames(2);
    }

    static void Click(string button)
    {
        // Invokes the listeners straight away without pointer events; the two frames then let any
        // scene change begin.
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        UnityHost.Frames(2);
    }

    /// <summary>An object under the store's canvas, active or not.</summary>
    static GameObject UI(string path)
    {
        // Transform.Find reaches inactive children, which GameObject.Find would miss; only the
        // canvas itself must be active.
        return GameObject.Find("Canvas").transform.Find(path).gameObject;
    }

    static GameObject ErrorPanel
    {
        get { return UI("Error Message"); }
    }

    static string ErrorText
    {
        // Passing true includes the text while the panel is hidden.
        get { return ErrorPanel.GetComponentInChildren<TextMeshProUGUI>(true).text; }
    }

    static bool Loaded(string scene)
    {
        // True only once the scene has finished loading.
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    [Fact]
    public void J24_PaywallOpensTheStoreWhereBuyIsDeclinedAndMainMenuLeadsBack()
    {
        OpenPaywall();
        Assert.False(GameConfig.GetFullGameUnlocked());
        // The paywall level itself stays unloaded while the store is shown.
        Assert.False(Loaded(Constants.LEVEL_PAYWALL));
        Assert.False(ErrorPanel.activeSelf);

        // The purchase is answered unpaid, so the panel shows the declined text.
        Click("Buy");
        Assert.True(ErrorPanel.activeSelf);
        Assert.Equal("The payment was declined.", ErrorText);
        // A further second changes nothing: there is still no full game and still no level.
        UnityHost.Frames(60);
        Assert.False(PlayerGameState.IsFullGame);
        Assert.False(Loaded(Constants.LEVEL_PAYWALL));

        Click("Main Menu");
        // Main Menu should make the main menu the active scene within 60 frames.
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == Constants.SCENE_MAIN_MENU, 1f));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J24_PaidAnswerFromATestStoreSetsTheFullGameAndM1L5LoadsThroughThePaywall()
    {
        OpenPaywall();
        // The product id is a private static field of IAPStore, read by reflection so the test
        // registers the same product.
        var id = (string)typeof(IAPStore).GetField("FULL_GAME_PURCHASE_ID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Initializes purchasing with IAPStore as listener and PaidModule as store, so the next
        // purchase is paid.
        UnityPurchasing.Initialize(Object.FindObjectOfType<IAPStore>(),
            ConfigurationBuilder.Instance(new PaidModule()).AddProduct(id, ProductType.NonConsumable));

        Click("Buy");
        // The paid answer sets the full game at once; the paywall level then loads within two
        // seconds and the store scene is gone.
        Assert.True(PlayerGameState.IsFullGame);
        Assert.True(RunUntil(() => Loaded(Constants.LEVEL_PAYWALL), 2f));
        Assert.False(Loaded(Constants.SCENE_STORE));

        // After a trip to the main menu, the paywall level now loads directly instead of the
        // store.
        SceneLoader.Instance.LoadScene(Constants.SCENE_MAIN_MENU);
        UnityHost.Frames(3);
        SceneLoader.Instance.LoadScene(Constants.LEVEL_PAYWALL);
        Assert.True(RunUntil(() => Loaded(Constants.LEVEL_PAYWALL), 2f));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void RestoreIsOfferedOnlyOnApplePlatformsWhereTheStoreAnswersNothingToRestore()
    {
        OpenPaywall();
        // On the default platform the Restore button is hidden.
        Assert.False(UI("Restore").activeSelf);

        // The platform takes effect when the store scene starts again, hence the trip to the main
        // menu and back.
        UnityHost.SetPlatform(RuntimePlatform.IPhonePlayer);
        SceneLoader.Instance.LoadScene(Constants.SCENE_MAIN_MENU);
        UnityHost.Frames(3);
        OpenPaywall();
        Assert.True(UI("Restore").activeSelf);
        Click("Restore");
        // With nothing to restore, the error shows the general failure text and the store stays
        // the active scene.
        Assert.StartsWith("The purchase failed. Please try again.", ErrorText);
        Assert.Equal(Constants.SCENE_STORE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ASecondVisitToTheStoreStillShowsTheDeclinedPurchase()
    {
        OpenPaywall();
        // Leaving and reopening rebuilds the store scene, and the declined answer and its text
        // must still come through.
        Click("Main Menu");
        UnityHost.Frames(3);
        OpenPaywall();

        Click("Buy");
        Assert.True(ErrorPanel.activeSelf);
        Assert.Equal("The payment was declined.", ErrorText);
    }

    [Fact]
    public void PurchaseDialogAndErrorMessageShowTheTextOfEachReason()
    {
        OpenPaywall();
        var controller = Object.FindObjectOfType<StoreController>();
        Assert.False(UI("Purchase Dialog").activeSelf);

        // Pending shows only the result text, with neither button group active.
        controller.OnPurchasePending();
        Assert.Equal("Purchase Pending", UI("Purchase Dialog/Result").GetComponent<Text>().text);
        Assert.False(UI("Purchase Dialog/Success Buttons").activeSelf || UI("Purchase Dialog/Failure Buttons").activeSelf);
        controller.OnPurchaseSuccess();
        Assert.Equal("Purchase Successful!", UI("Purchase Dialog/Result").GetComponent<Text>().text);
        Assert.True(UI("Purchase Dialog/Success Buttons").activeSelf && !UI("Purchase Dialog/Failure Buttons").activeSelf);

        var dialogTexts = new[]
        {
            (PurchaseFailureReason.DuplicateTransaction, "Duplicate Transaction"),
            (PurchaseFailureReason.ExistingPurchasePending, "Existing Purchase Pending"),
            (PurchaseFailureReason.PaymentDeclined, "Payment Declined"),
            (PurchaseFailureReason.ProductUnavailable, "Product Unavailible"),
            (PurchaseFailureReason.PurchasingUnavailable, "Purchasing Unavailible"),
            (PurchaseFailureReason.SignatureInvalid, "Invalid Signature"),
            (PurchaseFailureReason.UserCancelled, "Transaction Cancelled By User"),
            (PurchaseFailureReason.Unknown, "Unknown Error")
        };
        // Each reason gives Purchase Failed as the result and its own line as the failure text;
        // after the loop the failure buttons are shown and the success buttons hidden.
        foreach (var (reason, text) in dialogTexts)
        {
            controller.OnPurchaseFailure(null, reason);
            Assert.Equal("Purchase Failed", UI("Purchase Dialog/Result").GetComponent<Text>().text);
            Assert.Equal(text, UI("Purchase Dialog/Failure").GetComponent<Text>().text);
        }
        Assert.True(UI("Purchase Dialog/Failure Buttons").activeSelf && !UI("Purchase Dialog/Success Buttons").activeSelf);

        var error = ErrorPanel.GetComponent<ErrorMessage>();
        // An initialization failure and a purchase failure with the same reason give the same
        // text.
        error.Display(InitializationFailureReason.PurchasingUnavailable);
        Assert.Equal("Purchasing is disabled on this device.", ErrorText);
        error.Display(PurchaseFailureReason.PurchasingUnavailable);
        Assert.Equal("Purchasing is disabled on this device.", ErrorText);
        error.Display(PurchaseFailureReason.PaymentDeclined);
        Assert.Equal("The payment was declined.", ErrorText);
        error.Display(PurchaseFailureReason.DuplicateTransaction);
        // The general failure text is followed by two spaces and the reason's enum name in
        // parentheses.
        Assert.Equal("The purchase failed. Please try again.  (DuplicateTransaction)", ErrorText);
        // DisplayText shows any given text as it is.
        error.DisplayText("Store closed");
        Assert.Equal("Store closed", ErrorText);
        // Hide deactivates the panel, which ErrorPanel still finds through UI.
        error.Hide();
        Assert.False(ErrorPanel.activeSelf);
    }
}
