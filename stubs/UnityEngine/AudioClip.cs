// Stand-in for Unity's AudioClip (not the engine): a named clip that holds no sound, only its length in seconds
// (1 second for the placeholder that Resources gives for art without a file).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>The length of the clip in seconds.</summary>
        public float length { get { return 1f; } }
    }
}
