// Stand-in for Forge networking's MainThreadManager (BeardedManStudios.Forge.Networking.Unity): runs actions on the engine thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking.Unity
{
    /// <summary>Run queues the action; the manager (made on first use, kept across scene loads) runs the queue on the next fixed step.</summary>
    public class MainThreadManager : MonoBehaviour
    {
        static MainThreadManager s_Instance;
        readonly Queue<Action> m_Actions = new Queue<Action>();

        public static void Run(Action action)
        {
            if (action == null) return;
            if (s_Instance == null)
            {
                s_Instance = new GameObject("Main Thread Manager").AddComponent<MainThreadManager>();
                DontDestroyOnLoad(s_Instance.gameObject);
            }
            s_Instance.m_Actions.Enqueue(action);
        }

        void FixedUpdate()
        {
            while (m_Actions.Count > 0) m_Actions.Dequeue()();
        }
    }
}
