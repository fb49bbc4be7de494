/*
 * Schedules, each frame, a pair of jobs for each viewer and each opposing team. The first tests
 * the viewer's ray mesh against that team's living character positions, and the second turns its
 * hits into commands on an end-of-frame barrier buffer. It waits for the ray system's jobs first,
 * and publishes the combined handle of every results job through the static outDeps so
 * EntityUpdater can complete it before rewriting CharacterData.
 */
using Unity.Entities;
using Unity.Jobs;
using Unity.Collections;
using Unity.Mathematics;
using ElroMex;
using Unity.Transforms;

namespace ElroMex
{
    /// <summary>
    /// Pass the target data of each blue/red team, then filter the results on my list entities and return the result.
    /// </summary>
    [UpdateAfter(typeof(LoSMeshSystem))]
    class LosCollisionSystem : JobComponentSystem
    {
        [Inject]
        Group m_Group;
        
        [Inject]
        EndFrameBarrier m_Barrier;

        ComponentGroup m_TargetGroup;

        /// <summary>
        /// Static so other systems can wait on this frame's jobs; it is rebuilt from an empty
        /// handle each update.
        /// </summary>
        public static JobHandle outDeps;

        protected override void OnCreateManager(int capacity)
        {
            m_TargetGroup = GetComponentGroup(
            typeof(TeamData),
            typeof(Position),
            typeof(CharacterData),
            ComponentType.Subtractive<DeceasedData>()
            );
        }

        protected override JobHandle OnUpdate(JobHandle inputDeps)
        {
            outDeps = new JobHandle();
            // The ray vertices read from RaycastLoSData come from LoSRaySystem's jobs, which are
            // finished here before any job reads them.
            LoSRaySystem.outputDeps.Complete();

            // The filter is the shared TeamData, so each pass sees one team value; dead characters
            // are excluded by the subtractive DeceasedData.
            for (int team = 0; team < 3; team++)
            {
                m_TargetGroup.SetFilter(new TeamData((TEAM)team));

                // Length and arrays are taken after SetFilter, so they cover only that team.
                int length = m_TargetGroup.CalculateLength();
                var targetPosition = m_TargetGroup.GetComponentDataArray<Position>();
                var characterData = m_TargetGroup.GetComponentDataArray<CharacterData>();
                var entities = m_TargetGroup.GetEntityArray();

                for (int i = 0; i < m_Group.Length; i++)
                {
                    // don't calculate if they are on the same team
                    if (team == (int)m_Group.TeamData[i].Value)
                    {
                        continue;
                    }

                    var ray = m_Group.BufferData[i];

                    // One hit slot per target in this team's filtered arrays; the detection job
                    // writes it and the results job reads it by the same index.
                    var hitResults = new NativeArray<int>(length, Allocator.TempJob);

                    var job = new CheckTriangleCollisions()
                    {
                        data = m_Group.SightData[i],
                        origin = m_Group.PositionData[i].Value,
                        triangleIndexes = LoSMeshSystem.TriangleIndexes,
                        vertices = ray.vertices,
                        targetLength = length,
                        targetPositions = targetPosition,
                        targetHit = hitResults,
                        characterData = characterData,
                        numRays = LoSRaySystem.NUM_RAYS
                    };

                    // Each detection job depends only on inputDeps, so jobs for different viewers
                    // and teams do not wait on each other.
                    var handle = job.Schedule(inputDeps);

                    var resultsJob = new CheckCollisionResults
                    {
                        commandBuffer = m_Barrier.CreateCommandBuffer(),
                        length = length,
                        targetEntities = entities,
                        targetHit = hitResults,
                        owner = m_Group.Entities[i],
                    };

                    // Chaining on handle makes the results job read hitResults only after the
                    // detection job has written them.
                    var resultsHandle = resultsJob.Schedule(handle);

                    outDeps = JobHandle.CombineDependencies(outDeps, resultsHandle);
                }
            }

            // Clearing the filter leaves the group unfiltered once all three passes are scheduled.
            m_TargetGroup.ResetFilter();

            return outDeps;
        }

        /// <summary>
        /// Viewers with a ray mesh and line-of-sight data; entities with TargetData or
        /// MinionOutOfRange are left out, so a viewer stops being tested once it has a target.
        /// </summary>
        struct Group
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public ComponentDataArray<LineOfSightData> SightData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
            [ReadOnly] public ComponentDataArray<RaycastLoSData> BufferData;
            [ReadOnly] public SubtractiveComponent<TargetData> filter1;
            [ReadOnly] public SubtractiveComponent<MinionOutOfRange> filter2;
        }
    }
}
