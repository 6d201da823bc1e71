// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent, with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A listener set in the inspector (a view): a method of a target object, with an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }
        public void AddPersistentCall(PersistentCall call) { persistentCalls.Add(call); }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall p in persistentCalls)
            {
                copy.persistentCalls.Add(new PersistentCall { target = remap(p.target), method = p.method, argument = p.argument });
            }
            return copy;
        }

        /// <summary>
        /// Exceptions from listeners, persistent or runtime, are logged and the remaining listeners
        /// still run; in Unity's UnityEvent such an exception propagates out of Invoke and the
        /// later listeners are skipped.
        /// </summary>
        protected void InvokeAll(params object[] args)
        {
            foreach (PersistentCall p in persistentCalls)
            {
                if (p.target == null) continue;
                MethodInfo m = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == p.method).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                if (m == null) { Debug.LogError("Missing method " + p.method + " on " + p.target); continue; }
                ParameterInfo[] ps = m.GetParameters();
                object[] callArgs = ps.Length == 0 ? null : p.argument != null ? new[] { Convert.ChangeType(p.argument, ps[0].ParameterType) } : args.Take(ps.Length).ToArray();
                try { m.Invoke(p.target, callArgs); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
            foreach (Delegate d in listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
}
