/*
 * Rotates the World Up object and sets gravity along its down axis at 9.81. StartRotatingWorld
 * respects the lock controller and the camera's world-up lock and skips a rotation already in
 * place, while SetWorldRotation always applies.
 */
using UnityEngine;

public class WorldFlip : MonoBehaviour {

    #region Private variables

    private Transform worldUpTransform;
    private LockController lockController;
    private CameraManager cameraManager;

    #endregion

    #region Initialization
    // Use this for initialization
    void Start() {
        worldUpTransform = GameObject.Find("World Up").transform;
        lockController = ElterenUtil.GetLockController();
        cameraManager = DIGUtil.GetCameraManager();

        Physics.gravity = worldUpTransform.up * -9.81f;
    }

    public void StartRotatingWorld(Quaternion targetQuaternion) {
        if (!lockController.IsLocked && !cameraManager.IsWorldUpLocked) {
            if (worldUpTransform.rotation != targetQuaternion) {
                RotateWorld(targetQuaternion);
            }
        }
    }

    public void SetWorldRotation(Quaternion targetQuaternion) {
        RotateWorld(targetQuaternion);
    }

    private void RotateWorld(Quaternion targetQuaternion) {
        worldUpTransform.rotation = targetQuaternion;
        // Euler angles are rounded to whole degrees so float drift cannot build up; for example
        // 89.9997 becomes 90.
        worldUpTransform.eulerAngles = new Vector3(
            Mathf.RoundToInt(worldUpTransform.eulerAngles.x),
            Mathf.RoundToInt(worldUpTransform.eulerAngles.y),
            Mathf.RoundToInt(worldUpTransform.eulerAngles.z));

        Physics.gravity = worldUpTransform.up * -9.81f;
    }
    #endregion

}
