/*
 * Builds and updates a fan mesh for each line-of-sight entity from the vertex and uv buffers
 * filled by the LoSRaySystem jobs, then keeps each line-of-sight renderer drawn above its sprite.
 * The fan index list is built once at creation and shared by every mesh. OnUpdate first waits on
 * the ray jobs and only then writes mesh data.
 */
using UnityEngine;
using Unity.Entities;
using UnityEngine.Rendering;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Transforms;
using Unity.Rendering;
using UnityEngine.Experimental.PlayerLoop;

namespace ElroMex
{
    [UpdateAfter(typeof(PostLateUpdate))]
    class LoSMeshSystem : ComponentSystem
    {
        protected override void OnCreateManager(int capacity)
        {
            // Fan triangles (0, v+1, v+2) around vertex 0. With NUM_RAYS 8 this makes 7 triangles
            // and 21 indices, and the highest index is 8, so each vertex buffer needs at least
            // NUM_RAYS + 1 vertices.
            m_TriangleIndexes = new int[(LoSRaySystem.NUM_RAYS - 1) * 3];
            for (int iter = 0, vertex = 0; vertex < LoSRaySystem.NUM_RAYS - 1; iter += 3, vertex++)
            {
                m_TriangleIndexes[iter] = 0;
                m_TriangleIndexes[iter + 1] = vertex + 1;
                m_TriangleIndexes[iter + 2] = vertex + 2;
            }

            // Persistent copy exposed through a static property; it lives until OnDestroyManager
            // disposes it.
            TriangleIndexes = new NativeArray<int>(m_TriangleIndexes, Allocator.Persistent);
             
        }

        protected override void OnDestroyManager()
        {
            // The IsCreated guard avoids disposing an array that was never allocated.
            if (TriangleIndexes.IsCreated)
                TriangleIndexes.Dispose();
        }

        struct Group
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public SharedComponentDataArray<LoSRenderData> RendererData;
            [ReadOnly] public ComponentDataArray<RaycastLoSData> BufferData;
            [ReadOnly] public ComponentDataArray<LineOfSightData> SightData;
        }

        struct SortGroup
        {
            public readonly int Length;
            [ReadOnly] public SharedComponentDataArray<LoSRenderData> LoSData;
            [ReadOnly] public ComponentArray<SpriteRenderer> RenderData;
        }

        [Inject] Group m_Group;
        [Inject] SortGroup m_SortGroup;
        int[] m_TriangleIndexes;
        public static NativeArray<int> TriangleIndexes { get; private set; }

        protected override void OnUpdate()
        {
            // The buffers read below are written by LoSRaySystem jobs; completing its static
            // handle first guarantees they hold finished data.
            LoSRaySystem.outputDeps.Complete();

            for (int i = 0; i < m_Group.Length; ++i)
            {
                Entity entity = m_Group.Entities[i];
                LoSRenderData renderData = m_Group.RendererData[i];
                RaycastLoSData dataBuffer = m_Group.BufferData[i];

                // On the first frame for an entity, the mesh is made and attached to the filter,
                // and the shared component is written back so later frames take the update branch.
                if (renderData.mesh == null)
                {
                    renderData.mesh = new Mesh();
                    renderData.mesh.MarkDynamic();
                    renderData.mesh.vertices = dataBuffer.vertices.ToArray();
                    renderData.mesh.uv = dataBuffer.uv.ToArray();
                    renderData.mesh.triangles = m_TriangleIndexes;
                    renderData.mesh.RecalculateBounds();
                    renderData.mesh.RecalculateNormals();

                    if (renderData.filter != null)
                        renderData.filter.mesh = renderData.mesh;

                    PostUpdateCommands.SetSharedComponent(entity, renderData);
                }
                else
                {
                    // Later frames replace only vertices and uvs. Triangles stay the shared fan
                    // and normals are not recomputed, while bounds are refreshed so culling
                    // follows the new shape.
                    renderData.mesh.vertices = dataBuffer.vertices.ToArray();
                    renderData.mesh.uv = dataBuffer.uv.ToArray();
                    renderData.mesh.RecalculateBounds();
                }
            }

            // Shows the line of sight over the sprite by keeping its
            // sortingOrder one above the sprite's sortingOrder.
            for (int i = 0; i < m_SortGroup.Length; ++i)
            {
                int losSort = m_SortGroup.LoSData[i].renderer.sortingOrder;
                int renderSort = m_SortGroup.RenderData[i].sortingOrder + 1;
                // Example: a sprite order of 4 gives 5; the renderer is written only when its
                // order differs.
                if (losSort == renderSort)
                    continue;

                m_SortGroup.LoSData[i].renderer.sortingOrder = renderSort;
            }
        }
    }
}
