// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method)> persistent = new List<(Object, string)>();

        public void AddPersistentListener(Object target, string methodName) => persistent.Add((target, methodName));

        public void RemoveAllListeners() => ClearRuntime();

        internal abstract void ClearRuntime();

        /// <summary>
        /// This stub picks the method by name and by the argument on each call, where Unity invokes
        /// each persistent call by its stored mode and argument type.
        /// </summary>
        protected void InvokePersistent(Type argType, object arg)
        {
            foreach (var (target, name) in persistent.ToArray())
            {
                if (target == null) continue;
                MethodInfo m = null, m0 = null;
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (c.Name != name) continue;
                        var ps = c.GetParameters();
                        if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(arg?.GetType() ?? argType)) { m = c; break; }
                        if (ps.Length == 0 && m0 == null) m0 = c;
                    }
                try
                {
                    if (m != null) m.Invoke(target, new[] { arg });
                    else if (m0 != null) m0.Invoke(target, null);
                }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                if (m == null && m0 == null) Debug.LogError($"Missing method {name} on {target.GetType().Name} for a persistent listener");
            }
        }

        internal UnityEventBase CloneWith(Func<object, object> copy)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (t, n) in persistent) e.persistent.Add(((Object)copy(t), n));
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unity also offers RemoveListener for a single call; here runtime listeners can only be
        /// cleared all at once.
        /// </summary>
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        internal override void ClearRuntime() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(null, null);
            foreach (var c in calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        internal override void ClearRuntime() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0);
            foreach (var c in calls.ToArray()) c(arg0);
        }
    }
}
