using UnityEngine;

public class MainMenuLoader : MonoBehaviour {

	// Use this for initialization
    public void Awake()
    {
        SceneLoader.Instance.LoadScene("MainMenu");
	}
}
