// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject and the inspector attributes): only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [NonSerialized] internal int id = ++lastId;
        static int lastId;

        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, null, null, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, position, rotation, false); }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object in a hierarchy marks its root as kept here, whereas Unity only honours
            // DontDestroyOnLoad for a root GameObject or a component on one and logs a warning
            // otherwise.
            if (go != null) go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only GameObjects and the components on active ones are searched, so a
            // ScriptableObject or other asset type is never found here, unlike Unity, which
            // returns loaded objects of any Object type.
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
                return Engine.LiveObjects().Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return Engine.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool kept, template, selfActive = true;
        /// <summary>
        /// Any string can be stored as a tag and any int as a layer here, unlike Unity, which
        /// throws for a tag that is not defined and logs an error and rejects a layer outside 0 to
        /// 31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.Register(this);
            AttachComponent(new Transform());
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.selfActive) return false;
                return !destroyed;
            }
        }
        internal bool IsTemplate { get { return transform.root.gameObject.template; } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            if (was && !value) Engine.Deactivating(this);
            selfActive = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
        }

        internal Component AttachComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ((Transform)components[0]).BecomeRect();
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Component c = (Component)Activator.CreateInstance(type);
            if (Engine.authoring || IsTemplate) Cloner.FillSerialized(c, 0);
            AttachComponent(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T found && !c.destroyed) return found;
            return default(T);
        }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { var list = new List<T>(); AddComponents(list); return list.ToArray(); }
        internal void AddComponents<T>(List<T> list)
        {
            foreach (Component c in components) if (c is T found && !c.destroyed) list.Add(found);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.FindInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.FindAllInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.FindInParent<T>(); }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && Matches(g.transform, parts, parts.Length - 1, rooted));
        }
        // A path "A/B" names a B whose parent is an A; "/A/B" starts at a root.
        static bool Matches(Transform t, string[] parts, int i, bool rooted)
        {
            if (i < 0 || parts[i] == "") return !rooted || t == null;
            return t != null && t.name == parts[i] && Matches(t.parentTransform, parts, i - 1, rooted);
        }
        /// <summary>
        /// An undefined tag simply matches nothing and gives null here, whereas Unity throws an
        /// exception for it.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken, started, enableSent;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string tag) { return owner.tag == tag; }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.Routine == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T));
            if (Engine.authoring) Cloner.FillSerialized(so, 0);
            so.name = "";
            Engine.Call(so, "Awake", null, false);
            Engine.Call(so, "OnEnable", null, false);
            return so;
        }
    }

    public class TextAsset : Object
    {
        string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
    }
    public class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    /// <summary>
    /// Derives from YieldInstruction here, whereas Unity's WaitForSecondsRealtime is a
    /// CustomYieldInstruction that a coroutine polls as an enumerator through keepWaiting.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float Seconds;
        public WaitForSecondsRealtime(float time) { Seconds = time; }
    }
    public class WaitForFixedUpdate : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// These inspector attributes discard their arguments and derive straight from Attribute,
    /// unlike Unity, where they are PropertyAttribute subclasses that keep the header, the tooltip,
    /// min and max, and the line counts in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    /// <summary>
    /// Takes at most two required types, whereas Unity's RequireComponent also has a three-type
    /// constructor and an m_Type2 field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    // Instantiate: a new instance of each object, its serialized fields copied, references into the copy remapped.
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Create(original.GetType());
                var plain = new Dictionary<object, object> { [original] = copy };
                CopyFields(original, copy, plain, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var made = new List<GameObject>();
            GameObject rootCopy = CopyTree(source, map, made);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            rootCopy.name = source.name + "(Clone)";
            Transform rt = rootCopy.transform, st = source.transform;
            rt.parentTransform = null;
            if (parent != null) rt.SetParent(parent, worldStays || position.HasValue);
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            else if (parent != null && worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
            foreach (GameObject g in made) Engine.Register(g);
            Engine.Instantiated(rootCopy);
            return original is GameObject ? rootCopy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            dst.selfActive = src.selfActive;
            map[src] = dst;
            made.Add(dst);
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = (Component)Create(c.GetType());
                dst.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
                if (!child.destroyed) CopyTree(child.gameObject, map, made).transform.parentTransform = dst.transform;
            return dst;
        }

        static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool engine = t.Assembly == engineAssembly;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        // What Unity's serializer gives a component or asset made in the editor (a scene's, a prefab's, a project asset): serialized strings, lists, arrays and [Serializable] classes are never null.
        public static void FillSerialized(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == engineAssembly || f.GetValue(obj) != null || depth > 7) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    FillSerialized(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == engineAssembly) return v;
                object boxed = v;
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (!t.IsSerializable || v is Delegate) return v;
            object obj = Create(t);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }
    }
}
