// Stand-in for Unity's VideoClip (not the engine): a named clip that holds no pictures, only its length in seconds
// (1 second for the placeholder that Resources gives for art without a file).
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        VideoClip() { }

        /// <summary>The length of the clip in seconds.</summary>
        public double length { get { return 1.0; } }
    }
}
