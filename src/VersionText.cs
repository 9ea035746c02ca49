/*
 * Writes the application version constant followed by the build number into this object's Text;
 * without a Text component it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour {

    Text versionText;

    // Use this for initialization
    void Start () {
        versionText = GetComponent<Text>();

        if(versionText != null) {
            versionText.text = Constants.APPLICATION_VERSION+VersionBuild.build.ToString();
        }
    }
}
