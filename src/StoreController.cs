/*
 * Forwards purchase pending, success and failure events to a PurchaseDialog, closes the dialog on
 * Start, and loads M1L5 or MainMenu on request.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreController : MonoBehaviour
{
    [SerializeField] private PurchaseDialog purchaseDialog;

    private void Start()
    {
        purchaseDialog.Close();
    }

    public void OnPurchasePending()
    {
        purchaseDialog.Pending();
    }

    public void OnPurchaseSuccess()
    {
        purchaseDialog.Success();
    }

    public void OnPurchaseFailure(Product product, PurchaseFailureReason failureReason)
    {
        purchaseDialog.Failure(product, failureReason);
    }

    public void ContinueGame()
    {
        SceneLoader.Instance.LoadScene("M1L5");
    }

    public void GoToMainMenu()
    {
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
