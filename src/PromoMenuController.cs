using UnityEngine;

public class PromoMenuController : MonoBehaviour {
    private const string PREORDER_LINK = "";
    private const string WEBSITE_LINK = "";

    public void PreorderOnClick() {
    }

    public void LearnMoreOnClick() {
    }

    public void MainMenuOnClick()
    {
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
