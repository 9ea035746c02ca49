/*
 * Hides a child named Cube on wake, if present; nothing more.
 */
using UnityEngine;

public class WaterfallParticles : MonoBehaviour {

    #region Initialization
    private void Awake() {
        Transform test = transform.Find("Cube");
        if (test != null) {
            test.gameObject.SetActive(false);
        }
    }
    #endregion

}
