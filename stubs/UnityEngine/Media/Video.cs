// Stand-in for Unity's UnityEngine.Video: a VideoPlayer that prepares, plays, advances its time and raises its events; no frames are decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoClip : Object
    {
        [SerializeField] double m_Length = VideoPlayer.DefaultLength;

        VideoClip() { name = ""; }

        /// <summary>The clip's length in seconds; a placeholder clip lasts ten seconds.</summary>
        public double length { get { return m_Length; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        /// <summary>The length given to a video from a URL, which is not read.</summary>
        public const double DefaultLength = 10.0;

        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] VideoSource m_DataSource = VideoSource.VideoClip;
        [SerializeField] VideoClip m_VideoClip;
        [SerializeField] string m_Url = "";
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping;
        bool prepared;
        bool preparing;
        bool playing;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoSource source { get { return m_DataSource; } set { m_DataSource = value; } }
        /// <summary>Setting the clip or the url also selects it as the source, as in Unity.</summary>
        public VideoClip clip { get { return m_VideoClip; } set { if (m_VideoClip != value) Unload(); m_VideoClip = value; m_DataSource = VideoSource.VideoClip; } }
        public string url { get { return m_Url; } set { if (m_Url != value) Unload(); m_Url = value; m_DataSource = VideoSource.Url; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return playing; } }
        public double time { get; set; }
        public double length { get { return HasContent ? (m_DataSource == VideoSource.VideoClip ? m_VideoClip.length : DefaultLength) : 0.0; } }

        bool HasContent { get { return m_DataSource == VideoSource.VideoClip ? m_VideoClip != null : !string.IsNullOrEmpty(m_Url); } }

        void Unload()
        {
            prepared = preparing = playing = false;
            time = 0.0;
        }

        /// <summary>Starts preparing; it completes on the next frame, raising prepareCompleted.</summary>
        public void Prepare()
        {
            if (prepared || preparing) return;
            if (!HasContent) return;
            preparing = true;
        }

        /// <summary>Plays from the current time; an unprepared video is prepared first, on the next frame.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled || !HasContent) return;
            if (!prepared) Prepare();
            playing = true;
        }
        public void Stop()
        {
            playing = false;
            prepared = preparing = false;
            time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }

        internal override void OnEnabled() { if (m_PlayOnAwake) Play(); }
        internal override void OnDisabled() { Stop(); }

        internal override void OnUpdate()
        {
            if (preparing)
            {
                preparing = false;
                prepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!prepared || !playing) return;
            time += Time.deltaTime;
            if (time < length) return;
            if (m_Looping) time = length > 0.0 ? time % length : 0.0;
            else
            {
                time = length;
                playing = false;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
