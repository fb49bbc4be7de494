// Stand-in for Forge networking's NetworkObject (BeardedManStudios.Forge.Networking): a locally owned object whose RPCs are delivered in this process.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking
{
    /// <summary>
    /// A networked object. Every object is created in this process, so it is owned here and gets the next
    /// id. RPCs are numbered in registration order from <see cref="FirstRpcId"/> (the callers send
    /// input = 7, onhit = 8, onguard = 9, onattack = 10), and SendRpc calls the registered method at once
    /// when the receivers include this copy. Nothing is sent anywhere.
    /// </summary>
    public abstract class NetworkObject
    {
        internal const byte FirstRpcId = 5;
        static uint s_LastId;

        readonly List<Action<RpcArgs>> m_Rpcs = new List<Action<RpcArgs>>();

        protected NetworkObject() { NetworkId = ++s_LastId; }

        public bool IsOwner { get { return true; } }
        public uint NetworkId { get; private set; }
        /// <summary>Milliseconds between field updates (kept; there is nothing to send).</summary>
        public int UpdateInterval { get; set; }

        internal void RegisterRpc(Action<RpcArgs> method) { m_Rpcs.Add(method); }

        public void SendRpc(byte methodId, Receivers receivers, params object[] args)
        {
            int index = methodId - FirstRpcId;
            if (index < 0 || index >= m_Rpcs.Count)
            {
                Debug.LogError("Forge: no RPC with id " + methodId + " on " + GetType().Name);
                return;
            }
            if (receivers == Receivers.All) m_Rpcs[index](new RpcArgs((object[])args?.Clone(), default(RPCInfo)));
        }
    }

    /// <summary>The network object of a behaviour whose generated object has no fields of its own.</summary>
    internal sealed class PlainNetworkObject : NetworkObject { }
}
