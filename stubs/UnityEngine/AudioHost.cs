// Stand-in host member for Unity's audio output (not the engine): nothing is heard, so the clips that
// AudioSources start (Play and PlayOneShot) are listed here in order instead, with the volume each is heard at;
// UnityHost.Reset empties the lists.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// <summary>Every clip an AudioSource started, by Play or PlayOneShot, in order.</summary>
        public static readonly List<AudioClip> PlayedSounds = new List<AudioClip>();

        /// <summary>The volume each clip of PlayedSounds started at: the source's volume (times a one-shot's scale), 0 when muted.</summary>
        public static readonly List<float> PlayedVolumes = new List<float>();
    }
}
