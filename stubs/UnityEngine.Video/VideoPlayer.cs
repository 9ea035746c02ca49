// Stand-in for Unity's VideoPlayer (not the engine): shows nothing. It plays its clip for the clip's length in game time
// (starting on its own when playOnAwake is set), then raises loopPointReached and stops; it keeps the direct audio mute
// set per track.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when the clip has played to its end.</summary>
        public event EventHandler loopPointReached;

        bool playing;
        float playStart;
        double stoppedTime;
        bool awakeHandled;
        readonly Dictionary<ushort, bool> audioMutes = new Dictionary<ushort, bool>();

        public VideoClip clip { get; set; }

        /// <summary>When set, the clip starts on its own once the player is awake and enabled (on the next frame).</summary>
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get { return playing; } }

        /// <summary>The position in the clip, in seconds.</summary>
        public double time
        {
            get { return playing ? Time.time - playStart : stoppedTime; }
            set
            {
                stoppedTime = value;
                playStart = Time.time - (float)value;
            }
        }

        public void Play()
        {
            awakeHandled = true;
            if (clip == null || playing)
            {
                return;
            }
            playing = true;
            playStart = Time.time - (float)stoppedTime;
        }

        public void Stop()
        {
            awakeHandled = true;
            playing = false;
            stoppedTime = 0;
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute)
        {
            audioMutes[trackIndex] = mute;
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
            if (playing && clip != null && time >= clip.length - 1e-5)
            {
                Stop();
                try
                {
                    loopPointReached?.Invoke(this);
                }
                catch (System.Exception e)
                {
                    UnityHost.ReportException(e);
                }
            }
        }
    }
}
