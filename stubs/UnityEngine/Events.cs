// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent and its generic forms): only the
// members the game calls, plus AddPersistentListener, which the host uses to wire what the Unity
// inspector wires (a target object, a method name and, optionally, one constant argument).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // How a persistent call gets its arguments: the event's own (EventDefined), none (Void),
    // or the one constant stored with the call.
    public enum PersistentListenerMode { EventDefined, Void, Bool }

    // One listener wired in the inspector: kept with the event, copied by Instantiate.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public bool boolArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_RuntimeCalls = new List<Delegate>();

        // The parameter types of the event's Invoke.
        internal abstract Type[] ArgumentTypes { get; }

        List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        List<Delegate> Runtime { get { return m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>()); } }

        /// <summary>What the inspector wires: call target.methodName with the event's arguments
        /// (or with none, if the method takes none). Public or private methods, as Unity finds them.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            Type[] args = ArgumentTypes;
            PersistentListenerMode mode = args.Length > 0 && Find(target, methodName, args) != null
                ? PersistentListenerMode.EventDefined : PersistentListenerMode.Void;
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = mode });
        }
        /// <summary>What the inspector wires with a constant argument.</summary>
        public void AddPersistentListener(Object target, string methodName, bool argument)
        { AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Bool, boolArgument = argument }); }

        void AddCall(PersistentCall call)
        {
            if (ReferenceEquals(call.target, null)) throw new ArgumentNullException("target");
            if (Resolve(call) == null)
                throw new ArgumentException(call.target.GetType().Name + " has no method " + call.methodName + "("
                    + (call.mode == PersistentListenerMode.EventDefined ? string.Join(", ", Array.ConvertAll(ArgumentTypes, t => t.Name))
                       : call.mode == PersistentListenerMode.Void ? "" : call.mode.ToString()) + ") for " + GetType().Name);
            Persistent.Add(call);
        }

        internal void AddRuntime(Delegate call) { if (call != null) Runtime.Add(call); }

        // Persistent calls first (by reflection), then a snapshot of the runtime ones, as Unity does.
        // Calls whose target object is destroyed are skipped.
        internal Delegate[] Invoking(object[] args)
        {
            Delegate[] runtime = Runtime.ToArray();
            foreach (PersistentCall call in Persistent.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo m = Resolve(call);
                if (m == null) continue;
                object[] actual;
                switch (call.mode)
                {
                    case PersistentListenerMode.EventDefined: actual = args; break;
                    case PersistentListenerMode.Bool: actual = new object[] { call.boolArgument }; break;
                    default: actual = null; break;
                }
                m.Invoke(m.IsStatic ? null : call.target, BindingFlags.DoNotWrapExceptions, null, actual, null);
            }
            return Array.FindAll(runtime, AllowInvoke);
        }

        static bool AllowInvoke(Delegate d)
        {
            Object o = d.Target as Object;
            return ReferenceEquals(o, null) || o != null;
        }

        MethodInfo Resolve(PersistentCall call)
        {
            switch (call.mode)
            {
                case PersistentListenerMode.EventDefined: return Find(call.target, call.methodName, ArgumentTypes);
                case PersistentListenerMode.Bool: return Find(call.target, call.methodName, new[] { typeof(bool) });
                default: return Find(call.target, call.methodName, Type.EmptyTypes);
            }
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Like Unity's GetValidMethodInfo: the target's type and its bases, parameters matching exactly.
        static MethodInfo Find(Object target, string name, Type[] args)
        {
            if (ReferenceEquals(target, null)) return null;
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Any))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++) ok = ps[i].ParameterType == args[i];
                    if (ok) return m;
                }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return Type.EmptyTypes; } }
        public void AddListener(UnityAction call) { AddRuntime(call); }
        public void Invoke()
        {
            foreach (Delegate d in Invoking(null)) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return new[] { typeof(T0) }; } }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Invoking(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return new[] { typeof(T0), typeof(T1) }; } }
        public void AddListener(UnityAction<T0, T1> call) { AddRuntime(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Invoking(new object[] { arg0, arg1 })) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
