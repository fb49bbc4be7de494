// Stand-in for Forge networking's NetworkBehavior (BeardedManStudios.Forge.Networking.Unity): gives a behaviour its network object and calls NetworkStart, only while a NetworkManager exists.
using System;
using System.Collections.Generic;
using BeardedManStudios.Forge.Networking;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;

namespace BeardedManStudios.Forge.Networking.Unity
{
    /// <summary>
    /// Base of the networked behaviours. A behaviour that wakes in a scene waits; at the start of each frame,
    /// if NetworkManager.Instance exists, each waiting one gets its network object and NetworkStart.
    /// Behaviours made by the NetworkManager's Instantiate methods start at once. Without a NetworkManager
    /// none ever starts (the single-player path).
    /// </summary>
    public abstract class NetworkBehavior : MonoBehaviour
    {
        static readonly List<NetworkBehavior> s_Waiting = new List<NetworkBehavior>();

        [NonSerialized] internal NetworkObject m_NetworkObject;

        protected virtual void NetworkStart() { }

        /// <summary>Creates this behaviour's network object, stores it in the generated field and registers its RPCs.</summary>
        internal virtual NetworkObject CreateNetworkObject() { return new PlainNetworkObject(); }

        internal override void EngineAwake() { s_Waiting.Add(this); }

        internal void StartNetwork()
        {
            if (m_NetworkObject != null || this == null || !m_Awoken) return;
            s_Waiting.Remove(this);
            m_NetworkObject = CreateNetworkObject();
            NetworkStart();
        }

        internal static void StartWaiting()
        {
            s_Waiting.RemoveAll(b => b == null);
            if (NetworkManager.Instance == null) return;
            foreach (NetworkBehavior b in s_Waiting.ToArray()) b.StartNetwork();
        }

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            EngineLoop.Phase += phase => { if (phase == typeof(Initialization)) StartWaiting(); };
        }
    }
}
