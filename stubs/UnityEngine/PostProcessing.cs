// Stand-in for Unity's Post Processing Stack v1 (UnityEngine.PostProcessing): only the members the
// game calls. The profile is a plain value holder; nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The profile is only held, while in the real stack this component renders its effects on
        /// its camera.
        /// </summary>
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public VignetteModel vignette = new VignetteModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
    }

    [Serializable]
    public class VignetteModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
            public static Settings defaultSettings { get { return new Settings { intensity = 0.45f }; } }
        }

        [SerializeField] Settings m_Settings = Settings.defaultSettings;
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    [Serializable]
    public class ChromaticAberrationModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
            public static Settings defaultSettings { get { return new Settings { intensity = 0.1f }; } }
        }

        [SerializeField] Settings m_Settings = Settings.defaultSettings;
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }
}
