// Stand-in for Unity's video playback (UnityEngine.Video): only the members the game calls.
// A clip is a named blank asset; preparing finishes at once; nothing is decoded or shown.
using System;

namespace UnityEngine.Video
{
    /// <summary>
    /// Unity's VideoSource also has Url; this stub offers only VideoClip.
    /// </summary>
    public enum VideoSource { VideoClip = 0 }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        [SerializeField] VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] VideoClip m_Clip;
        [NonSerialized] bool m_Prepared, m_Playing;
        [NonSerialized] Texture m_Texture;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }

        /// <summary>Setting another clip stops the player and drops what was prepared.</summary>
        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (ReferenceEquals(m_Clip, value)) return;
                Stop();
                m_Clip = value;
            }
        }

        public bool isPrepared { get { return m_Prepared; } }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>The picture the video renders into, once prepared.</summary>
        public Texture texture { get { return m_Texture; } }

        bool HasContent { get { return m_Source == VideoSource.VideoClip && m_Clip != null; } }

        /// <summary>Prepares at once when active and enabled with a clip to play.</summary>
        public void Prepare()
        {
            if (!isActiveAndEnabled || !HasContent || m_Prepared) return;
            m_Prepared = true;
            m_Texture = new Texture { name = m_Clip.name };
        }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            Prepare();
            if (m_Prepared) m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Prepared = false;
            m_Texture = null;
        }

        // A disabled player stops and lets go of what it prepared.
        void OnDisable() { Stop(); }
    }
}
