/*
 * Shows one panel explaining store problems by turning a Unity IAP initialization or purchase
 * failure reason into a translation key on a child LocalizedText. That LocalizedText is found once
 * in Awake and shared by every Display call. Start hides the panel, and any Display or DisplayText
 * call shows it again.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ErrorMessage : MonoBehaviour
{
    /// <summary>
    /// Found among this object's children in Awake, and every Display method uses it without a null
    /// check.
    /// </summary>
    LocalizedText localizedText;

    const string ERROR_STORE_UNAVAILABLE = "error_store_unavailable";
    const string ERROR_PURCHASING_DISABLED = "error_store_purchasing_disabled";
    const string ERROR_PAYMENT_DECLINED = "error_store_payment_declined";
    const string ERROR_PURCHASE_FAILED = "error_store_purchase_failed";

    void Awake()
    {
        localizedText = GetComponentInChildren<LocalizedText>();
    }

    void Start()
    {
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Display(InitializationFailureReason initializationFailureReason)
    {
        gameObject.SetActive(true);

        // Only PurchasingUnavailable has its own message; every other initialization reason falls
        // back to the general store-unavailable key.
        switch (initializationFailureReason)
        {
            case InitializationFailureReason.PurchasingUnavailable:
                localizedText.key = ERROR_PURCHASING_DISABLED;
                break;
            default:
                localizedText.key = ERROR_STORE_UNAVAILABLE;
                break;
        };

        localizedText.RefreshText();
    }

    public void Display(PurchaseFailureReason purchaseFailureReason)
    {
        gameObject.SetActive(true);

        switch (purchaseFailureReason)
        {
            case PurchaseFailureReason.PaymentDeclined:
                localizedText.key = ERROR_PAYMENT_DECLINED;
                localizedText.RefreshText();
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                localizedText.key = ERROR_PURCHASING_DISABLED;
                localizedText.RefreshText();
                break;
            default:
                localizedText.key = ERROR_PURCHASE_FAILED;
                localizedText.RefreshText();
                // This is added after RefreshText has filled in the message, so an unmatched
                // reason such as DuplicateTransaction shows the general failure text followed by "
                // (DuplicateTransaction)".
                localizedText.text.text += "  (" + purchaseFailureReason.ToString() + ")";
                break;
        }
    }

    public void DisplayText(string text)
    {
        gameObject.SetActive(true);
        // Writes the string straight into the text component and leaves the translation key as it
        // was.
        localizedText.text.text = text;
    }
}
