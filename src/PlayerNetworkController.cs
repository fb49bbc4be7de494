/*
 * Connects a Forge-generated player network behaviour to the Character found among this object's
 * children. Awake caches that Character, NetworkStart hands it this behaviour's network object,
 * and each RPC override passes its arguments unchanged to the Character method of the same name.
 */
using BeardedManStudios.Forge.Networking;
using UnityEngine;

public class PlayerNetworkController : BeardedManStudios.Forge.Networking.Generated.PlayerControllerBehavior {

    private ElroMex.Character m_Player;

    private void Awake() { m_Player = GetComponentInChildren<ElroMex.Character>(); }

    protected override void NetworkStart() {
        base.NetworkStart();
        m_Player.networkObject = networkObject;
        networkObject.UpdateInterval = 17;
    }

    public override void attack(RpcArgs args) { m_Player.attack(args); }

    public override void jump(RpcArgs args) { m_Player.jump(args); }

    public override void input(RpcArgs args) { m_Player.input(args); }

    public override void onhit(RpcArgs args) { m_Player.onhit(args); }

    public override void onguard(RpcArgs args) { m_Player.onguard(args); }

    public override void onattack(RpcArgs args) { m_Player.onattack(args); }
}
