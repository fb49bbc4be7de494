// Stand-in for Forge networking's MainThreadManager (BeardedManStudios.Forge.Networking.Unity): runs actions on the engine thread.
using System;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking.Unity
{
    /// <summary>Nothing arrives from a socket here: every RPC is delivered on the engine thread, so Run calls the action at once.</summary>
    public class MainThreadManager : MonoBehaviour
    {
        public static void Run(Action action)
        {
            if (action != null) action();
        }
    }
}
