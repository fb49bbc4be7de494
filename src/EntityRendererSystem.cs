/*
 * Draws, with GPU instancing, every entity that has an EntityInstanceRenderer and a
 * TransformMatrix and is not tagged MeshCulledComponent or MeshLODInactive. Each update gathers
 * the distinct renderer values, filters the group by each one, and copies that subset's matrices
 * into one reused array in batches, with one DrawMeshInstanced call per batch. The UpdateAfter
 * attributes order it after the mesh culling barrier, so the culled tags it excludes are already
 * set for the frame.
 */
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Experimental.PlayerLoop;
using Unity.Rendering;
using System.Collections.Generic;
using Unity.Collections;
using ElroMex;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;

[ExecuteInEditMode]
[UpdateAfter(typeof(PreLateUpdate.ParticleSystemBeginUpdateAll))]
[UpdateAfter(typeof(MeshCullingBarrier))]
public class EntityRendererSystem : ComponentSystem
{
    ComponentGroup m_InstanceRendererGroup;
    /// <summary>
    /// Sized to 1023 because that is the most instances Graphics.DrawMeshInstanced accepts in a
    /// single call; reused every batch and frame.
    /// </summary>
    Matrix4x4[] m_MatricesArray = new Matrix4x4[1023];
    /// <summary>
    /// Refilled at the start of each update and cleared at the end, so it holds no renderers
    /// between frames.
    /// </summary>
    List<EntityInstanceRenderer> m_CacheduniqueRendererTypes =
        new List<EntityInstanceRenderer>(10);

    /// <summary>
    /// Copies length transforms starting at beginIndex into the front of outMatrices, writing
    /// straight into the managed array with no temporary buffer.
    /// </summary>
    public static unsafe void CopyMatrices(ComponentDataArray<TransformMatrix> transforms,
                                           int beginIndex, int length,
                                           Matrix4x4[] outMatrices)
    {
        // Pinning keeps the garbage collector from moving the array while the native slice points
        // into it.
        fixed (Matrix4x4* matricesPtr = outMatrices)
        {
            // Views the pinned Matrix4x4 memory as TransformMatrix elements with a Matrix4x4
            // stride, so CopyTo writes each matrix into its own slot.
            var slice = NativeSliceUnsafeUtility
                            .ConvertExistingDataToNativeSlice<TransformMatrix>(
                                matricesPtr, sizeof(Matrix4x4), length);

            transforms.CopyTo(slice, beginIndex);
        }
    }

    protected override void OnCreateManager(int capacity)
    {
        m_InstanceRendererGroup = GetComponentGroup(
            ComponentType.Create<EntityInstanceRenderer>(),
            ComponentType.Create<TransformMatrix>(),
            ComponentType.Subtractive<MeshCulledComponent>(),
            ComponentType.Subtractive<MeshLODInactive>());
    }

    protected override void OnUpdate()
    {
        EntityManager.GetAllUniqueSharedComponentDatas(
            m_CacheduniqueRendererTypes);

        var filter = m_InstanceRendererGroup
                         .CreateForEachFilter(m_CacheduniqueRendererTypes);

        // Filter index i selects the entities whose shared renderer equals list entry i.
        for (int i = 0; i != m_CacheduniqueRendererTypes.Count; i++)
        {
            var renderer = m_CacheduniqueRendererTypes[i];
            var transforms = m_InstanceRendererGroup.GetComponentDataArray<
                                 TransformMatrix>(filter, i);

            // Renderers without a mesh are skipped, so their entities are not drawn.
            if (renderer.mesh == null) continue;

            var beginIndex = 0;
            while (beginIndex < transforms.Length)
            {
                // For example, 2500 transforms are drawn in batches of 1023, 1023 and 454.
                int batchLength = math.min(m_MatricesArray.Length,
                                           transforms.Length - beginIndex);

                CopyMatrices(transforms, beginIndex, batchLength,
                             m_MatricesArray);

                Graphics.DrawMeshInstanced(
                    renderer.mesh, renderer.subMesh, renderer.material,
                    m_MatricesArray, batchLength, null, renderer.castShadows,
                    renderer.receiveShadows);

                beginIndex += batchLength;
            }
        }

        m_CacheduniqueRendererTypes.Clear();
        filter.Dispose();
    }
}
