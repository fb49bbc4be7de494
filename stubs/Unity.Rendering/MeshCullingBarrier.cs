// Stand-in for Unity.Rendering.MeshCullingBarrier (early hybrid renderer): a barrier in PreLateUpdate that the entity
// renderer orders itself after.
using Unity.Entities;
using UnityEngine.Experimental.PlayerLoop;

namespace Unity.Rendering
{
    /// <summary>Barrier of the mesh culling step; nothing records into it here.</summary>
    [UpdateAfter(typeof(PreLateUpdate.ParticleSystemBeginUpdateAll))]
    public class MeshCullingBarrier : BarrierSystem { }
}
