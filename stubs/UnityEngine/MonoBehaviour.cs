// Stand-in for UnityEngine.MonoBehaviour (engine): scripts receiving messages, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts; the engine calls their messages by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        /// <summary>Runs the routine up to its first yield now, then on each frame as its yields ask.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            EngineLoop.s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }

        /// <summary>Calls the method by name after <paramref name="time"/> seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, time = Time.time + time });
        }
    }

    /// <summary>A data asset; it gets Awake when created.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            InitSerialized(so);
            so.SendAwake();
            return so;
        }

        internal void SendAwake() { EngineLoop.Call(this, "Awake", null, false); EngineLoop.Call(this, "OnEnable", null, false); }
    }
}
