// Stand-in for Forge's generated player-controller classes (BeardedManStudios.Forge.Networking.Generated): the synced fields and the six RPCs.
using System;
using BeardedManStudios.Forge.Networking.Unity;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking.Generated
{
    /// <summary>The synced state of a networked character.</summary>
    public class PlayerControllerNetworkObject : NetworkObject
    {
        public bool guard { get; set; }
        public bool climbing { get; set; }
        public bool ledge { get; set; }
        public bool upaction { get; set; }
        public bool downaction { get; set; }
        public bool flipx { get; set; }
        public Vector3 position { get; set; }
        public Vector2 velocity { get; set; }
    }

    /// <summary>Base of the networked character behaviour; RPC ids 5..10 are attack, jump, input, onhit, onguard, onattack.</summary>
    public abstract class PlayerControllerBehavior : NetworkBehavior
    {
        [NonSerialized] public PlayerControllerNetworkObject networkObject;

        internal override NetworkObject CreateNetworkObject()
        {
            networkObject = new PlayerControllerNetworkObject();
            networkObject.RegisterRpc(attack);
            networkObject.RegisterRpc(jump);
            networkObject.RegisterRpc(input);
            networkObject.RegisterRpc(onhit);
            networkObject.RegisterRpc(onguard);
            networkObject.RegisterRpc(onattack);
            return networkObject;
        }

        public abstract void attack(RpcArgs args);
        public abstract void jump(RpcArgs args);
        public abstract void input(RpcArgs args);
        public abstract void onhit(RpcArgs args);
        public abstract void onguard(RpcArgs args);
        public abstract void onattack(RpcArgs args);
    }
}
