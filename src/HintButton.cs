/*
 * Button that flips the shared hint setting, relabels itself to match and asks every
 * SwitchIndicatorController in the scene to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintButton : MonoBehaviour {

    const string DISPLAY_TEXT = "Show Switch Effects";
    const string HIDE_TEXT = "Hide Effects";

    private Text buttonText;

	// Use this for initialization
	void Awake () {
        buttonText = GetComponentInChildren<Text>();
        // The label starts from the stored setting, so it is correct as soon as the button loads.
        buttonText.text = PlayerGameState.HintsEnabled ? HIDE_TEXT : DISPLAY_TEXT;
	}

    public void ToggleHints() {
        PlayerGameState.HintsEnabled = !PlayerGameState.HintsEnabled;
        buttonText.text = PlayerGameState.HintsEnabled ? HIDE_TEXT : DISPLAY_TEXT;

        foreach (SwitchIndicatorController controller in FindObjectsOfType<SwitchIndicatorController>()) {
            controller.UpdateIndicators();
        }
    }
}
