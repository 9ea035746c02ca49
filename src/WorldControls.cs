/*
 * Handles the left and right spin buttons: a press, if the lock controller is free, locks it, asks
 * the camera manager to rotate and marks the event consumed. UpdateReferences must run after Start
 * and before any spin, since it fetches the lock controller and camera manager and shows or hides
 * both buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldControls : MonoBehaviour {

    private GameObject cubeManagerGO;
    private CameraManager cameraManager;
    private LockController lockController;

    private Button leftButton;
    private Button rightButton;

    private bool consumedEvent;

    public bool spinButtonsEnabled;

    #region Initializaiton

    private void Start() {
        leftButton = transform.Find("Left").gameObject.GetComponent<Button>();
        rightButton = transform.Find("Right").gameObject.GetComponent<Button>();
    }

    #endregion

    #region Update

    /// <summary>
    /// Unlocking in LateUpdate keeps the lock held through the rest of the frame that took it.
    /// </summary>
    private void LateUpdate() {
        if (consumedEvent) {
            consumedEvent = false;
            lockController.Unlock();
        }
    }

    public void UpdateReferences() {
        lockController = ElterenUtil.GetLockController();
        cameraManager = DIGUtil.GetCameraManager();

        leftButton.gameObject.SetActive(spinButtonsEnabled);
        rightButton.gameObject.SetActive(spinButtonsEnabled);
    }

    private bool ReadyForWorldAction() {
        if (lockController.IsLocked) {
            return false;
        }

        return true;
    }

    public void SpinWorldLeft() {
        if (ReadyForWorldAction()) {
            lockController.Lock();
            consumedEvent = true;
            cameraManager.RotateCameraLeft();
        }
        
    }

    public void SpinWorldRight() {
        if (ReadyForWorldAction()) {
            lockController.Lock();
            consumedEvent = true;
            cameraManager.RotateCameraRight();
        }
    }

    #endregion
}
