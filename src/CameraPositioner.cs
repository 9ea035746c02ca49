/*
 * Marks a trigger zone that, while the active player stands in it, claims the camera through
 * CameraManager with this zone's target, field of view, height and distance. In play mode Awake
 * finds the shared World Up transform, deletes the preview camera child and hides the zone's
 * meshes, and Start fetches the camera manager. Each player and zone pair gets its own owner ID.
 * The claim is released when a non-active player is in the zone, when the active player leaves it
 * or when the enter/exit count returns to zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraPositioner : MonoBehaviour, ICheckConfig
{
    private CameraManager cameraManager;

    //describes a target that the camera should focus on
    private Transform focusTransform;

    public Transform FocusTransform
    {
        get { return focusTransform; }
    }

    //this is true when the user wants the camera to use
    //the player as the focus target
    public bool followPlayer;

    private Transform worldUpTransform;
    public bool lockWorldUp;

    //camera will override these global camera settings when
    //the focus is engaged
    [Range(Constants.CAMERA_FOV_MIN, Constants.CAMERA_FOV_MAX)]
    public int cameraFOV = Constants.CAMERA_FOV;
    [Header("Camera Settings")]
    private Camera cameraPreview;

    [Range(Constants.CAMERA_HEIGHT_MIN, Constants.CAMERA_HEIGHT_MAX)]
    public float cameraHeight = Constants.CAMERA_HEIGHT;

    [Range(Constants.CAMERA_DISTANCE_MIN, Constants.CAMERA_DISTANCE_MAX)]
    public float cameraDistance = Constants.CAMERA_DISTANCE;

    private int meshCollisionCount;
    private int cameraFOVModifier;

    /// <summary>
    /// Runs in edit mode too, so the Camera Target child is looked up in the editor as well; the
    /// play-mode steps below only happen while playing.
    /// </summary>
    private void Awake()
    {
        //our trigger is the child of our layout container
        focusTransform = transform.Find("Camera Target");

        if (Application.isPlaying)
        {
            // Relies on the World Up object that CameraManager.Awake creates.
            GameObject worldUpObject = GameObject.Find("World Up");
            if (worldUpObject)
            {
                worldUpTransform = worldUpObject.transform;
            }

            Transform cam = transform.Find("Camera");
            if (cam != null)
                DestroyImmediate(cam.gameObject);
            var renderers = GetComponentsInChildren<MeshRenderer>();
            if (renderers.Length > 0)
            {
                for (int i = 0; i < renderers.Length; ++i)
                {
                    renderers[i].enabled = false;
                }
            }
        }
    }

    private void Start()
    {
        if (Application.isPlaying)
        {
            cameraManager = DIGUtil.GetCameraManager();
        }
    }

    public void CheckConfigAtLevelSave()
    {
        // check the focus transform
        if (focusTransform == null)
        {
            Debug.LogWarning("CameraPositioner:" + DIGUtil.GetHierarchyPath(transform) + "Please set FocusTransform", this);
        }

        if (cameraFOV != Constants.CAMERA_FOV)
        {
            Debug.LogWarning("CameraPositioner:" + DIGUtil.GetHierarchyPath(transform) + "Please set FoV to " + Constants.CAMERA_FOV + " and reframe positioner.", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
    }

    /// <summary>
    /// Adds the player's instance ID to this zone's ID, so each player and zone pair gets a
    /// distinct owner ID; with no player, only the zone's ID is used.
    /// </summary>
    private int GetPositionerInstanceID(Transform playerTransform)
    {
        int instanceID = 0;
        if (playerTransform)
        {
            instanceID = playerTransform.GetInstanceID();
        }
        instanceID += this.GetInstanceID();
        return instanceID;
    }

    public void OnTriggerStay(Collider collider)
    {
        if (focusTransform != null && collider.CompareTag("Player"))
        {
            // we only want the active transform to trigger a camera focus change
            if (cameraManager.ActiveTransform == collider.transform)
            {
                if (!cameraManager.IsPuzzleFocusOwner(GetPositionerInstanceID(collider.transform)))
                {
                    // Claims only when the zone's up is within about 8 degrees of world up (cos
                    // 8.1° ≈ 0.99), so zones on other faces stay idle until the world flips to
                    // them.
                    float dot = Vector3.Dot(transform.up, worldUpTransform.up);
                    if (dot >= Constants.FACE_UP_DOT_THRESHOLD)
                    {
                        cameraManager.SetCameraOwner(GetPositionerInstanceID(collider.transform), focusTransform, cameraFOV + cameraFOVModifier, cameraHeight, cameraDistance);
                        if (followPlayer)
                        {
                            // Keeps this zone's framing values but follows the player instead of
                            // the fixed target.
                            cameraManager.OverrideTargetTransform(cameraManager.ActiveTransform);
                        }
                    }

                    // Has effect only if the claim above succeeded, since SetWorldUpLockState
                    // checks ownership.
                    cameraManager.SetWorldUpLockState(GetPositionerInstanceID(collider.transform), lockWorldUp);
                }
            }
            else
            {
                // Releases only a claim made for this same player.
                cameraManager.ClearCameraOwner(GetPositionerInstanceID(collider.transform));
            }
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (focusTransform != null && collider.CompareTag("Player"))
        {
            meshCollisionCount++;
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            meshCollisionCount--;
            if (meshCollisionCount == 0 || cameraManager.ActiveTransform == collider.transform)
            {
                cameraManager.ClearCameraOwner(GetPositionerInstanceID(collider.transform));
            }
        }
    }
}
