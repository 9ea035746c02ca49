/*
 * Shows or hides the popup by switching its own GameObject active or inactive, hiding it at Start.
 */
using UnityEngine;

public class LevelConfirmPopup : MonoBehaviour
{
    void Start()
    {
        Close();
    }

    public void Display()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
