// Stand-in for Forge's generated network-camera classes (BeardedManStudios.Forge.Networking.Generated): a synced camera position.
using System;
using BeardedManStudios.Forge.Networking.Unity;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking.Generated
{
    /// <summary>The synced state of a networked camera; there is no interpolation to snap.</summary>
    public class NetworkCameraNetworkObject : NetworkObject
    {
        public Vector3 position { get; set; }

        public void SnapInterpolations() { }
    }

    /// <summary>Base of the networked camera behaviour.</summary>
    public abstract class NetworkCameraBehavior : NetworkBehavior
    {
        [NonSerialized] public NetworkCameraNetworkObject networkObject;

        internal override NetworkObject CreateNetworkObject() { return networkObject = new NetworkCameraNetworkObject(); }
    }
}
