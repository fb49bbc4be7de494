// Stand-in for Unity.Rendering.MeshLODInactive (early hybrid renderer): tag of an entity whose level of detail is off.
using Unity.Entities;

namespace Unity.Rendering
{
    /// <summary>Tag: this level of detail is not drawn.</summary>
    public struct MeshLODInactive : IComponentData { }
}
