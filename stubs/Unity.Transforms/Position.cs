// Stand-in for Unity.Transforms.Position (early entity transforms): the entity's world position; for entities of a
// GameObjectEntity the World copies transform.position into it every frame.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    /// <summary>World position of an entity.</summary>
    public struct Position : IComponentData
    {
        public float3 Value;
    }
}
