// Stand-in for Unity's rendering, lighting, particle, animation, audio and screen classes
// (Renderer, Material, Sprite, Camera, Light, LineRenderer, ParticleSystem, RenderSettings, Screen,
// QualitySettings, Cursor, Gizmos, Animator, AudioClip, AudioSource...): only the members the game
// calls. Nothing is drawn; the values are kept, and a sound prints "[sound] CLIP" when it starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---------- rendering ----------

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        Shader() { }
        // Every shader name exists here; the same name gives the same shader.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it cannot find; here any name makes a new
            // shader, so a lookup never fails.
            if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, Color> colors = new Dictionary<string, Color>();
        [NonSerialized] HashSet<string> keywords = new HashSet<string>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            keywords = new HashSet<string>(source.keywords);
        }

        // The main color is the "_Color" property.
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : default(Color); }
        /// <summary>
        /// True only for colors set through SetColor, while Unity answers from the shader's
        /// properties, so a property the shader has but that was never set is false here.
        /// </summary>
        public bool HasProperty(string name) { return colors.ContainsKey(name); }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    // A named picture with no content.
    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] List<Material> own = new List<Material>();

        /// <summary>The materials as they are, copying none.</summary>
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } }

        // As in Unity, reading material(s) gives this renderer its own copies ("NAME (Instance)") once.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Material m = m_Materials[i];
                    if (m == null || own.Contains(m)) continue;
                    Material copy = new Material(m) { name = m.name + " (Instance)" };
                    own.Add(copy);
                    m_Materials[i] = copy;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
        public Material material
        {
            get { Material[] all = materials; return all.Length > 0 ? all[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] points = new Vector3[0];
        public int positionCount
        {
            get { return points.Length; }
            set
            {
                var next = new Vector3[Math.Max(0, value)];
                Array.Copy(points, next, Math.Min(points.Length, next.Length));
                points = next;
            }
        }
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class Camera : Behaviour
    {
        // The first active, enabled camera tagged "MainCamera".
        [NonSerialized] static Camera cachedMain;
        public static Camera main
        {
            get
            {
                if (cachedMain != null && cachedMain.isActiveAndEnabled && !cachedMain.gameObject.IsTemplate && cachedMain.CompareTag("MainCamera"))
                    return cachedMain;
                return cachedMain = FindObjectsOfType<Camera>().FirstOrDefault(c =>
                    c.isActiveAndEnabled && !c.gameObject.IsTemplate && c.CompareTag("MainCamera"));
            }
        }

        // Perspective projection onto the screen (Unity's default 60° field of view): x, y in pixels, z the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            Vector3 local = Quaternion.Inverse(transform.rotation) * d;
            float w = Screen.width, h = Screen.height;
            // The field of view is fixed at 60°, whereas Unity uses the camera's own fieldOfView,
            // and the aspect comes from the whole screen rather than the camera's viewport rect.
            float t = (float)Math.Tan(60f * 0.5f * Math.PI / 180.0);
            float x = (local.x / (local.z * t * (w / h)) + 1f) * 0.5f * w;
            float y = (local.y / (local.z * t) + 1f) * 0.5f * h;
            return new Vector3(x, y, local.z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public Color color = Color.white;
    }

    public class ReflectionProbe : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogDensity = 0.01f;
        public static float ambientIntensity = 1f;
        internal static void Reset() { fog = false; fogDensity = 0.01f; ambientIntensity = 1f; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// Both draws do nothing, while Unity draws gizmos in the editor's views.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    // The static state of these classes back to its start, for a fresh engine (Engine.Reset).
    internal static class MediaSettings
    {
        internal static void Reset()
        {
            RenderSettings.Reset();
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(5);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Gizmos.color = Color.white;
        }
    }

    // ---------- particles ----------

    public enum ParticleSystemSimulationSpace { Local = 0, Custom = 2 }

    public class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        [SerializeField] ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
        [SerializeField] Transform customSimulationSpace;
        [SerializeField] MinMaxGradient startColor = new MinMaxGradient(Color.white);
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] MinMaxCurve rateOverTime = new MinMaxCurve(10f);

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // The old emission rate property: the constant of emission.rateOverTime.
        public float emissionRate { get { return rateOverTime.constant; } set { rateOverTime = value; } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.simulationSpace; } set { ps.simulationSpace = value; } }
            public Transform customSimulationSpace { get { return ps.customSimulationSpace; } set { ps.customSimulationSpace = value; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    // ---------- screen ----------

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        static readonly Resolution desktop = new Resolution { width = 1920, height = 1080 };
        static int screenWidth = desktop.width, screenHeight = desktop.height;
        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }
        public static bool fullScreen { get; set; } = true;

        // The modes a common 1080p monitor offers, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list, not the modes of the actual monitor that Unity reports.
                int[,] modes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                var list = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                    list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1] };
                return list;
            }
        }

        // In full screen the screen's mode, in a window the desktop's.
        public static Resolution currentResolution
        {
            get { return fullScreen ? new Resolution { width = width, height = height } : desktop; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Width and height change at once, while Unity applies a resolution change when the
            // current frame ends.
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// applyExpensiveChanges is ignored, and nothing but the kept number changes with the
        /// level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Math.Max(0, Math.Min(names.Length - 1, index));
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    // ---------- animation ----------

    // A named clip with a length in seconds (built by the host; Unity computes it from curves) and its
    // "active" curves: child objects (paths from the Animator's object) that are on while it plays.
    public class AnimationClip : Object
    {
        [SerializeField] float clipLength;
        [SerializeField] List<string> activePaths = new List<string>();
        public AnimationClip(string name, float length) { this.name = name; clipLength = length; }
        public float length { get { return clipLength; } }
        public void SetActiveCurve(string relativePath) { activePaths.Add(relativePath); }
        internal IEnumerable<string> ActivePaths { get { return activePaths; } }
    }

    // A controller here is its clips, one state per clip named like it, the first the default state,
    // the StateMachineBehaviours attached to states, and transitions taken when a bool parameter has a value.
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] clips;
        [NonSerialized] internal readonly List<KeyValuePair<string, StateMachineBehaviour>> behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        [NonSerialized] internal readonly List<(string from, string to, string parameter, bool value)> transitions = new List<(string, string, string, bool)>();
        public RuntimeAnimatorController(string name, params AnimationClip[] clips) { this.name = name; this.clips = clips; }
        public AnimationClip[] animationClips { get { return (AnimationClip[])clips.Clone(); } }
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(stateName, behaviour));
        }
        public void AddTransition(string from, string to, string parameter, bool value)
        {
            transitions.Add((from, to, parameter, value));
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal float stateLength;
        public float length { get { return stateLength; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] string state;

        // Triggers are bools that stay set until reset, as nothing here consumes them.
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetTrigger(string name) { bools[name] = true; }
        /// <summary>
        /// Floats are stored but no transition here tests them, whereas in Unity float conditions
        /// and blend trees use them.
        /// </summary>
        public void SetFloat(string name, float value) { floats[name] = value; }

        string CurrentState
        {
            get
            {
                if (state == null && runtimeAnimatorController != null)
                {
                    AnimationClip first = runtimeAnimatorController.animationClips.FirstOrDefault();
                    if (first != null) state = first.name;
                }
                return state;
            }
        }

        AnimationClip Clip(string name)
        {
            return runtimeAnimatorController == null ? null
                : runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Layers are not modelled: layerIndex is ignored and every index reports the one
            // current state.
            AnimationClip clip = Clip(CurrentState);
            return new AnimatorStateInfo { stateLength = clip != null ? clip.length : 0f };
        }

        // The children that the clip's "active" curves drive, on or off.
        void SetCurves(AnimationClip clip, bool on)
        {
            if (clip == null) return;
            foreach (string path in clip.ActivePaths)
            {
                Transform child = transform.Find(path);
                if (child != null) child.gameObject.SetActive(on);
            }
        }

        // Leaves the current state (its behaviours get OnStateExit, its clip's children go off) and enters stateName.
        public void Play(string stateName)
        {
            if (runtimeAnimatorController == null) return;
            if (CurrentState != null)
            {
                foreach (var b in runtimeAnimatorController.behaviours.Where(p => p.Key == state).ToList())
                    b.Value.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
                SetCurves(Clip(state), false);
            }
            state = stateName;
            SetCurves(Clip(state), true);
        }

        // The first transition out of the state whose bool has its value.
        void Update()
        {
            if (CurrentState == null || runtimeAnimatorController == null) return;
            foreach (var t in runtimeAnimatorController.transitions)
                if (t.from == state && GetBool(t.parameter) == t.value) { Play(t.to); break; }
        }
    }

    // ---------- audio ----------

    // A blank clip: a name and a length.
    public class AudioClip : Object
    {
        [SerializeField] int sampleCount, sampleRate;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }

    // Plays its clip for the clip's length in game time, then stops unless it loops.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float spatialBlend;
        [SerializeField] float sourceVolume = 1f;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float position;

        public float volume { get { return sourceVolume; } set { sourceVolume = Math.Max(0f, Math.Min(1f, value)); } }
        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            paused = false;
            position = 0f;
            Engine.Print("[sound] " + clip.name);
        }
        public void Stop() { playing = false; paused = false; position = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        /// <summary>
        /// Enabling always starts the clip, as Unity does only with playOnAwake set; this stub has
        /// no such setting.
        /// </summary>
        void OnEnable() { if (!playing) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (!playing || paused) return;
            if (clip == null) { Stop(); return; }
            // Playback follows Time.deltaTime, so time scale and frame stepping move it, while
            // Unity's audio runs on its own clock.
            position += Time.deltaTime;
            float length = clip.length;
            if (position < length) return;
            if (loop && length > 0f) position %= length;
            else Stop();
        }
    }
}
