/*
 * Hides a child named Cube on wake, if present; nothing more.
 */
using UnityEngine;

public class WaterfallParticles : MonoBehaviour {

    #region Initialization
    private void Awake() {
        Transform cube = transform.Find("Cube");
        if (cube != null) {
            cube.gameObject.SetActive(false);
        }
    }
    #endregion

}
