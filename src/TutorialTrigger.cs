/*
 * Shows an animated tutorial icon while a collider is inside this trigger, pins the icon on screen
 * over targetCube each frame, and hides it on exit. When the cube's CubeRotationControl reports a
 * finished rotation, the tutorial ends for good by deactivating this object. The exception is when
 * requireRotation is set and the last entering collider's input was not a swipe.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTrigger : MonoBehaviour {

    public GameObject tutorialIcon;
    public CubeRotationControl targetCube;
    public bool requireRotation;

    private Animator animator;
    private Camera mainCamera;
    private RectTransform iconRectTransform;
    private InputManagerV2 input;
    private bool playing;

    void Start() {
        mainCamera = Camera.main;
        if(tutorialIcon != null) {
            iconRectTransform = tutorialIcon.GetComponent<RectTransform>();
            animator = tutorialIcon.GetComponent<Animator>();
        }
        if(targetCube != null) {
            // Subscribed here and removed in OnDestroy, so the event holds no reference to a
            // destroyed trigger.
            targetCube.GetComponentInParent<CubeRotationControl>().OnRotationCompleted += StopTutorial;
        }
    }

    void Update() {
        if(playing) {
            // Converts the cube's world position into screen space each frame, so the icon follows
            // the cube on screen.
            iconRectTransform.position = mainCamera.WorldToScreenPoint(targetCube.transform.position);
        }
    }

	void OnTriggerEnter(Collider collider) {
        // Kept for StopTutorial's swipe check; it is null when the entering collider has no
        // InputManagerV2.
        input = collider.GetComponent<InputManagerV2>();

        if(animator != null) {
            animator.SetBool("tutorialStart", true);
            playing = true;
        }

    }

    void OnTriggerExit(Collider collider) {
        if(animator != null) {
            animator.SetBool("tutorialStart", false);
            playing = false;
        }
    }

    void OnDestroy() {
        if(targetCube != null) {
            targetCube.GetComponentInParent<CubeRotationControl>().OnRotationCompleted -= StopTutorial;
        }
    }

    void StopTutorial() {
        if(animator != null) {
            // With requireRotation set, a finished rotation that was not made by swiping leaves
            // the tutorial running.
            if(requireRotation && input != null && !input.IsSwipe) {
                return;
            }
            animator.SetBool("tutorialStart", false);
            playing = false;
            gameObject.SetActive(false); //only show the tutorial once
        }
    }

}
