// Stand-in for Forge's generated spawner, chat and proximity-player behaviours (BeardedManStudios.Forge.Networking.Generated): bases with no synced fields or RPCs of their own.
using BeardedManStudios.Forge.Networking.Unity;

namespace BeardedManStudios.Forge.Networking.Generated
{
    /// <summary>Base of the multiplayer test spawner.</summary>
    public abstract class MPTESTSPAWNERBehavior : NetworkBehavior { }

    /// <summary>Base of the chat manager that NetworkManager.InstantiateChatManager returns.</summary>
    public abstract class ChatManagerBehavior : NetworkBehavior { }

    /// <summary>Base of the proximity example player.</summary>
    public abstract class ExampleProximityPlayerBehavior : NetworkBehavior { }
}
