/*
 * Sets PlayerGameState.IsFullGame when PurchaseFullGame is called.
 */
using UnityEngine;

public class PurchaseFulfillment : MonoBehaviour
{
    public void PurchaseFullGame()
    {
        Debug.Log("Here");
        PlayerGameState.IsFullGame = true;
    }
}
