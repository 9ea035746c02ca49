// Stand-in for Unity's Post-processing Stack v1 (not the engine): a profile asset and the camera component that holds
// it; nothing is rendered. GraphicsUtils.Destroy destroys an object the effects made.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
    }
}
