// Stand-in for Forge networking's RPC argument types (BeardedManStudios.Forge.Networking): receivers, sender info and the argument reader.
using System;

namespace BeardedManStudios.Forge.Networking
{
    /// <summary>Who an RPC goes to. In one process: All, AllBuffered, Server and Owner reach the local copy; Others and OthersBuffered reach no one.</summary>
    public enum Receivers { Target, All, AllBuffered, Others, OthersBuffered, Server, Owner }

    /// <summary>Information about an RPC's sender.</summary>
    public struct RPCInfo { }

    /// <summary>The arguments of one RPC call, read in order with GetNext.</summary>
    public class RpcArgs
    {
        int m_Next;

        public object[] Args { get; private set; }
        public RPCInfo Info { get; private set; }

        public RpcArgs(object[] args, RPCInfo info)
        {
            Args = args ?? new object[0];
            Info = info;
        }

        /// <summary>The next argument as T (numbers are converted between numeric types).</summary>
        public T GetNext<T>()
        {
            if (m_Next >= Args.Length) throw new IndexOutOfRangeException("RPC has only " + Args.Length + " arguments.");
            object value = Args[m_Next++];
            if (value is T typed) return typed;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
