using UnityEngine;
using System.Collections;

public class SwitchIndicator : MonoBehaviour {
    private static float SCALE_ANIMATION_TOLERANCE = 0.1f;
	private static Vector3 FLAT_SCALE = new Vector3(1.0f, 0.0f, 1.0f);
	private static Color COLOR_INACTIVE = Color.white;

    private bool active;
	private Color currentColor;
	private MeshRenderer highlightRenderer;
    private MaterialPropertyBlock propBlock;
    private Coroutine colorRoutine;

    void Awake() {
		highlightRenderer = GetComponent<MeshRenderer> ();
        propBlock = new MaterialPropertyBlock ();
	}

    void Start() {
		currentColor = COLOR_INACTIVE;
    	active = false;
	}

    /** Change the color of the indicator to the active color (animates even if the indicator is active)
      * @param activeColor Target color for the indicator */
    public void Activate(Color activeColor) {
        if (!active) {
            active = true;

            if (this.isActiveAndEnabled) {
                StopAllCoroutines();
                StartCoroutine(RunActivation());
            }
        }

        ChangeColor(activeColor);
	}

    /** Change the color of the indicator to the inactive color (animates even if the indicator is inactive) */
    public void Deactivate() {
        if (active) {
            active = false;

            if (this.isActiveAndEnabled) {
                StopAllCoroutines();
                StartCoroutine(RunDeactivation());
            }
        }

        ChangeColor(COLOR_INACTIVE);
	}

    /** Change the current color of the indicator to the target color
      * @param newColor Target color for the indicator */
    void ChangeColor(Color newColor) {
        if (highlightRenderer != null && this.isActiveAndEnabled) {
            if (colorRoutine != null) {
                StopCoroutine(colorRoutine);
            }
            colorRoutine = StartCoroutine(LerpToColor(newColor));
        }
    }

    /** Animates the indicator from a scale of 0 to 1 */
    IEnumerator RunActivation() {
        highlightRenderer.enabled = true;

        if (transform.localScale.y > 1.0f - SCALE_ANIMATION_TOLERANCE) {
            transform.localScale = Vector3.one;
            yield break;
        }

        Vector3 lerpScale = transform.localScale;
        float t = 0.0f;
        while (t <= 1.0) {
            t += Time.deltaTime;
            lerpScale.y = Curves.Instance.faceFaderCurve.Evaluate(t);
            transform.localScale = lerpScale;

            yield return null;
        }
    }

    /** Animates the indicator from a scale of 1 to 0 */
    IEnumerator RunDeactivation() {
        if (transform.localScale.y < SCALE_ANIMATION_TOLERANCE) {
            transform.localScale = FLAT_SCALE;
            yield break;
        }

        Vector3 lerpScale = transform.localScale;
        float t = 0.0f;
        while (t <= 1.0) {
            t += Time.deltaTime;
            lerpScale.y = Curves.Instance.faceFaderCurve.Evaluate(1.0f - t);
            transform.localScale = lerpScale;

            yield return null;
        }

        highlightRenderer.enabled = false;
    }

    /** Change the current color of the indicator to the target color
     * @param newColor Target color for the indicator */
    IEnumerator LerpToColor(Color newColor) {
        float t = 0.0f;
        Color oldColor = currentColor;
        while (t < 1.0f) {
            t += Time.deltaTime;

            currentColor = Color.Lerp(oldColor, newColor, t);
            propBlock.SetColor("_TeamColor", currentColor);
            highlightRenderer.SetPropertyBlock(propBlock);

            yield return null;
        }
    }
}
