// Stand-in host member for Unity's audio output (not the engine): nothing is heard, so the clips that
// AudioSources start (Play and PlayOneShot) are listed here in order instead; UnityHost.Reset empties the list.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// <summary>Every clip an AudioSource started, by Play or PlayOneShot, in order.</summary>
        public static readonly List<AudioClip> PlayedSounds = new List<AudioClip>();
    }
}
