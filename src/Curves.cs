using UnityEngine;

/// <summary>
/// Holds the animation curves shared by cube moves, cube rotations and face fading.
/// The one in the scene is used; without one, one is made once and kept across scenes.
/// </summary>
public class Curves : MonoBehaviour
{
    public AnimationCurve cubeMoveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve cubeRotationCurve = AnimationCurve.Constant(0f, 1f, 1f);
    public AnimationCurve faceFaderCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private static Curves instance;

    /// <summary>
    /// The Curves in the scene, or one made on its own GameObject on first use.
    /// </summary>
    public static Curves Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Curves>();
                if (instance == null)
                {
                    GameObject curvesObject = new GameObject("Curves");
                    DontDestroyOnLoad(curvesObject);
                    instance = curvesObject.AddComponent<Curves>();
                }
            }
            return instance;
        }
    }
}
