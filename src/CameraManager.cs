/*
 * Moves the camera each frame toward a goal pose around the active player, or around a focus
 * target that a puzzle zone sets. Awake creates three helper transforms: the goal pose, the static
 * world up that other scripts read, and a world orientation marker. SetupCamera must run before
 * LateUpdate does anything, because it finds the player manager and the world flip. Zones claim
 * the camera with an owner ID and supply field of view, height and distance, and only the same ID
 * can release the claim or change the world up lock.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraManager : MonoBehaviour
{
    private Camera mainCamera;
    //holds active cam position while tracking towards new target/transition
    private Transform focusTrackingTransform;

    //holds global up as defined in level design
    private static Transform worldUpTransform;
    //holds world up as influenced by world flip
    private static Transform worldOrientationTransform;

    // holds up global until paused
    private Quaternion restoreWorldUpRotation;

    //flag to lock world up
    private bool worldUpLocked;

    //the player manager
    private PlayerManager playerManager;

    //reference to cube manager
    private GameObject cubeManagerGO;

    //active transform to track
    private Transform activeTransform;

    //track last world up
    private Vector3 lastWorldUp;

    //the world flip
    private WorldFlip worldFlip;

    //the focus target
    private Transform focusTransform;

    /// <summary>
    /// 0 means no owner, so IsPuzzleFocusOwner(0) is true whenever nothing holds the camera.
    /// </summary>
    private int focusModeOwnerID;

    //the starting transform where the camera needs to be for transition
    private Transform cameraStartTransform;

    [Header("Camera Dampening Settings - Global")]
    public AnimationCurve cameraLerpCurve;

    //Cache the processor performance class for adjusting dampening
    private DeviceInfo.ProcessorPerformanceClass devicePerformanceClass;

    //quake
    private bool isShaking;

    //pause
    private bool isPaused;

    /* These are all of the public variables that are loaded in from level data */
    [Header("Camera Settings - Set in Level Config")]
    [Range(Constants.CAMERA_FOV_MIN, Constants.CAMERA_FOV_MAX)]
    private int cameraFieldOfView = Constants.CAMERA_FOV;

    //height above destination pt of camera
    [Range(Constants.CAMERA_HEIGHT_MIN, Constants.CAMERA_HEIGHT_MAX)]
    private float cameraFollowHeight = Constants.CAMERA_HEIGHT;

    //adjust the distance of the camera

    [Range(Constants.CAMERA_DISTANCE_MIN, Constants.CAMERA_DISTANCE_MAX)]
    private float cameraFollowDistance = Constants.CAMERA_DISTANCE;

    //adjust the camera's angle around the focus horizontally

    private float cameraRotation = Constants.CAMERA_ROTATION_STARTING_OFFSET;

    /// <summary>
    /// Yaw added to the world orientation marker: 0 when cameraRotation is a multiple of 90,
    /// otherwise 45.
    /// </summary>
    private float cameraStartingRotation = Constants.CAMERA_ROTATION_STARTING_OFFSET;

    //setters/getters

    //static that helps with flipping
    public static Transform GetWorldUpTransform()
    {
        return worldUpTransform;
    }

    public static Transform GetWorldOrientationTransform()
    {
        return worldOrientationTransform;
    }

    /// <summary>
    /// Write-only; while it is true, LateUpdate leaves the camera where it is.
    /// </summary>
    public bool IsShaking
    {
        set { isShaking = value; }
    }

    public Transform ActiveTransform
    {
        get { return activeTransform; }
    }

    public float CameraRotation
    {
        get { return cameraRotation; }
    }

    public float CameraStartingRotation
    {
        get { return cameraStartingRotation; }
    }

    public bool IsWorldUpLocked
    {
        get { return worldUpLocked; }
    }


    /// <summary>
    /// worldUpTransform is static, so each Awake replaces what GetWorldUpTransform returns.
    /// </summary>
    private void Awake()
    {
        //set up the camera and persistent objects in our current
        //scene

        mainCamera = gameObject.GetComponent<Camera>();
        activeTransform = null;
        focusTrackingTransform = new GameObject("Focus Tracking").transform;
        worldUpTransform = new GameObject("World Up").transform;
        worldOrientationTransform = new GameObject("World Orientation").transform;
        // Initialize dampening parameters based on device perf
        devicePerformanceClass = DeviceInfo.GetProcessorPerformanceClass();
    }

    /// <summary>
    /// Nothing here runs without a Cube Manager. Otherwise it resets state, takes PlayerManager and
    /// WorldFlip from that object, then snaps the camera to the start transform.
    /// </summary>
    public void SetupCamera(Transform startPositionTransform)
    {
        //each data level should have a cube manager. find it.
        cubeManagerGO = GameObject.Find("Cube Manager");

        //if we found it
        if (cubeManagerGO != null)
        {
            InitCamera();

            //set up player manager reference
            var cubeMgr = GameObject.Find("Cube Manager");
            if (cubeMgr)
            {
                playerManager = cubeMgr.GetComponent<PlayerManager>();
                worldFlip = cubeMgr.GetComponent<WorldFlip>();
            }
            else
            {
                Debug.LogError("Camera: SetupCamera: Unable to find Cube Manager, which is FATAL. Make sure the data scene has this as it's root object.");
            }
            //save the start transform and put camera into a suitable starting position
            cameraStartTransform = startPositionTransform;
            PositionCameraAtStart();
        }
    }

    /*

	Post-Processing Manager
	
	*/

    public void SetPostProcessing(PostProcessingProfile context)
    {
        // Leaves everything unchanged when no PostProcessingBehaviour is attached.
        PostProcessingBehaviour postProcessor = GetComponent<PostProcessingBehaviour>();
        if (postProcessor == null)
            return;
        postProcessor.profile = context;
    }

    /// <summary>
    /// Resets to yaw 45, field of view 60, height and distance 20, with no focus target and no
    /// owner.
    /// </summary>
    public void InitCamera()
    {
        // Reset all camera states to null and defaults
        StopAllCoroutines();

        transform.position = Vector3.zero;
        transform.eulerAngles = Vector3.zero;

        focusTrackingTransform.position = Vector3.zero;
        focusTrackingTransform.eulerAngles = Vector3.zero;
        worldUpTransform.eulerAngles = Vector3.zero;
        // Matching lastWorldUp to the reset up stops the first FocusCameraAt from treating it as a
        // flip.
        lastWorldUp = worldUpTransform.up;
        worldUpLocked = false;

        worldOrientationTransform.eulerAngles = Vector3.zero;

        //variables
        cameraRotation = Constants.CAMERA_ROTATION_STARTING_OFFSET;
        cameraStartingRotation = Constants.CAMERA_ROTATION_STARTING_OFFSET;
        focusTransform = null;
        activeTransform = null;
        focusModeOwnerID = 0;
        isShaking = false;
        isPaused = false;

        cameraFieldOfView = Constants.CAMERA_FOV;
        cameraFollowHeight = Constants.CAMERA_HEIGHT;
        cameraFollowDistance = Constants.CAMERA_DISTANCE;
    }

    public void PositionCameraAtStart()
    {
        //position the view at the start of the level

        //snap camera pos to start
        transform.position = cameraStartTransform.position;

        //get player position
        GameObject player = playerManager.GetActivePlayer();
        // Expects GetActivePlayer to return a player here; LateUpdate then eases the camera away
        // from this pose.
        transform.LookAt(player.transform.position, worldUpTransform.up);
    }

    /// <summary>
    /// Snaps to the last goal rotation and onto the player, so LateUpdate eases back out to the
    /// follow offset.
    /// </summary>
    public void SetCameraForContinue()
    {
        transform.rotation = focusTrackingTransform.rotation;

        //get player position
        GameObject player = playerManager.GetActivePlayer();
        if (player != null)
        {
            transform.position = player.transform.position;
        }
    }

    public void SetWorldUpLockState(int instanceID, bool lockState)
    {
        if (IsPuzzleFocusOwner(instanceID))
        {
            worldUpLocked = lockState;
        }
    }

    /// <summary>
    /// Changes only what is framed; the owner ID, field of view, height and distance stay as the
    /// owning zone set them.
    /// </summary>
    public void OverrideTargetTransform(Transform targetTransform)
    {
        focusTransform = targetTransform;
    }

    /// <summary>
    /// Pauses following before flipping. RestoreWorldUp must come after this call, because it flips
    /// back to the rotation saved here and unpauses.
    /// </summary>
    public void OverrideWorldUp(Quaternion overrideRotation)
    {
        restoreWorldUpRotation = worldUpTransform.rotation;
        isPaused = true;

        // flip world to new orientation
        worldFlip.SetWorldRotation(overrideRotation);
    }

    public void RestoreWorldUp()
    {
        worldFlip.SetWorldRotation(restoreWorldUpRotation);
        isPaused = false;
    }

    public bool IsPuzzleFocusOwner(int instanceID)
    {
        if (focusModeOwnerID == instanceID)
        {
            return true;
        }
        return false;
    }

    /*
	
	Camera Focus manipulation will be performed via puzzles. These puzzles invoke these calls to set
	the camera to a specific state, create targets and follow targets.
	*/

    public void SetCameraOwner(int instanceID, Transform targetTransform, int targetFOV, float targetHeight, float targetDistance)
    {
        // make sure the target transform is populated
        // in the puzzle generation tool, we save the location of a target
        if (targetTransform != null)
        {
            // A null target changes nothing. Otherwise the caller takes ownership even if another
            // ID held it, and the yaw snaps to the best-matching 45 degree step.
            focusTransform = targetTransform;
            focusModeOwnerID = instanceID;

            // update the camera parameters
            cameraFieldOfView = targetFOV;
            cameraFollowHeight = targetHeight;
            cameraFollowDistance = targetDistance;

            AlignCameraToTransform(focusTransform); //set cam rot to best match tgt rot
        }
    }

    /// <summary>
    /// Ignored unless the caller is the owner, so a zone cannot release framing that another zone
    /// took over.
    /// </summary>
    public void ClearCameraOwner(int instanceID)
    {
        if (IsPuzzleFocusOwner(instanceID))
        {
            focusTransform = null;
            focusModeOwnerID = 0;
        }
    }

    /// <summary>
    /// Truncates cameraRotation to an int before the test: 180 gives 0 and 135 gives 45.
    /// </summary>
    private void UpdateCameraStartingRotation()
    {
        // is the camera tilted relative to world up?
        // as the player's world up changes, we need to make sure the camera gets tilted with it
        cameraStartingRotation = Constants.CAMERA_ROTATION_STARTING_OFFSET;
        if ((int)cameraRotation % 90 == 0)
        {
            cameraStartingRotation = 0f;
        }
    }

    /// <summary>
    /// Tries the current yaw plus 0, 45, …, 315 degrees and keeps a candidate only if it is closer
    /// to the target's rotation than the running best. The first baseline is the current
    /// orientation's angle to the target's rotation. The yaw jumps rather than turning over
    /// time and is wrapped by a single 360 step, so 315 + 135 = 450 becomes 90.
    /// </summary>
    private void AlignCameraToTransform(Transform targetTransform)
    {
        // we want to check all possible positions relative to the current camera position and rotate between that range
        // get the closest rotation for the current camera position
        var currentWorldOrientation = Quaternion.AngleAxis(cameraRotation, worldUpTransform.up) * worldUpTransform.rotation;
        float angle = Quaternion.Angle(currentWorldOrientation, targetTransform.rotation);
        float closestRotation = cameraRotation;

        // we don't want to rotate towards the target, we want to pop to the new position
        // iterate over all the positions in increments of 45, sampling which angle is the most similar to the target's orientation
        for (int i = 0; i < (360 / 45); ++i)
        {
            float rotationAmt = cameraRotation + (i * 45f);
            var newOrientation = Quaternion.AngleAxis(rotationAmt, worldUpTransform.up) * worldUpTransform.rotation;
            var targetAngle = Quaternion.Angle(newOrientation, targetTransform.rotation);
            if (targetAngle < angle)
            {
                closestRotation = rotationAmt;
                angle = targetAngle;
            }
        }

        cameraRotation = closestRotation;

        if (cameraRotation > 360)
        {
            cameraRotation -= 360;
        }
        else if (cameraRotation < 0)
        {
            cameraRotation += 360;
        }

        UpdateCameraStartingRotation();
    }

    /*
	
	Late Update should be called every frame and will take care of following the
	player around the level.
	
	The FocusCameraAt method is what actually does the camera work
	
	*/

    private void LateUpdate()
    {
        //fail if not set up correctly
        if (playerManager != null && !isShaking && !isPaused)
        {
            //get current player info

            GameObject player = playerManager.GetActivePlayer();
            // Refreshed every frame; CameraPositioner compares against it to decide which player
            // may claim the camera.
            if (player != null)
            {
                activeTransform = player.transform;

                // A zone's focus target takes precedence over following the player.
                if (focusTransform != null)
                {
                    FocusCameraAt(focusTransform);
                }
                else
                {
                    FocusCameraAt(activeTransform);
                }
            }
        }
    }

    /*
	
	Rotate the camera around the focus so we can arrive at adjacent sides to the player
	
	*/

    public void RotateCameraLeft()
    {
        // For example, 45 - 90 = -45 wraps to 315.
        cameraRotation -= Constants.CAMERA_ROTATION_INCREMENT;
        if (cameraRotation > 360)
        {
            cameraRotation -= 360;
        }
        else if (cameraRotation < 0)
        {
            cameraRotation += 360;
        }
    }

    public void RotateCameraRight()
    {
        // For example, 315 + 90 = 405 wraps to 45.
        cameraRotation += Constants.CAMERA_ROTATION_INCREMENT;
        if (cameraRotation > 360)
        {
            cameraRotation -= 360;
        }
        else if (cameraRotation < 0)
        {
            cameraRotation += 360;
        }
    }

    /// <summary>
    /// Runs after world up changes. It tests the current yaw and the three further 90 degree steps
    /// about the new up, and keeps whichever is closest to the camera's present rotation, so the
    /// view keeps roughly its facing across a flip.
    /// </summary>
    private void SetBestNewCameraRotation()
    {
        //get the closest rotation for the current camera position
        var currentWorldOrientation = Quaternion.AngleAxis(cameraRotation, worldUpTransform.up) * worldUpTransform.rotation;
        float angle = Quaternion.Angle(currentWorldOrientation, transform.rotation);

        float closestRotation = cameraRotation;

        // select from the 90 degree angles nearest the camera
        for (int i = 1; i < 4; ++i)
        {
            float rotationAmt = cameraRotation + (i * 90f);
            var newOrientation = Quaternion.AngleAxis(rotationAmt, worldUpTransform.up) * worldUpTransform.rotation;
            var targetAngle = Quaternion.Angle(newOrientation, transform.rotation);
            if (targetAngle < angle)
            {
                closestRotation = rotationAmt;
                angle = targetAngle;
            }
        }

        cameraRotation = closestRotation;

        if (cameraRotation > 360)
        {
            cameraRotation -= 360;
        }
        else if (cameraRotation < 0)
        {
            cameraRotation += 360;
        }
    }

    private void FocusCameraAt(Transform trackingTransform)
    {
        // A move of world up beyond tolerance 0.5 since last frame triggers a new yaw choice.
        // lastWorldUp is only updated further down, after both look-at calls have used it.
        if (!DIGUtil.AreVectorsEqual(lastWorldUp, worldUpTransform.up, Constants.CAMERA_UP_VECTORS_MATCH_THRESHOLD))
        {
            SetBestNewCameraRotation();
        }

        // clamp our camera values just in case we're out of bounds
        cameraFollowHeight = Mathf.Clamp(cameraFollowHeight, Constants.CAMERA_HEIGHT_MIN, Constants.CAMERA_HEIGHT_MAX);
        // Zone-supplied values outside 1 to 80 units or 20 to 100 degrees are pulled back into
        // range every frame.
        cameraFollowDistance = Mathf.Clamp(cameraFollowDistance, Constants.CAMERA_DISTANCE_MIN, Constants.CAMERA_DISTANCE_MAX);
        mainCamera.fieldOfView = Mathf.Clamp(cameraFieldOfView, Constants.CAMERA_FOV_MIN, Constants.CAMERA_FOV_MAX);

        // Yaws the world up rotation by cameraRotation; its up and back axes place the goal
        // relative to the tracked point.
        var focusWorldOrientation = Quaternion.AngleAxis(cameraRotation, worldUpTransform.up) * worldUpTransform.rotation;
        var normalizedUpVector = focusWorldOrientation * Vector3.up;
        // With height and distance both 20, the goal sits 20 up and 20 back, about 28.3 units from
        // the target, and looks at a point 1.5 units above it.
        var normalizedFollowVector = focusWorldOrientation * -Vector3.forward;

        // get the offset where we want to have the camera
        worldOrientationTransform.position = trackingTransform.position + (cameraFollowDistance * normalizedFollowVector);

        // update look at and orientation
        worldOrientationTransform.LookAt(trackingTransform.position, lastWorldUp);
        // Rotate works in local space by default, so this turns the marker about its own up.
        worldOrientationTransform.Rotate(Vector3.up, cameraStartingRotation);

        // update the focus tracking transform
        focusTrackingTransform.position = trackingTransform.position + (cameraFollowHeight * normalizedUpVector) +
                                          (cameraFollowDistance * normalizedFollowVector);

        // the distance calculations to change the look at
        // are buttery smooth. Grow your distances to match
        focusTrackingTransform.LookAt(trackingTransform.position + (Constants.CAMERA_LOOK_AT_OFFSET_AMOUNT * lastWorldUp), lastWorldUp);

        // cache the last world up
        lastWorldUp = worldUpTransform.up;

        // Distance is in units and angle in degrees; the larger of the two drives the curve.
        var distanceFromTarget = Vector3.Distance(transform.position, focusTrackingTransform.position);
        var angleFromTarget = Quaternion.Angle(transform.rotation, focusTrackingTransform.rotation);

        // this seems to be buttery at long distances - extremely jarring at close proximity
        float dampening = cameraLerpCurve.Evaluate(Mathf.Max(distanceFromTarget, angleFromTarget));
        // A curve value of 0.1 becomes 0.2 right at the goal, or 0.16 on Low and Medium devices.
        // That test relies on Low and Medium ordering below the other classes.
        if (distanceFromTarget < Constants.CAMERA_LERP_THRESHOLD && angleFromTarget < Constants.CAMERA_LERP_THRESHOLD)
        {
            dampening *= Constants.CAMERA_LERP_THRESHOLD_MUL;
        }
        else if (devicePerformanceClass <= DeviceInfo.ProcessorPerformanceClass.Medium)  // Low or Medium perf speeds up the interpolation
        {
            dampening *= Constants.CAMERA_LERP_FAST_MUL;
        }

        // interpolate to match the target
        transform.position = Vector3.Lerp(transform.position, focusTrackingTransform.position, dampening);
        // Lerp and Slerp clamp the factor to 0..1, so any factor of 1 or more lands exactly on the
        // goal.
        transform.rotation = Quaternion.Slerp(transform.rotation, focusTrackingTransform.rotation, dampening);
    }
}
