/*
 * Keeps minions tied to their master. A minion that strays beyond MaxRange gets its master as
 * target plus a MinionOutOfRange tag, and a tagged minion loses both once it is back inside range.
 * Each minion's patrol origin is moved to its master's position every frame. When the master no
 * longer exists, a minion first has its tag and target cleared, then loses MinionData.
 */
using Unity.Entities;
using Unity.Collections;
using Unity.Transforms;
using Unity.Mathematics;
using UnityEngine;
using Unity.Burst;

namespace ElroMex
{
    /// <summary>
    /// Runs before FollowTargetSystem so a minion sent back to its master follows it there on the
    /// next frame.
    /// </summary>
    [UpdateBefore(typeof(FollowTargetSystem))]
    class MinionSystem : ComponentSystem
    {

        /// <summary>
        /// Minions not currently marked out of range.
        /// </summary>
        struct Group
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<MinionData> MinionData;
            [ReadOnly] public ComponentDataArray<Position> PositionData;

            public ComponentArray<Enemy> EnemyData;
            public SubtractiveComponent<MinionOutOfRange> filter1;
        }

        /// <summary>
        /// Minions already sent back to their master.
        /// </summary>
        struct OutOfRangeGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<MinionData> MinionData;
            [ReadOnly] public ComponentDataArray<MinionOutOfRange> filter1;
            [ReadOnly] public ComponentDataArray<Position> PositionData;

            public ComponentDataArray<PatrolData> PatrolData;
        }

        /// <summary>
        /// Every minion, whatever its range state, for the patrol-origin update.
        /// </summary>
        struct MinionGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<MinionData> MinionData;

            public ComponentDataArray<PatrolOriginData> PatrolData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentArray<Enemy> EnemyData;
        }

        [Inject] Group m_Group;
        [Inject] OutOfRangeGroup m_RangeGroup;
        [Inject] MinionGroup m_MinionGroup;
        

        protected override void OnUpdate()
        {
            for (int i = 0; i < this.m_Group.Length; ++i)
            {
                Entity entity = this.m_Group.Entities[i];
                Enemy ce = m_Group.EnemyData[i];
                MinionData md = this.m_Group.MinionData[i];

                // A minion whose master is gone stops being a minion; the removal is queued, so
                // the minion is skipped for the rest of this frame.
                if(!EntityManager.Exists(md.Master))
                {
                    PostUpdateCommands.RemoveComponent<MinionData>(entity);
                    continue;
                }

                Position masterPos = EntityManager.GetComponentData<Position>(md.Master);
                float2 masterPosVec = masterPos.Value.xy;
                Position entityPosition = this.m_Group.PositionData[i];
                float2 entityPos = entityPosition.Value.xy;

                float distance = math.distance(masterPosVec,
                    entityPos);

                // Past max range the minion targets its master and is tagged, so
                // FollowTargetSystem walks it home.
                if (distance > md.MaxRange)
                {
                    // Shuffle and Mirror are set on the managed Enemy directly and take effect at
                    // once, unlike the queued component changes.
                    ce.Shuffle = false;
                    ce.Mirror = false;
                    // Set or Add leaves a single TargetData, replacing any foe the minion was
                    // chasing with its master.
                    if (EntityManager.HasComponent<TargetData>(entity))
                        PostUpdateCommands.SetComponent(entity,
                            new TargetData {
                                Value = md.Master
                        });
                    else
                        PostUpdateCommands.AddComponent(entity,
                            new TargetData {
                                Value = md.Master
                        });

                    // After playback the tag moves the minion into OutOfRangeGroup, so this branch
                    // does not repeat while it walks back.
                    PostUpdateCommands.AddComponent<MinionOutOfRange>(entity, new MinionOutOfRange());
                }
            }

            for (int i = 0; i < this.m_RangeGroup.Length; ++i)
            {
                Entity entity = m_RangeGroup.Entities[i];
                MinionData md = m_RangeGroup.MinionData[i];

                // A dead master frees the minion to pick foes again; the first loop then releases it.
                if (!EntityManager.Exists(md.Master))
                {
                    PostUpdateCommands.RemoveComponent<MinionOutOfRange>(entity);
                    PostUpdateCommands.RemoveComponent<TargetData>(entity);
                    continue;
                }

                Position masterPos = EntityManager.GetComponentData<Position>(md.Master);
                float2 masterPosVec = masterPos.Value.xy;
                Position entityPos = m_RangeGroup.PositionData[i];
                float2 entityPosVec = entityPos.Value.xy;

                float distance = math.distance(masterPosVec,
                    entityPosVec);

                // Strict comparisons on both sides leave a minion at exactly MaxRange in its
                // current state. Example: with MaxRange 5, distance 6 tags it, it stays tagged at
                // 5 and is released at 4.9, which also drops the master as its target.
                if (distance < md.MaxRange)
                {
                    PostUpdateCommands.RemoveComponent<MinionOutOfRange>(entity);
                    PostUpdateCommands.RemoveComponent<TargetData>(entity);
                }
            }

            for(int i = 0; i < m_MinionGroup.Length; ++i)
            {
                PatrolOriginData pd = m_MinionGroup.PatrolData[i];
                Entity masterEntity = m_MinionGroup.MinionData[i].Master;
                // A dead master's minion is released by the loops above.
                if (!EntityManager.Exists(masterEntity))
                    continue;
                Position masterPosition = EntityManager.GetComponentData<Position>(masterEntity);

                // The patrol origin tracks the master every frame, so patrolling after release
                // centres on the master.
                pd.Value = masterPosition.Value.xy;
                m_MinionGroup.PatrolData[i] = pd;
            }
        }
    }
}
