// Stand-in for UnityEngine.Events (engine): events that really call their listeners, both those added
// at run time and the calls a designer wired in a scene or prefab (kept through Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A designer-wired call: a method by name on a target object, with a fixed argument or else the event's own.</summary>
        [Serializable]
        class PersistentCall { public Object target; public string method; public object argument; public bool hasArgument; }

        List<PersistentCall> m_Calls = new List<PersistentCall>();
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        /// <summary>Host entry: wires a call the way the editor's inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName) { m_Calls.Add(new PersistentCall { target = target, method = methodName }); }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_Calls.Add(new PersistentCall { target = target, method = methodName, argument = argument, hasArgument = true });
        }

        internal void InvokePersistent(object arg = null, bool hasArg = false)
        {
            foreach (PersistentCall c in m_Calls.ToArray())
                if (c.target != null) EngineLoop.Call(c.target, c.method, c.hasArgument ? c.argument : arg, c.hasArgument || hasArg);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
