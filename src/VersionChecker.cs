/*
 * On Start, checks whether a newer build exists. It downloads serverURL, parses the reply body as
 * an integer and, if VersionBuild.build is lower, fades this CanvasGroup in as a notice. Request
 * errors and unparsable replies are only logged. Dismiss fades the notice out again.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class VersionChecker : MonoBehaviour {

    private CanvasGroup canvasGroup;

    private float showDuration = 1.0f;
    private float hideDuration = 0.5f;

    [SerializeField] private string serverURL = "https://games.example/game_directory/roterra.version";


    // Use this for initialization
    void Start () {
        canvasGroup = GetComponent<CanvasGroup>();
        // The window stays hidden and click-through until a newer build is found.
        canvasGroup.alpha = 0.0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        StartCoroutine(VerifyBuild());
	}
	
    IEnumerator VerifyBuild() {
        UnityWebRequest www = UnityWebRequest.Get(serverURL);
        yield return www.Send();

        if (www.isError) {
            DIGUtil.LogWarning("ERROR: Unable to check for latest version: " + www.error, transform);
        } else {
            int latestVersion = 0;
            // Integer parsing accepts surrounding whitespace, so a body of 302 followed by a
            // newline still parses, and against build 301 it opens the window.
            if (int.TryParse(www.downloadHandler.text, out latestVersion)) {
                if (VersionBuild.build < latestVersion) {
                    DIGUtil.LogWarning("WARNING: Installed version:" + VersionBuild.build + " is older than Latest version:" + latestVersion, transform);
                    StartCoroutine(ShowWindow());
                } else {
                    DIGUtil.Log("INFO: Verified Installed version:" + VersionBuild.build + " vs. Latest version:" + latestVersion, transform);
                }
            } else {
                DIGUtil.LogWarning("ERROR: Unable to parse latest version number:" + www.downloadHandler.text, transform);
            }
        }
        // The request is disposed on every path once it completes.
        www.Dispose();
    }

    IEnumerator ShowWindow() {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        canvasGroup.alpha = 0.0f;
        float fadeTime = 0.0f;

        while (fadeTime < showDuration) {
            fadeTime += Time.deltaTime;
            // Linear fade: after 0.5 s of a 1 s show, alpha is 0.5; the last step can go past 1,
            // which the line after the loop corrects.
            canvasGroup.alpha = fadeTime / showDuration;
            yield return null;
        }

        canvasGroup.alpha = 1.0f;
    }

    public void Dismiss () {
        // This also stops VerifyBuild if its request is still pending, and cuts short a fade in.
        StopAllCoroutines();
        StartCoroutine(FadeWindow());
    }

    IEnumerator FadeWindow() {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        // The fade out always starts from full opacity.
        canvasGroup.alpha = 1.0f;
        float fadeTime = 0.0f;

        while (fadeTime < hideDuration) {
            fadeTime += Time.deltaTime;
            canvasGroup.alpha = 1.0f - fadeTime / hideDuration;
            yield return null;
        }

        canvasGroup.alpha = 0.0f;
    }
}
