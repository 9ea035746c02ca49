/*
 * Base class for menu views. The banner Animator's "Visible" flag shows and hides the menu, and
 * Toggle flips between OnEnter and OnExit. Pause and Unpause freeze and resume the banner
 * animation by setting its speed.
 */
using UnityEngine;

public class MenuView : MonoBehaviour {
    public GameObject banner;

    private Animator bannerAnimator;

    void Awake() {
        bannerAnimator = banner.GetComponent<Animator>();
    }

    public virtual void Start() {
        banner.SetActive(false);
    }

    public virtual void Init() { }

    public void Pause() {
        bannerAnimator.speed = 0.0f;
    }

    public void Unpause() {
        bannerAnimator.speed = 1.0f;
    }

    public void Toggle() {
        // The banner counts as shown only while it is active and its "Visible" flag is set.
        if (bannerAnimator.gameObject.activeSelf && bannerAnimator.GetBool("Visible")) {
            OnExit();
        } else {
            OnEnter();
        }
    }

    public virtual void OnEnter() {
        banner.SetActive(true);
        bannerAnimator.SetBool("Visible", true);
    }

    public virtual void OnExit() {
        // An inactive banner is left untouched; OnExitImmediate hides the banner with no
        // animation.
        if (bannerAnimator.gameObject.activeSelf) {
            bannerAnimator.SetBool("Visible", false);
        }
    }

    public void OnExitImmediate() {
        banner.SetActive(false);
    }
}
