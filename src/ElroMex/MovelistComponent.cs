/*
 * Wraps MovelistData as a shared ECS component that can be authored on a GameObject.
 */
using Unity.Entities;

namespace ElroMex
{
    public class MovelistComponent : SharedComponentDataWrapper<MovelistData>
    {
    }
}
