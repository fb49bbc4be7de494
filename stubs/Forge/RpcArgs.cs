// Stand-in for Forge networking's RPC argument types (BeardedManStudios.Forge.Networking): receivers, sender info and the argument reader.
using System;

namespace BeardedManStudios.Forge.Networking
{
    /// <summary>Who an RPC goes to. In one process: All reaches the local copy; Others reaches no one.</summary>
    public enum Receivers { All, Others }

    /// <summary>Information about an RPC's sender.</summary>
    public struct RPCInfo { }

    /// <summary>The arguments of one RPC call, read in order with GetNext.</summary>
    public class RpcArgs
    {
        readonly object[] m_Args;
        int m_Next;

        public RpcArgs(object[] args, RPCInfo info) { m_Args = args ?? new object[0]; }

        /// <summary>The next argument as T (numbers are converted between numeric types).</summary>
        public T GetNext<T>()
        {
            if (m_Next >= m_Args.Length) throw new IndexOutOfRangeException("RPC has only " + m_Args.Length + " arguments.");
            object value = m_Args[m_Next++];
            if (value is T typed) return typed;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
