// Stand-in for Unity.Rendering.MeshCulledComponent (early hybrid renderer): tag of an entity culled from view.
using Unity.Entities;

namespace Unity.Rendering
{
    /// <summary>Tag: the entity's mesh is outside the view.</summary>
    public struct MeshCulledComponent : IComponentData { }
}
