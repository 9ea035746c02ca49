/*
 * Scrolls the credit panels, which are this object's children, upward in an endless loop.
 * ResetCredits moves every panel out of view, puts the first at the origin with the second
 * directly beneath it, and restarts ScrollCredits. After the opening hold, that coroutine nudges
 * the active and next panel up each frame. Once the next panel reaches the origin, CycleCredits
 * advances the pair and the scroll pauses for panelHoldTime.
 */
using UnityEngine;
using System.Collections;

public class Credits : MonoBehaviour {

    int activeIndex = 0;
    RectTransform[] credits;
    RectTransform activeCredits;
    RectTransform nextCredits;

    [SerializeField] private float startHoldTime = 3.0f;
    [SerializeField] private float panelHoldTime = 2.0f;
    [SerializeField] private float scrollSpeed   = 0.5f;

	/// <summary>
	/// The child list is rebuilt on every enable, so panels added or reordered while the object was
	/// disabled are picked up.
	/// </summary>
	void OnEnable () {
        credits = new RectTransform[transform.childCount];
        for(int i = 0; i < transform.childCount; i++) {
            credits[i] = transform.GetChild(i) as RectTransform;
        }

        ResetCredits();
	}

    public void ResetCredits() {
        for(int i = 0; i < credits.Length; i++) {
            Vector3 position = credits[i].anchoredPosition;
            position.y = -500.0f;
            credits[i].anchoredPosition = position;
        }

        CycleCredits(0);
        StopAllCoroutines();
        StartCoroutine(ScrollCredits());
    }

    IEnumerator ScrollCredits() {
        // The first panel stays still for both holds combined: 3 + 2 = 5 seconds with the
        // defaults.
        yield return new WaitForSeconds(startHoldTime+panelHoldTime);

        while(gameObject.activeSelf) {
            if(nextCredits.anchoredPosition.y >= 0.0f) {
                CycleCredits();
                yield return new WaitForSeconds(panelHoldTime);
            }

            Vector3 temp = activeCredits.localPosition;
            // Movement is per frame, not per second: with a 400-unit-tall panel and a step of 0.5,
            // bringing the next panel up takes 800 frames.
            temp.y += scrollSpeed;
            activeCredits.localPosition = temp;
            temp = nextCredits.localPosition;
            temp.y += scrollSpeed;
            nextCredits.localPosition = temp;

            yield return new WaitForEndOfFrame();
        }
    }

    void CycleCredits() {
        CycleCredits(activeIndex + 1);
    }

    void CycleCredits(int index) {
        // The modulo wraps from the last child back to the first, so the credits loop; at least
        // one child panel is needed.
        activeIndex = (index) % credits.Length;
        activeCredits = credits[activeIndex];
        nextCredits = credits[(activeIndex + 1) % credits.Length];

        activeCredits.anchoredPosition = Vector3.zero;
        Vector3 temp = nextCredits.anchoredPosition;
        // The next panel sits exactly one active-panel height below, so the two stay edge to edge
        // while they scroll.
        temp.y = -activeCredits.rect.height;
        nextCredits.anchoredPosition = temp;
    }
}
