// Stand-in for Unity's AudioSource (not the engine): makes no sound. It keeps the clip, volume, loop and mute set on it,
// counts as playing for the clip's length in game time from Play (until Stop, or on and on when looping) and while a
// PlayOneShot clip lasts, and adds every clip it starts to UnityHost.PlayedSounds (its volume to PlayedVolumes).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float playStart;
        float oneShotEnd = float.NegativeInfinity;
        bool awakeHandled;

        static AudioSource()
        {
            UnityHost.resetting += UnityHost.PlayedSounds.Clear;
            UnityHost.resetting += UnityHost.PlayedVolumes.Clear;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        /// <summary>When set, the clip starts on its own once the source is awake and enabled (on the next frame).</summary>
        public bool playOnAwake { get; set; } = true;

        /// <summary>True while the clip plays (its length from Play, or until Stop when looping) or a one-shot clip lasts.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }
                bool clipPlaying = playing && clip != null && (loop || Time.time - playStart < clip.length);
                return clipPlaying || Time.time < oneShotEnd;
            }
        }

        public void Play()
        {
            awakeHandled = true;
            if (clip == null)
            {
                return;
            }
            playing = true;
            playStart = Time.time;
            UnityHost.PlayedSounds.Add(clip);
            UnityHost.PlayedVolumes.Add(mute ? 0f : volume);
        }

        /// <summary>Stops the clip started by Play (one-shot clips play on, as in Unity).</summary>
        public void Stop()
        {
            awakeHandled = true;
            playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>Plays the clip once beside the source's own clip, at volumeScale times the source's volume.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
            UnityHost.PlayedSounds.Add(clip);
            UnityHost.PlayedVolumes.Add(mute ? 0f : volume * volumeScale);
        }

        internal override void EngineUpdate()
        {
            if (!awakeHandled)
            {
                awakeHandled = true;
                if (playOnAwake)
                {
                    Play();
                }
            }
        }
    }
}
