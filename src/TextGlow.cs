/*
 * Lights the TextMeshPro material's _GlowPower for three seconds on each Glow call; a new call
 * restarts the timer.
 */
using UnityEngine;
using TMPro;
using System.Collections;


public class TextGlow : MonoBehaviour {

    private TextMeshProUGUI text;

    readonly string GLOW_POWER = "_GlowPower";

    /// <summary>
    /// Static, so every instance shares one WaitForSeconds instead of allocating a new one per
    /// glow.
    /// </summary>
    private static WaitForSeconds glowDelay = new WaitForSeconds(3.0f);

    // Use this for initialization
    void Awake () {
        text = GetComponent<TextMeshProUGUI>();
	}

    public void Glow()
    {
        StopAllCoroutines();
        StartCoroutine(GlowOn());
    }

    void OnDisable() {
        // Coroutines stop when the object is disabled, so the glow is switched off here to keep it
        // from staying lit.
        text.fontMaterial.SetFloat(GLOW_POWER, 0.0f);
    }

    private IEnumerator GlowOn()
    {
        text.fontMaterial.SetFloat(GLOW_POWER, 1.0f);
        yield return glowDelay;
        text.fontMaterial.SetFloat(GLOW_POWER, 0.0f);
    }
}
