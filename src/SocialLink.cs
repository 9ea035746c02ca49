/*
 * Button handlers that each pass one fixed web address to Application.OpenURL, which opens it
 * outside the game in the platform's default handler.
 */
using UnityEngine;
public class SocialLink : MonoBehaviour {

	private const string WEBSITE       = "https://www.game.example/";
	private const string FACEBOOK_URL  = "https://facebook.com/examplegame";
    private const string TWITTER_URL   = "https://twitter.com/examplegame";
    private const string INSTAGRAM_URL = "https://instagram.com/examplegame";

    public void OpenWebsite() {
        Application.OpenURL(WEBSITE);
    }

	public void OpenFacebook() {
		Application.OpenURL(FACEBOOK_URL);
	}

    public void OpenTwitter() {
        Application.OpenURL(TWITTER_URL);
    }

    public void OpenInstagram() {
        Application.OpenURL(INSTAGRAM_URL);
    }
}
