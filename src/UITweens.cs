/*
 * Coroutines that fade a CanvasGroup in or out with Mathf.SmoothStep easing over duration seconds.
 * Each then snaps alpha to its end value and calls onComplete. Run them with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public static class UITweens {
	public static IEnumerator FadeCanvasIn(CanvasGroup target, float duration = Constants.STORY_UI_FADE_DURATION, System.Action onComplete = null) {
        float t = 0.0f;
        target.interactable = true;
        // Input is enabled as soon as the fade in starts, while the canvas is still transparent.
        target.blocksRaycasts = true;

        //smooth step by Hermite interpolation
        while (t < duration) {
            // Alpha is computed before t advances, so the first frame is fully transparent; 0.25 s
            // into a 0.5 s fade, SmoothStep gives 0.5.
            target.alpha = Mathf.SmoothStep(0.0f, 1.0f, t / duration);
            t += Time.deltaTime;
            yield return null;
        }

        target.alpha = 1f;

        if (onComplete != null) {
            onComplete();
        }
    }
    
    public static IEnumerator FadeCanvasOut(CanvasGroup target, float duration = Constants.STORY_UI_FADE_DURATION, System.Action onComplete = null) {
        float t = 0.0f;
        target.interactable = false;

        //smooth step by Hermite interpolation
        while (t < duration) {
            target.alpha = Mathf.SmoothStep(1.0f, 0.0f, t / duration);
            t += Time.deltaTime;
            yield return null;
        }

        target.alpha = 0f;
        // Raycasts stay blocked until the fade out ends, so clicks don't reach what lies behind
        // the canvas mid-fade.
        target.blocksRaycasts = false;

        if(onComplete != null) {
            onComplete();
        }
    }
}
