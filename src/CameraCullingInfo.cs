/*
 * Holds camera culling data for one cube chunk: the chunk, the CubeRotationControl found in its
 * children, a settable frame counter and whether culling is off. CameraCullingDistances groups
 * min, max and rear depth values, and its constructor always replaces the field defaults.
 */
using UnityEngine;

public class CameraCullingInfo
{
    private GameObject cubeChunk;
    private CubeRotationControl cubeRotationControl;
    private int cubeFrame = 0;

    private bool cullingDisabled = false;

    public CameraCullingInfo(GameObject newCubeChunk, int newCubeFrame)
    {
        cubeChunk = newCubeChunk;
        cubeRotationControl = cubeChunk.GetComponentInChildren<CubeRotationControl>();

        if (cubeRotationControl != null)
        {
            // The flag is copied once here, so later changes on the rotation control are not seen;
            // a chunk without that control keeps culling on.
            cullingDisabled = cubeRotationControl.cullingDisabled;
        }

        cubeFrame = newCubeFrame;
    }

    public GameObject CubeChunk
    {
        get
        {
            return cubeChunk;
        }
    }

    public CubeRotationControl CubeRotationControl
    {
        get
        {
            return cubeRotationControl;
        }
    }

    public int CubeFrame
    {
        get
        {
            return cubeFrame;
        }

        set
        {
            cubeFrame = value;
        }
    }

    public bool CullingDisabled
    {
        get
        {
            return cullingDisabled;
        }
    }
}

public class CameraCullingDistances
{
    public float min = Constants.CAMERA_CULLER_FRUSTUM_MIN_DEFAULT;
    public float max = Constants.CAMERA_CULLER_FRUSTUM_MAX_DEFAULT;
    public float rearDepth = Constants.CAMERA_CULLER_FRUSTUM_DEPTH_DEFAULT;

    public CameraCullingDistances(float newMin, float newMax, float newRearDepth)
    {
        this.min = newMin;
        this.max = newMax;
        this.rearDepth = newRearDepth;
    }
}
