// Stand-in for Unity's ParticleSystem (not the engine): no particles, only its settings and play state.
// It plays from Play until Stop, or, when it does not loop, until its duration has passed in game time.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        [SerializeField] MeshRenderer m_ShapeMeshRenderer;
        bool playing;
        float playStart;

        /// <summary>
        /// A run that does not loop ends once the duration has passed since Play. No time is added
        /// for particle lifetime, because the start lifetime is only stored and no particles are
        /// made.
        /// </summary>
        public bool isPlaying { get { return playing && (m_Looping || Time.time - playStart < m_Duration); } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>Starts playing from the beginning, unless it is playing already.</summary>
        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            playStart = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant) { constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
            public bool loop { get { return system.m_Looping; } set { system.m_Looping = value; } }
            public float startLifetimeMultiplier { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public MeshRenderer meshRenderer { get { return system.m_ShapeMeshRenderer; } set { system.m_ShapeMeshRenderer = value; } }
        }
    }
}
