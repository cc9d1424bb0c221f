// Stand-in for the Unity player loop: messages, frames, coroutines, time, input, scenes, resources,
// Application and Debug. `Engine` is the side the host drives (the engine's own part, not game API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static TextWriter Out = Console.Out;
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;

        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
        static List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static AsyncOperation pendingLoad;
        internal static Scene activeScene;
        static bool loading;
        internal static bool authoring { get { return loading || authoringAssets; } }
        static bool authoringAssets;

        /// <summary>Makes the project's assets and resources, as the editor made them (serialized fields filled).</summary>
        public static void Author(Action make)
        {
            authoringAssets = true;
            try { make(); }
            finally { authoringAssets = false; }
        }
        static float fixedAccumulator;

        public static void Print(string line) { Out.WriteLine(line); Out.Flush(); }

        /// <summary>Forgets every object, scene, resource and input: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects = new List<GameObject>();
            coroutines.Clear(); timedDestroys.Clear(); destroyQueue.Clear();
            scenes.Clear(); resources.Clear();
            pendingLoad = null; activeScene = default(Scene); loading = false; fixedAccumulator = 0;
            QuitRequested = false; Errors.Clear();
            Time.Reset(); Input.Reset(); Physics.Reset(); MediaSettings.Reset(); XInputDotNetPure.GamePad.Reset();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void AddResource(string path, Object obj)
        {
            if (obj is GameObject g) { g.template = true; g.kept = true; }
            resources[path] = obj;
        }
        /// <summary>A prefab: a template outside the scene that gets no messages; Instantiate copies it.</summary>
        public static GameObject Prefab(string name) { return new GameObject(name) { template = true }; }
        public static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null); }
        public static void Press(string name) { Input.Press(name); }
        public static void Hold(string name) { Input.Hold(name); }
        public static void Release(string name) { Input.Release(name); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        internal static void Register(GameObject g) { objects.Add(g); }
        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !g.IsTemplate); }
        static bool Live(Component c) { return !c.destroyed && c.owner != null && !c.owner.IsTemplate; }

        // ---- messages ----
        static readonly Dictionary<string, Dictionary<Type, MethodInfo>> methodCache = new Dictionary<string, Dictionary<Type, MethodInfo>>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methodCache.TryGetValue(name, out var byType)) methodCache[name] = byType = new Dictionary<Type, MethodInfo>();
            if (byType.TryGetValue(type, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition);
            return byType[type] = m;
        }
        internal static object Call(object target, string name, object[] args, bool coroutine)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object[] actual = m.GetParameters().Length == 0 ? null : args;
                object result = m.Invoke(target, actual);
                if (coroutine && result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
                return result;
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            catch (ArgumentException ex) { Report(ex); }
            return null;
        }
        /// <summary>Runs what a device or the host triggers; an exception is logged, as Unity does, not thrown.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            catch (Exception ex) { Report(ex); }
        }
        static void Report(Exception ex)
        {
            Errors.Add(ex);
            Console.Error.WriteLine("[exception] " + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
        }
        static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.owner.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake", null, false); }
            if (!c.destroyed && Enabled(c) && !c.enableSent && c.owner.activeInHierarchy) { c.enableSent = true; Call(c, "OnEnable", null, false); }
        }
        static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform t in g.transform.children.ToList())
                foreach (GameObject d in Tree(t.gameObject)) yield return d;
        }
        internal static void Added(Component c)
        {
            if (!loading && !c.owner.IsTemplate) Wake(c);
        }
        internal static void Activated(GameObject g)
        {
            if (loading || g.IsTemplate) return;
            foreach (GameObject d in Tree(g).ToList())
                foreach (Component c in d.components.ToList()) Wake(c);
        }
        internal static void Instantiated(GameObject g) { Activated(g); }
        internal static void Deactivating(GameObject g)
        {
            foreach (GameObject d in Tree(g).ToList())
            {
                if (!d.activeInHierarchy) continue;
                foreach (Component c in d.components.ToList()) Disable(c);
                coroutines.RemoveAll(co => co.Owner.owner == d);
            }
        }
        static void Disable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            Call(c, "OnDisable", null, false);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || loading || b.owner.IsTemplate) return;
            if (b.enabled) Wake(b); else Disable(b);
        }

        /// <summary>Sends a message with its arguments to each live, enabled component of the object.</summary>
        public static void Send(GameObject g, string name, params object[] args)
        {
            foreach (Component c in g.components.ToList())
                if (Live(c) && c.awoken && Enabled(c) && g.activeInHierarchy) Call(c, name, args, true);
        }

        // ---- the frame ----
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void Step()
        {
            Time.BeginFrame();
            List<Component> all = AllComponents();
            foreach (Component c in all)
                if (c.awoken && !c.started && Enabled(c) && Live(c) && c.owner.activeInHierarchy) { c.started = true; Call(c, "Start", null, true); }

            fixedAccumulator += FrameTime * Time.timeScale;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast(all, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
                RunCoroutines(Phase.Fixed);
            }
            Broadcast(all, "Update");
            RunCoroutines(Phase.Update);
            Broadcast(all, "LateUpdate");
            foreach (var td in timedDestroys.Where(d => Time.time >= d.at).ToList()) { timedDestroys.Remove(td); destroyQueue.Add(td.obj); }
            ProcessDestroys();
            Input.EndFrame();
            ProcessSceneLoad();
        }

        static List<Component> AllComponents()
        {
            var list = new List<Component>();
            foreach (GameObject g in objects)
                if (!g.destroyed && !g.IsTemplate) list.AddRange(g.components);
            return list;
        }
        static void Broadcast(List<Component> all, string message)
        {
            foreach (Component c in all)
                if (c.started && FindMethod(c.GetType(), message) != null && Live(c) && Enabled(c) && c.owner.activeInHierarchy)
                    Call(c, message, null, false);
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) timedDestroys.Add((obj, Time.time + t));
            else if (!obj.destroyQueued) { obj.destroyQueued = true; destroyQueue.Add(obj); }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var saved = destroyQueue;
            destroyQueue = new List<Object> { obj };
            ProcessDestroys();
            destroyQueue = saved;
        }
        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> batch = destroyQueue;
                destroyQueue = new List<Object>();
                foreach (Object o in batch)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject g) DestroyTree(g);
                    else if (o is Component c) DestroyComponent(c);
                    else o.destroyed = true;
                }
            }
        }
        static void DestroyTree(GameObject g)
        {
            bool live = !g.IsTemplate;
            if (live && g.activeInHierarchy) Deactivating(g);
            List<GameObject> all = Tree(g).ToList();
            foreach (GameObject d in all)
                foreach (Component c in d.components.ToList())
                    if (live && c.awoken && !c.destroyed) Call(c, "OnDestroy", null, false);
            g.transform.parentTransform?.children.Remove(g.transform);
            foreach (GameObject d in all)
            {
                d.destroyed = true;
                foreach (Component c in d.components) c.destroyed = true;
                coroutines.RemoveAll(co => co.Owner.owner == d);
            }
            objects.RemoveAll(x => x.destroyed);
        }
        static void DestroyComponent(Component c)
        {
            if (c is Transform) { DestroyTree(c.owner); return; }
            Disable(c);
            if (c.awoken && !c.owner.IsTemplate) Call(c, "OnDestroy", null, false);
            c.destroyed = true;
            c.owner.components.Remove(c);
            coroutines.RemoveAll(co => co.Owner == c);
        }

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            foreach (GameObject root in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.kept && !g.template).ToList())
                DestroyTree(root);
            ProcessDestroys();
            activeScene = new Scene(name);
            Print("[scene] " + name);
            int first = objects.Count;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject g in objects.Skip(first).ToList())
                if (!g.IsTemplate && g.activeInHierarchy)
                    foreach (Component c in g.components.ToList()) Wake(c);
        }
        public static void LoadFirstScene(string name) { LoadScene(name); }
        static void ProcessSceneLoad()
        {
            AsyncOperation op = pendingLoad;
            if (op == null) return;
            op.progress = Math.Max(op.progress, 0.9f);
            if (!op.allowSceneActivation || op.requestedFrame == Time.frameCount && op.isAsync) return;
            pendingLoad = null;
            LoadScene(op.sceneName);
            op.progress = 1f;
            op.isDone = true;
        }

        // ---- coroutines ----
        enum Phase { Update, Fixed }
        class Wait { public float At = -1, RealAt = -1; public Phase Phase; public int Frame; public Coroutine Inner; public AsyncOperation Op; }
        static readonly Dictionary<Coroutine, Wait> waits = new Dictionary<Coroutine, Wait>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine co = new Coroutine { Owner = owner, Routine = routine, MethodName = method };
            // On an inactive object this silently returns a finished coroutine, unlike Unity,
            // which logs an error and starts nothing.
            if (routine == null || owner.owner == null || !owner.owner.activeInHierarchy) { co.Done = true; return co; }
            co.Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) { co.Done = true; coroutines.Remove(co); }
        }
        static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); more = false; co.Stack.Clear(); }
                if (!more)
                {
                    if (co.Stack.Count > 0) co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; coroutines.Remove(co); waits.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
                Wait w = new Wait { Frame = Time.frameCount, Phase = Phase.Update };
                if (y is WaitForSeconds s) w.At = Time.time + s.Seconds;
                else if (y is WaitForSecondsRealtime r) w.RealAt = Time.unscaledTime + r.Seconds;
                else if (y is WaitForFixedUpdate) w.Phase = Phase.Fixed;
                else if (y is Coroutine inner) w.Inner = inner;
                else if (y is AsyncOperation op) w.Op = op;
                waits[co] = w;
                return;
            }
        }
        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.Done || !waits.TryGetValue(co, out Wait w) || w.Phase != phase) continue;
                if (co.Owner.destroyed || !co.Owner.owner.activeInHierarchy) continue;
                if (phase != Phase.Fixed && w.Frame == Time.frameCount) continue;
                if (w.At >= 0 && Time.time < w.At - 1e-5f) continue;
                if (w.RealAt >= 0 && Time.unscaledTime < w.RealAt - 1e-5f) continue;
                if (w.Inner != null && !w.Inner.Done) continue;
                if (w.Op != null && !w.Op.isDone) continue;
                Advance(co);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = Engine.FrameTime;
        /// <summary>
        /// Every frame counts as exactly 0.02 seconds times timeScale, unlike Unity, which measures
        /// each frame's real duration; inside FixedUpdate it gives fixedDeltaTime, as Unity does.
        /// </summary>
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : Engine.FrameTime * timeScale; } }
        /// <summary>
        /// A fixed 0.02 seconds on every frame, where Unity measures the real frame time.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        internal static bool inFixed;

        internal static void BeginFrame()
        {
            frameCount++;
            if (frameCount > 1) { time += Engine.FrameTime * timeScale; unscaledTime += Engine.FrameTime; }
        }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = Engine.FrameTime; inFixed = false; }
    }

    public static class Input
    {
        class State { public bool Held; public int Down = -1, Up = -1; }
        static readonly Dictionary<string, State> states = new Dictionary<string, State>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<string> releaseAfterFrame = new List<string>();

        static State Get(string name) { if (!states.TryGetValue(name, out State s)) states[name] = s = new State(); return s; }
        internal static void Press(string name) { Hold(name); releaseAfterFrame.Add(name); }
        internal static void Hold(string name) { State s = Get(name); s.Held = true; s.Down = Time.frameCount + 1; }
        internal static void Release(string name) { State s = Get(name); if (s.Held) { s.Held = false; s.Up = Time.frameCount + 1; } }
        internal static void EndFrame()
        {
            foreach (string n in releaseAfterFrame.ToList())
                if (Get(n).Down <= Time.frameCount) { Release(n); releaseAfterFrame.Remove(n); }
        }
        internal static void Reset() { states.Clear(); axes.Clear(); releaseAfterFrame.Clear(); }

        /// <summary>
        /// A button that was never pressed or set up simply gives false, unlike Unity, which throws
        /// ArgumentException for a button missing from the input settings.
        /// </summary>
        public static bool GetButtonDown(string name) { return Get(name).Down == Time.frameCount; }
        public static bool GetButtonUp(string name) { return Get(name).Up == Time.frameCount; }
        /// <summary>
        /// An axis that was never set gives 0 and a set value comes back unsmoothed, unlike Unity,
        /// which throws ArgumentException for an axis that is not set up and smooths keyboard axes.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        /// <summary>
        /// Collapses the value to -1, 0 or 1, unlike Unity, where a joystick's raw axis keeps its
        /// fractional value.
        /// </summary>
        public static float GetAxisRaw(string name) { float v = GetAxis(name); return v > 0 ? 1f : v < 0 ? -1f : 0f; }
        public static bool GetKey(KeyCode key) { return Get(key.ToString()).Held; }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
    }

    /// <summary>
    /// Only these keys exist, and their numeric values differ from those of Unity's KeyCode.
    /// </summary>
    public enum KeyCode
    {
        B, F, M, N, O, P, T, W, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6,
        KeypadPeriod, KeypadEnter, BackQuote
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int requestedFrame;
        internal bool isAsync;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Engine.resources.TryGetValue(path, out Object o) ? o as T : null; }
    }

    public static class Application
    {
        /// <summary>
        /// Only prints a line and sets Engine.QuitRequested, which stops Engine.Run; Unity closes
        /// the player instead.
        /// </summary>
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.Print("[quit]");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("[log] " + message); }
        /// <summary>
        /// Prints the same "[log]" line as Log, unlike Unity, which records the message at error
        /// level.
        /// </summary>
        public static void LogError(object message) { Log(message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.activeScene; }
        public static void LoadScene(string sceneName) { Request(sceneName, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Request(sceneName, true); }
        static AsyncOperation Request(string name, bool isAsync)
        {
            // A scene name that was never registered throws here, unlike Unity, which logs an
            // error instead of throwing.
            if (!Engine.scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            AsyncOperation op = new AsyncOperation { sceneName = name, requestedFrame = Time.frameCount, isAsync = isAsync };
            Engine.pendingLoad = op;
            return op;
        }
    }
}
