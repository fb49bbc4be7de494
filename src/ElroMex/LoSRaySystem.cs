/*
 * Schedules a chain of jobs that casts NUM_RAYS rays per line-of-sight enemy and turns the hits
 * into mesh vertex data. CreateRaysJob fills raycastCommands, RaycastCommand.ScheduleBatch writes
 * raycastHits, CreateVertexData reads both into each entity's buffer, and CleanupRaycastsJob runs
 * last with the two arrays. The final handle is kept in outputDeps so LoSMeshSystem can wait on
 * it.
 */
using Unity.Entities;
using Unity.Jobs;
using Unity.Collections;
using Unity.Transforms;
using Unity.Mathematics;
using Unity.Burst;
using UnityEngine.Experimental.PlayerLoop;
using UnityEngine;
using UnityEngine.Profiling;


namespace ElroMex {
    [UpdateBefore(typeof(UnityEngine.Experimental.PlayerLoop.Update))]
    class LoSRaySystem : JobComponentSystem {
        public static readonly int NUM_RAYS = 8;

        struct Group {
            public readonly int Length;

            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public ComponentDataArray<LineOfSightData> SightData;
            [ReadOnly] public ComponentDataArray<RaycastLoSData> BufferData;
            [ReadOnly] public ComponentArray<Enemy> EnemyData;
        }

        [Inject] Group m_Group;

        public class MeshDataBuffer {
            public NativeArray<Vector3> vertexBuffer;
            public NativeArray<Vector2> uvBuffer;
        }

        public static JobHandle outputDeps;

        NativeArray<RaycastCommand> raycastCommands;
        NativeArray<RaycastHit> raycastHits;

        protected override void OnCreateManager(int capacity) {
            uint tempMemorySize = Profiler.GetTempAllocatorSize();
            // Requests twice the current temporary allocator size, once, at system creation.
            Profiler.SetTempAllocatorRequestedSize(tempMemorySize * 2);
        }

        protected override JobHandle OnUpdate(JobHandle inputDeps) {
            outputDeps = new JobHandle();

            CreateRaysJob crj = new CreateRaysJob();
            CreateVertexData cvd = new CreateVertexData();
            // One command and one hit slot per ray; 10 entities give 80 of each.
            int totalNumRays = NUM_RAYS * m_Group.Length;

            raycastCommands = new NativeArray<RaycastCommand>(totalNumRays, Allocator.TempJob);
            raycastHits = new NativeArray<RaycastHit>(totalNumRays, Allocator.TempJob);

            // Forward vectors are copied on the main thread from the managed Enemy objects, since
            // jobs cannot read managed components.
            NativeArray<float3> forwards = 
                new NativeArray<float3>(m_Group.Length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

            for (int i = 0; i < m_Group.Length; ++i)
            {
                forwards[i] = m_Group.EnemyData[i].Forward;
            }

            crj.raycastCommands = this.raycastCommands;
            crj.data = m_Group.SightData;
            crj.position = m_Group.PositionData;
            crj.forward = forwards;
            crj.numRays = NUM_RAYS;

            cvd.numRays = NUM_RAYS;
            cvd.raycastCommands = this.raycastCommands;
            cvd.raycastHits = this.raycastHits;
            cvd.data = m_Group.BufferData;

            // The innermost call is scheduled first, and each Schedule takes the previous handle,
            // so every stage waits on the one before it. Both parallel jobs use batches of
            // NUM_RAYS / 2, that is 4 entities, and the raycast batch uses NUM_RAYS commands per
            // job.
            return outputDeps = new CleanupRaycastsJob(raycastHits, raycastCommands)
                .Schedule(cvd.Schedule(m_Group.Length, NUM_RAYS / 2,
                    RaycastCommand.ScheduleBatch(raycastCommands, raycastHits, NUM_RAYS,
                        crj.Schedule(m_Group.Length, NUM_RAYS / 2, inputDeps))));
        }
    }
}
