using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers shared by the game's scripts: hierarchy searches, scene lookups, logging with
/// the object's hierarchy path, and vector and colour helpers.
/// </summary>
public static class DIGUtil
{
    /// <summary>
    /// Tolerance of AreVectorsEqual when none is given.
    /// </summary>
    private const float VECTOR_EQUAL_TOLERANCE = 0.01f;

    /// <summary>
    /// How far |dot| of two normalized vectors may be from 1 for them to count as parallel.
    /// </summary>
    private const float VECTOR_PARALLEL_TOLERANCE = 0.01f;

    /// <summary>
    /// Returns the names from the root down to this transform, joined by '/' (e.g. "A/B/C").
    /// </summary>
    public static string GetHierarchyPath(Transform transform)
    {
        string path = transform.name;
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }

    /// <summary>
    /// Sizes the image to fit its sprite inside the screen, keeping the sprite's aspect ratio.
    /// </summary>
    public static void ResizeImageForScreen(Image image)
    {
        if (image.sprite == null || image.sprite.rect.height <= 0f)
        {
            return;
        }

        float spriteAspect = image.sprite.rect.width / image.sprite.rect.height;
        float screenAspect = (float)Screen.width / Screen.height;
        if (screenAspect > spriteAspect)
        {
            image.rectTransform.sizeDelta = new Vector2(Screen.height * spriteAspect, Screen.height);
        }
        else
        {
            image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.width / spriteAspect);
        }
    }

    /// <summary>
    /// Returns the squared distance between two points.
    /// </summary>
    public static float DistanceSquared(Vector3 a, Vector3 b)
    {
        Vector3 difference = a - b;
        return Vector3.Dot(difference, difference);
    }

    /// <summary>
    /// Returns the opaque colour of a hex string "RRGGBB".
    /// </summary>
    public static Color HexToColor(string hex)
    {
        float r = System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
        float g = System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
        float b = System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
        return new Color(r, g, b, 1f);
    }

    /// <summary>
    /// Walks up from the transform itself and returns the first transform with this name, or null.
    /// </summary>
    public static Transform FindParentWithName(Transform transform, string name)
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            if (current.name == name)
            {
                return current;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks up from the transform itself and returns the first transform with this tag, or null.
    /// </summary>
    public static Transform FindParentWithTag(Transform transform, string tag)
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            if (current.CompareTag(tag))
            {
                return current;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches the transform's children, depth first, for the first one with this tag, or null.
    /// </summary>
    public static Transform FindChildWithTag(Transform transform, string tag)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.CompareTag(tag))
            {
                return child;
            }

            Transform found = FindChildWithTag(child, tag);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the nearest FaceFader on the transform or above it, or null.
    /// </summary>
    public static FaceFader GetParentFaceFader(Transform transform)
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            FaceFader faceFader = current.GetComponent<FaceFader>();
            if (faceFader != null)
            {
                return faceFader;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the CameraManager on the "Camera Main" GameObject, or null.
    /// </summary>
    public static CameraManager GetCameraManager()
    {
        GameObject cameraObject = GameObject.Find(Constants.GAMEOBJECT_CAMERA_MAIN);
        return cameraObject != null ? cameraObject.GetComponent<CameraManager>() : null;
    }

    /// <summary>
    /// Returns the main camera.
    /// </summary>
    public static Camera GetMainCamera()
    {
        return Camera.main;
    }

    /// <summary>
    /// Logs the message followed by the transform's hierarchy path.
    /// </summary>
    public static void Log(string message, Transform transform)
    {
        Debug.Log(message + " (" + GetHierarchyPath(transform) + ")", transform);
    }

    /// <summary>
    /// Logs a warning, followed by the transform's hierarchy path when one is given.
    /// </summary>
    public static void LogWarning(string message, Transform transform = null)
    {
        if (transform == null)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Debug.LogWarning(message + " (" + GetHierarchyPath(transform) + ")", transform);
        }
    }

    /// <summary>
    /// Whether two vectors are no farther apart than the tolerance.
    /// </summary>
    public static bool AreVectorsEqual(Vector3 a, Vector3 b, float tolerance = VECTOR_EQUAL_TOLERANCE)
    {
        return Vector3.Distance(a, b) <= tolerance;
    }

    /// <summary>
    /// Whether two vectors point along the same line, in the same or the opposite direction.
    /// </summary>
    public static bool AreVectorsParallel(Vector3 a, Vector3 b)
    {
        return Mathf.Abs(Mathf.Abs(Vector3.Dot(a.normalized, b.normalized)) - 1f) <= VECTOR_PARALLEL_TOLERANCE;
    }
}
