/*
 * Sets the attached Text to Prefix, VersionNumber and Suffix joined together once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback
{

    public class SetVersionText : MonoBehaviour {

        public string VersionNumber;

        public string Prefix;
        public string Suffix;

	    void Start () {
            Text text = GetComponent<Text>();
            text.text = Prefix + VersionNumber + Suffix;
        }
    }
}
