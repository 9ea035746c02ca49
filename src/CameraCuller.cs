/*
 * Hides and shows cube chunks depending on where they sit relative to the main and focus cameras,
 * with viewport margins picked by the device's processor performance class. Awake builds the
 * margin table and finds the cameras, and SetupCameraCuller then starts one long-running coroutine
 * that gathers the chunks after a delay and checks them forever in frame-sized slices. Each entry
 * carries a frame stamp, shared by that loop, ActivateCubeChunk and ShowAllCubes, that keeps
 * recently shown chunks out of the checks. Chunks are only hidden while the lock controller is
 * unlocked and the focus camera is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraCuller : MonoBehaviour
{
    // Camera Culling is a performance saving method while testing if a cube's position is still in camera
    private CameraCullingDistances[] cameraCullingDistances;
    private int processorPerformanceClassIndex; // Integer conversion of DeviceInfo enum ProcessorPerformanceClass - use as array reference

    private Camera mainCamera;
    private Camera focusCamera;
    private LockController lockController;

    public bool disableCulling;

    /// <summary>
    /// Every chunk under culling control, each with its frame stamp.
    /// </summary>
    private List<CameraCullingInfo> cameraCullingInfoList;

    private void Awake()
    {
        // Created here so ActivateCubeChunk works before the coroutine runs; entries added that
        // early are dropped when UpdateCubeVisibility builds its own list.
        cameraCullingInfoList = new List<CameraCullingInfo>();

        SetupCameraCullingDistances();

        mainCamera = gameObject.GetComponent<Camera>();
        // The culling loop reads focusCamera.enabled each pass, so a child named Camera Focus with
        // a Camera is expected once culling starts.
        var focusCameraTransform = transform.Find("Camera Focus");
        if (focusCameraTransform != null)
        {
            focusCamera = focusCameraTransform.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Sizes the table by the enum's name count and fills it by casting each class to int, which
    /// only works while the classes are numbered from 0 without gaps. Higher classes get a wider
    /// window and a deeper rear limit, so faster devices keep more chunks shown.
    /// </summary>
    private void SetupCameraCullingDistances()
    {
        // Define the ranges for culling cubes based on performance class

        cameraCullingDistances = new CameraCullingDistances[Enum.GetNames(typeof(DeviceInfo.ProcessorPerformanceClass)).Length];

        // These values are what fraction of the view width from the center would cause a cube
        // to get removed from the scene. A value of 0.5 means that at the edge of the view frame,
        // a cube would be removed from the scene, going upwards until 1 means that at the edge of the
        // view frame a cube will never be culled.

        // Multi-state cube culling is achieved by using different culling distances for distances
        // behind the camera (negative) and distances greater than the camera focus, in front (positive)
        // Granular distances to avoid issue with even and odd side effects (cubes flicker in view or fail to
        // cull at a certain angle)

        cameraCullingDistances[(int)DeviceInfo.ProcessorPerformanceClass.Low] = new CameraCullingDistances(-0.4f, 1.4f, -20);
        cameraCullingDistances[(int)DeviceInfo.ProcessorPerformanceClass.Medium] = new CameraCullingDistances(-0.6f, 1.6f, -30);
        cameraCullingDistances[(int)DeviceInfo.ProcessorPerformanceClass.High] = new CameraCullingDistances(-0.9f, 1.9f, -40);
        cameraCullingDistances[(int)DeviceInfo.ProcessorPerformanceClass.Ultra] = new CameraCullingDistances(-1.2f, 2.2f, -50);
        // Conversion of enum to integer option
        processorPerformanceClassIndex = (int)DeviceInfo.GetProcessorPerformanceClass();
    }

    /// <summary>
    /// Must run after a lock controller exists, because every hide decision reads
    /// lockController.IsLocked.
    /// </summary>
    public void SetupCameraCuller()
    {
        lockController = ElterenUtil.GetLockController();
        StartCoroutine(UpdateCubeVisibility());
    }

    /// <summary>
    /// Shows the chunk at once and stamps it 60 frames ahead. Checks skip a chunk until frameCount
    /// passes stamp + 60, so a chunk activated at frame 1000 gets stamp 1060 and is next checked at
    /// frame 1121. A chunk not yet in the list is appended, so the loop tracks it from then on.
    /// </summary>
    public void ActivateCubeChunk(GameObject targetCubeGameObject)
    {
        // Activate a cube and give it a 1 second grace period before starting frustum check again. The edge check
        //  can get cubes that were just activated and cull them accidentally due to distance from camera

        if (targetCubeGameObject.activeSelf) // If it is active already, do nothing
        {
            return;
        }

        int targetCubeIndex = -1;

        for (int i = 0; i < cameraCullingInfoList.Count; i++)
        {
            if (cameraCullingInfoList[i].CubeChunk == targetCubeGameObject)
            {
                targetCubeIndex = i;
                break;
            }
        }

        if (targetCubeIndex >= 0)
        {
            cameraCullingInfoList[targetCubeIndex].CubeChunk.SetActive(true);
            cameraCullingInfoList[targetCubeIndex].CubeFrame = Time.frameCount + Constants.CAMERA_CULLER_ACTIVATION_PROTECTION_FRAMES;
        }
        else
        {
            cameraCullingInfoList.Add(new CameraCullingInfo(targetCubeGameObject, Time.frameCount + Constants.CAMERA_CULLER_ACTIVATION_PROTECTION_FRAMES));
            targetCubeGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The first full pass uses an interval larger than the list, so it never yields partway and
    /// hides everything off-screen in one go. Afterwards each round runs an activate-only pass
    /// through the focus camera when it is enabled, then a normal pass through the main camera.
    /// </summary>
    private IEnumerator UpdateCubeVisibility()
    {
        // Use a small coroutine delay for the scene to load
        yield return new WaitForSeconds(Constants.CAMERA_CULLER_START_PAUSE);

        // Using an arbitrary tag to search for scene Cube Controls
        var cubeControls = GameObject.FindGameObjectsWithTag("Cube");

        cameraCullingInfoList = new List<CameraCullingInfo>(cubeControls.Length);
        for (int i = 0; i < cubeControls.Length; i++)
        {
            // Don't add cubes that are the children of Island Cubes since they are not actually Cubes, they are simply textures
            if (cubeControls[i].transform.parent.gameObject.tag != "Island")
            {
                // The parent of each tagged object is what gets switched on and off, so every
                // tagged object needs a parent; stamp 0 makes it eligible on the first pass.
                cameraCullingInfoList.Add(new CameraCullingInfo(cubeControls[i].transform.parent.gameObject, 0));
            }
        }

        Debug.Log("NUMBER OF CUBES: " + cameraCullingInfoList.Count);

        // Run one time with the intent to cull all cubes outside of the main camera frustum
        yield return CheckAndUpdateCubeVisibility(mainCamera, cameraCullingInfoList.Count + 1);

        // Run through all the cubes one by one, checking their distance from the camera and venturing them out of the scene or back in

        // A while loop will allow us to continually cull cubes when they are close or far away from the player
        while (cameraCullingInfoList.Count > 0)
        {
            // Debug-only features that disables culling or sets all cubes to be visible
            if (disableCulling)
            {
                // Re-enables and restamps every chunk still there each frame while culling is off.
                ShowAllCubes();
                yield return null;
            }
            else
            {
                if (focusCamera.enabled)
                {
                    // Activate-only, so the focus view can reveal chunks but never hides them.
                    yield return CheckAndUpdateCubeVisibility(focusCamera, Constants.CAMERA_CULLER_CUBES_PER_BATCH_FOCUS, true);
                }

                // The only pass that can hide chunks.
                yield return CheckAndUpdateCubeVisibility(mainCamera, Constants.CAMERA_CULLER_CUBES_PER_BATCH);
            }
        }
    }

    /// <summary>
    /// A chunk passes when its viewport x and y both lie strictly between min and max, its viewport
    /// z (depth along the camera's forward axis) exceeds rearDepth, and it is near enough. A min of
    /// -0.4 with a max of 1.4 would keep a chunk up to 0.4 viewport widths past either edge.
    /// </summary>
    private bool IsCubeActive(Camera originCamera, Vector3 cubePos)
    {
        // Check if the input cube's position in viewport coordinates is outside of the min/max distance 
        // defined at the top of this script

        var cubeViewportPosition = originCamera.WorldToViewportPoint(cubePos);
        if (cubeViewportPosition.x > cameraCullingDistances[processorPerformanceClassIndex].min &&
            cubeViewportPosition.x < cameraCullingDistances[processorPerformanceClassIndex].max &&
            cubeViewportPosition.y > cameraCullingDistances[processorPerformanceClassIndex].min &&
            cubeViewportPosition.y < cameraCullingDistances[processorPerformanceClassIndex].max &&
            cubeViewportPosition.z > cameraCullingDistances[processorPerformanceClassIndex].rearDepth)
        {
            var distSq = DIGUtil.DistanceSquared(originCamera.transform.position, cubePos);
            // Compared with 300 * 300 = 90000, which avoids taking a square root for each chunk.
            if (distSq < Constants.CAMERA_CULLER_DISTANCE_SQ)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// A chunk holding a player, passing IsCubeActive, or flagged CullingDisabled is shown, with
    /// the flag checked last so it overrides both. The loop yields after index checkInterval and
    /// then every checkInterval entries, so with 100 it yields at i = 100, 200 and so on.
    /// </summary>
    private IEnumerator CheckAndUpdateCubeVisibility(Camera originCamera, int checkInterval, bool activateOnly = false)
    {
        var nextBreak = checkInterval;
        for (int i = 0; i < cameraCullingInfoList.Count; i++)
        {
            // We will give a 1 second(60 frames) grace period for cubes that were just activated
            if (cameraCullingInfoList[i].CubeFrame + Constants.CAMERA_CULLER_DEACTIVATION_PROTECTION_FRAMES < Time.frameCount)
            {
                var targetCube = cameraCullingInfoList[i].CubeChunk;
                if (targetCube != null)
                {
                    // assume false;
                    bool activate = false;
                    // If the player in question is in the cube
                    if (cameraCullingInfoList[i].CubeRotationControl != null)
                    {
                        activate = cameraCullingInfoList[i].CubeRotationControl.HasPlayer;
                    }

                    if (!activate)
                    {
                        activate = IsCubeActive(originCamera, targetCube.transform.position);
                    }

                    if (cameraCullingInfoList[i].CullingDisabled)
                    {
                        activate = true;
                    }

                    if (activate)
                    {
                        if (!targetCube.activeSelf)
                        {
                            targetCube.SetActive(true);
                            // The fresh stamp stops a chunk sitting on the window edge from being
                            // hidden again within the next 60 frames.
                            cameraCullingInfoList[i].CubeFrame = Time.frameCount;
                        }
                    }
                    else if (!activateOnly && !lockController.IsLocked && targetCube.activeSelf && !focusCamera.enabled)
                    {
                        // While the focus camera is on, no pass hides anything.
                        targetCube.SetActive(false); //not in view
                    }
                }
            }

            // Periodically yield to give the CPU time to breathe
            if (i >= nextBreak)
            {
                nextBreak = i + checkInterval;
                yield return null;
            }
        }

        // Ends every pass on a frame boundary, even when the list was shorter than the interval
        // and no slice yield happened.
        yield return null;
    }

    private void ShowAllCubes()
    {
        for (int r = 0; r < cameraCullingInfoList.Count; r++)
        {
            var targetCube = cameraCullingInfoList[r].CubeChunk;
            if (targetCube != null)
            {
                targetCube.SetActive(true);
                cameraCullingInfoList[r].CubeFrame = Time.frameCount;
            }
        }
    }
}
