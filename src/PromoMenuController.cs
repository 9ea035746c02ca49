/*
 * Promo screen buttons: two open their fixed links through Application.OpenURL, and the third
 * loads the MainMenu scene.
 */
using UnityEngine;

public class PromoMenuController : MonoBehaviour {
    private const string PREORDER_LINK = "";
    private const string WEBSITE_LINK = "";

    public void PreorderOnClick() {
        Application.OpenURL(PREORDER_LINK);
    }

    public void LearnMoreOnClick() {
        Application.OpenURL(WEBSITE_LINK);
    }

    public void MainMenuOnClick()
    {
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
