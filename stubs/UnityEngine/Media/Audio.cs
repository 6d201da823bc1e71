// Stand-in for Unity's audio: an AudioSource that keeps its clip and play state and advances its time; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;

        AudioClip() { name = ""; }

        /// <summary>The clip's length in seconds; a placeholder clip lasts one second.</summary>
        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop;
        bool playing;
        bool paused;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return playing && !paused && isActiveAndEnabled; } }
        /// <summary>The play position in seconds.</summary>
        public float time { get; set; }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            paused = false;
            time = 0f;
        }
        public void Stop() { playing = false; paused = false; time = 0f; }

        internal override void OnEnabled() { if (m_PlayOnAwake && m_audioClip != null && !playing) Play(); }
        internal override void OnDisabled() { playing = false; paused = false; }

        internal override void OnUpdate()
        {
            if (!playing || paused || m_audioClip == null) return;
            time += Time.deltaTime;
            if (time < m_audioClip.length) return;
            if (m_Loop) time = m_audioClip.length > 0f ? time % m_audioClip.length : 0f;
            else Stop();
        }
    }
}
