/*
 * Shows a purchase result dialog in one of three states: pending, success or failure. Each state
 * method activates the dialog and sets the headline. It then switches the two button groups and
 * the failure reason text so that only the parts for that state are visible. The failure state
 * also maps a Unity IAP failure reason to a fixed English message, and Close deactivates the whole
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PurchaseDialog : MonoBehaviour
{
    const string SUCCESS_RESULT = "Purchase Successful!";
    const string FAILURE_RESULT = "Purchase Failed";
    const string PENDING_RESULT = "Purchase Pending";

    /// <summary>
    /// These four references are assigned in the Inspector, and each state method touches all of
    /// them, so none may be left empty.
    /// </summary>
    [SerializeField]
    Text resultsText;
    [SerializeField]
    Text failureText;
    [SerializeField]
    Transform successButtonsTransform;
    [SerializeField]
    Transform failureButtonsTransform;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Pending()
    {
        Show();
        resultsText.text = PENDING_RESULT;
        // While pending, neither the success buttons nor the failure buttons are shown until
        // Success or Failure replaces this state.
        successButtonsTransform.gameObject.SetActive(false);
        failureButtonsTransform.gameObject.SetActive(false);
        failureText.gameObject.SetActive(false);
    }

    public void Success()
    {
        Show();
        resultsText.text = SUCCESS_RESULT;
        successButtonsTransform.gameObject.SetActive(true);
        failureButtonsTransform.gameObject.SetActive(false);
        failureText.gameObject.SetActive(false);
    }

    public void Failure(Product product, PurchaseFailureReason failureReason)
    {
        Show();
        resultsText.text = FAILURE_RESULT;
        successButtonsTransform.gameObject.SetActive(false);
        failureButtonsTransform.gameObject.SetActive(true);
        failureText.gameObject.SetActive(true);

        // Each listed reason gets its own label, and both Unknown and any reason not listed show
        // "Unknown Error".
        switch (failureReason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                failureText.text = "Duplicate Transaction";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                failureText.text = "Existing Purchase Pending";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                failureText.text = "Payment Declined";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                failureText.text = "Product Unavailible";
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                failureText.text = "Purchasing Unavailible";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                failureText.text = "Invalid Signature";
                break;
            case PurchaseFailureReason.UserCancelled:
                failureText.text = "Transaction Cancelled By User";
                break;
            case PurchaseFailureReason.Unknown:
                failureText.text = "Unknown Error";
                break;
            default:
                failureText.text = "Unknown Error";
                break;
        }
    }

    /// <summary>
    /// Only deactivates the dialog; the texts and button visibility from the last state stay until
    /// the next state method overwrites them.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
