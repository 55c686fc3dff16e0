// Plain stand-in for Unity's AudioSource and AudioListener. No sound is made: a source keeps its settings and
// its play state (playing from Play until Stop, or until a non-looping clip's length has passed in
// game time), and records the last clip it played for tests.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        bool m_Playing;
        float m_StartTime;

        [field: SerializeField] public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        public bool playOnAwake { get; } = true;
        public float time { get; set; }

        /// <summary>Not Unity's: the clip of the last Play or PlayOneShot (null until one).</summary>
        public AudioClip lastPlayedClip { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && clip != null && clip.length > 0 && time + Elapsed >= clip.length)
                { m_Playing = false; time = 0; }
                return m_Playing;
            }
        }

        float Elapsed { get { return (Time.time - m_StartTime) * Mathf.Abs(pitch); } }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true; m_StartTime = Time.time; lastPlayedClip = clip;
        }
        public void Stop() { m_Playing = false; time = 0; }
        public void PlayOneShot(AudioClip clip) { if (clip != null) lastPlayedClip = clip; }

        internal override void OnEnabledInternal() { if (playOnAwake && clip != null) Play(); }
        internal override void OnDisabledInternal() { Stop(); }
    }

    public sealed class AudioListener : Behaviour { }
}
