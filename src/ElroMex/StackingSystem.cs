/*
 * Each update, gives RankData to team entities lacking it, then rebuilds two maps from the living
 * enemies. One map lists enemies by rounded position; the other groups healthy enemies by target,
 * side of the target and order, with their distance. ExtractKeys then walks those groups by target
 * and order and sorts each by distance. It splits each group into clusters wherever a gap exceeds
 * 4 and places each cluster in a formation through Stack3x, Stack5x or Stack2x. That sets stance
 * offset, footing, sorting order, rank slot and fire group, and offsets chain from one group to
 * the next on the same side.
 */
namespace ElroMex
{
    using UnityEngine;
    using Unity.Entities;
    using Unity.Collections;
    using Unity.Mathematics;
    using Unity.Transforms;

    using System;
    using System.Linq;
    using System.Collections.Generic;

    [UpdateBefore(typeof(FollowTargetSystem))]
    class StackingSystem : ComponentSystem
    {
        /// <summary>
        /// Entities of any team that still lack RankData.
        /// </summary>
        struct InitGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public SharedComponentDataArray<TeamData> filter1;
            [ReadOnly]
            public SubtractiveComponent<RankData> filter2;
        }

        [Inject]
        InitGroup m_InitGroup;

        /// <summary>
        /// Living enemies with a target, a team, a fire group and RankData. The indices that
        /// m_TargetMap stores point into these arrays and hold only during this update.
        /// </summary>
        struct EnemyGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<TargetData> TargetData;
            [ReadOnly]
            public SharedComponentDataArray<TeamData> TeamData;
            [ReadOnly]
            public SharedComponentDataArray<FireGroup> FireGroupData;
            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<RankData> RankData;
            [ReadOnly]
            public SubtractiveComponent<DeceasedData> filter1;
        }

        [Inject]
        EnemyGroup m_EnemyGroup;

        /// <summary>
        /// Keys are (target entity index, side, order); values are (index into m_EnemyGroup,
        /// distance to target). Side is 1 when the enemy stands at or to the right of its target
        /// and -1 otherwise.
        /// </summary>
        NativeMultiMap<int3, intfloat> m_TargetMap;
        NativeMultiMap<int2, Entity> m_EntityMap;

        static StackingSystem instance;

        /// <summary>
        /// Static access to the latest entity map, or a default-constructed one when no system
        /// exists. The struct is returned by value, so its bucketCount is a snapshot while its
        /// lists stay shared.
        /// </summary>
        public static NativeMultiMap<int2, Entity> EntityMap => instance?.m_EntityMap ?? new NativeMultiMap<int2, Entity>();

        protected override void OnCreateManager(int capacity)
        {
            m_EntityMap = new NativeMultiMap<int2, Entity>(256, Allocator.Persistent);
            m_TargetMap = new NativeMultiMap<int3, intfloat>(1024, Allocator.Persistent);

            instance = this;
        }

        protected override void OnDestroyManager()
        {
            m_EntityMap.Dispose();
            m_TargetMap.Dispose();

            instance = null;
        }

        protected override void OnUpdate()
        {
            for (int i = 0; i < m_InitGroup.Length; i++)
                PostUpdateCommands.AddComponent(m_InitGroup.Entities[i], new RankData(-1, -1, RankFormation.ThreeByThree, 9));

            m_EntityMap.Clear();
            m_TargetMap.Clear();

            int j = 0;

            while (j < m_EnemyGroup.Length)
            {
                Entity target_entity = m_EnemyGroup.TargetData[j].Value;
                int order = m_EnemyGroup.RankData[j].order;

                float2 pos = m_EnemyGroup.PositionData[j].Value.xy;

                // A destroyed target is dropped by FollowTargetSystem later this frame.
                if (!EntityManager.Exists(target_entity))
                {
                    j++;
                    continue;
                }

                float2 targetPos = EntityManager.GetComponentData<Position>(target_entity).Value.xy;

                // Recorded before the health check, so the entity map also holds enemies at zero
                // health; only healthy ones are ranked.
                m_EntityMap.Add((int2)math.round(pos), m_EnemyGroup.Entities[j]);

                if (m_EnemyGroup.EnemyData[j].Health <= 0f)
                {
                    j++;
                    continue;
                }

                // Example: an enemy with order 2 at x 5, whose target has index 40 and stands at x
                // 3, goes into bucket (40, 1, 2) with its own index and the 2D distance between
                // them.
                m_TargetMap.Add(new int3(target_entity.Index, pos.x >= targetPos.x ? 1 : -1, order), new intfloat(j, math.distance(pos, targetPos)));

                j++;
            }

            ExtractKeys();
        }

        /// <summary>
        /// prev_stanceOffset and prev_maxSide hold, for side -1 in slot 0 and side 1 in slot 1, the
        /// offset and combat distance of the last stacked member of the previous bucket. Both are
        /// zeroed when the target changes.
        /// </summary>
        void ExtractKeys()
        {
            NativeList<int3> keyList;

            int prev_targettedEntity = 0;
            float[] prev_maxSide = new float[2];
            float[] prev_stanceOffset = new float[2];

            m_TargetMap.GetKeys(out keyList);

            // Sorted by target index, then order. Side is not a sort key, so the two sides of a
            // target keep insertion order within equal orders.
            var keyArray = keyList.ToArray().OrderBy(x => x.x).ThenBy(x => x.z).ToArray();

            for (int i = 0; i < m_TargetMap.bucketCount; i++)
            {
                if (prev_targettedEntity != keyArray[i].x)
                {
                    prev_targettedEntity = keyArray[i].x;
                    prev_stanceOffset[1] = prev_stanceOffset[0] = prev_maxSide[1] = prev_maxSide[0] = 0f;
                }

                var val_indices = new List<intfloat>();

                if (m_TargetMap.GetValues(keyArray[i], out val_indices))
                {
                    float dist = 0f;
                    // new_rank is the previous member's final rank within the current cluster. Its
                    // column starts at -1, so the first member never matches it.
                    RankData new_rank = new RankData(-1, -1, RankFormation.ThreeByThree, keyArray[i].z);

                    // Sorts the live bucket nearest first, which the gap test below needs.
                    SortValues(val_indices);

                    for (int j = 0, k = 0; j < val_indices.Count; j++, k++)
                    {
                        Entity value_entity = m_EnemyGroup.Entities[val_indices[j].intValue];
                        Enemy value_enemy = m_EnemyGroup.EnemyData[val_indices[j].intValue];
                        Vector2 speed = value_enemy.MovementSpeed;
                        RankData rank = m_EnemyGroup.RankData[val_indices[j].intValue];
                        FireGroup fire_group = m_EnemyGroup.FireGroupData[val_indices[j].intValue];

                        // Distances rise along the sorted list; a gap of more than 4 to the one
                        // before starts a new cluster.
                        if (val_indices[j].floatValue - dist > 4f)
                        {
                            new_rank = new RankData(-1, -1, rank.formation, rank.order);
                            // Example: distances 1, 2.5, 9 and 10 form clusters {1, 2.5} and {9,
                            // 10}, with k counting 0, 1 and then 0, 1 again.
                            k = 0;
                        }

                        dist = val_indices[j].floatValue;

                        // Unstacked only when the member starts a cluster and is also last in the
                        // bucket: a one-member bucket, or distances 2 and 9 where 9 stands alone.
                        // A lone cluster in the middle still goes through the formation code with
                        // k 0.
                        if (k == 0 && j == val_indices.Count - 1)
                        {
                            Unstack(val_indices[j].intValue, speed.x);

                            // Row and column go back to -1, so a later stack assigns a fresh row.
                            m_EnemyGroup.RankData[val_indices[j].intValue] = new RankData(-1, -1, rank.formation, rank.order);

                            if (fire_group.group != 0)
                                PostUpdateCommands.SetSharedComponent(value_entity, new FireGroup(fire_group.type, 0, 0));
                        }
                        else
                        {
                            // Starts behind the previous bucket on this side: its stance plus its
                            // combat distance, minus this enemy's combat distance less 1.5,
                            // floored at 0. Previous stance 3 and distance 4, with this distance
                            // 5, give 3 + 4 - 3.5 = 3.5.
                            float stanceOffset = math.max(0f, (prev_stanceOffset[math.clamp(keyArray[i].y, 0, 1)] + prev_maxSide[math.clamp(keyArray[i].y, 0, 1)]) - (value_enemy.m_CombatDistance - 1.5f));

                            switch (rank.formation)
                            {
                                case RankFormation.ThreeByThree:
                                    stanceOffset = Stack3x(k, val_indices[j].intValue, speed.x, ref rank, new_rank, stanceOffset);
                                    break;

                                case RankFormation.ThreeByTwo:
                                    stanceOffset = Stack5x(k, val_indices[j].intValue, speed.x, ref rank, new_rank, stanceOffset);
                                    break;

                                case RankFormation.TwoByTwo:
                                    stanceOffset = Stack2x(k, val_indices[j].intValue, speed.x, ref rank, new_rank, stanceOffset);
                                    break;
                            }

                            // Only a stacked last member feeds the next bucket on this side. An
                            // unstacked last member leaves the previous values in place.
                            if (j == val_indices.Count - 1)
                            {
                                prev_stanceOffset[math.clamp(keyArray[i].y, 0, 1)] = stanceOffset;
                                prev_maxSide[math.clamp(keyArray[i].y, 0, 1)] = value_enemy.m_CombatDistance;
                            }

                            m_EnemyGroup.RankData[val_indices[j].intValue] = new_rank = rank;

                            // BATTLE groups fall back to group 0. Other types take the bucket
                            // position i as group id and the bucket size as length. Each write is
                            // queued only when the values differ.
                            if (fire_group.type == FireGroupType.BATTLE && fire_group.group != 0)
                                PostUpdateCommands.SetSharedComponent(value_entity, new FireGroup(fire_group.type, 0, 0));
                            else if (fire_group.group != i || fire_group.length != val_indices.Count)
                                PostUpdateCommands.SetSharedComponent(value_entity, new FireGroup(fire_group.type, i, val_indices.Count));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Insertion sort in place by ascending distance. It swaps only on a strictly greater
        /// distance, so equal distances keep their order.
        /// </summary>
        void SortValues(List<intfloat> input)
        {
            for (int j = 0; j < input.Count - 1; j++)
            {
                for (int k = j + 1; k > 0; k--)
                {
                    if (input[k - 1].floatValue > input[k].floatValue)
                    {
                        intfloat swap = input[k - 1];

                        input[k - 1] = input[k];
                        input[k] = swap;
                    }
                }
            }
        }

        /// <summary>
        /// Insertion sort in place by target index, then by order, the same ordering ExtractKeys
        /// builds with LINQ.
        /// </summary>
        void SortKeys(NativeList<int3> input)
        {
            for (int j = 0; j < input.Length - 1; j++)
            {
                for (int k = j + 1; k > 0; k--)
                {
                    if (input[k - 1].x == input[k].x)
                    {
                        if (input[k - 1].z > input[k].z)
                        {
                            var swap = input[k - 1];

                            input[k - 1] = input[k];
                            input[k] = swap;
                        }
                    }
                    else if (input[k - 1].x > input[k].x)
                    {
                        var swap = input[k - 1];

                        input[k - 1] = input[k];
                        input[k] = swap;
                    }
                }
            }
        }

        /// <summary>
        /// Places a cluster member in a three-wide column. The column is index / 3 rounded down,
        /// and an assigned row is kept across updates. A row that clashes with the previous member
        /// in the same column moves: the same row goes up one, row 2 after row 0 drops to 1, and
        /// row 3 wraps to row 0 of the next column. Returns the new stance offset.
        /// </summary>
        public float Stack3x(int index, int groupIndex, float speed, ref RankData rank, RankData prevRank, float offset)
        {
            float side = 0f;
            float stanceOffset = offset;

            rank.column = (int)math.floor(index / 3f);

            if (rank.row == -1)
                rank.row = index % 3;

            if (prevRank.column == rank.column)
            {
                if (prevRank.row == rank.row)
                    rank.row += 1;
                else
                if (prevRank.row == rank.row - 2)
                    rank.row -= 1;

                if (rank.row == 3)
                {
                    rank.row = 0;
                    rank.column++;
                }
            }

            switch (rank.row)
            {
                case 0:
                    side = 1f;
                    break;

                case 1:
                    side = 0f;
                    break;

                case 2:
                    side = -1.2f;
                    break;
            }

            // Side is clamped to [-1, 1], and a quarter of it is subtracted from the offset; each
            // column adds 1.5. Row 2 in column 1 adds 0.25 + 1.5 = 1.75.
            stanceOffset += (math.clamp(side, -1f, 1f) * -0.25f) + (1.5f * rank.column);

            m_EnemyGroup.EnemyData[groupIndex].StanceOffset = stanceOffset;
            // Footing moves toward side by at most the speed's size capped at 1, so an enemy
            // standing still keeps its footing. The result stays within [-1.2, 1].
            m_EnemyGroup.EnemyData[groupIndex].Footing = math.clamp(Mathf.MoveTowards(m_EnemyGroup.EnemyData[groupIndex].Footing, side, math.clamp(math.abs(speed), -1f, 1f)), -1.2f, 1f);
            // Footing 1 gives sorting order 5 and footing 0 gives 7. Footing -1.2, doubled and
            // clamped to -2, gives 9.
            m_EnemyGroup.EnemyData[groupIndex].SortingOrder = 7 - (int)math.round(math.clamp(m_EnemyGroup.EnemyData[groupIndex].Footing * 2f, -2f, 2f));

            return stanceOffset;
        }

        /// <summary>
        /// Five-slot variant: rows 0 to 2 stand as in Stack3x, rows 3 and 4 sit 1.5 further back at
        /// sides 0.51 and -0.51, and columns are 3 apart. Row 4 after row 0 drops to 3. Row 4 in
        /// column 0 adds 0.1275 + 1.5 = 1.6275.
        /// </summary>
        public float Stack5x(int index, int groupIndex, float speed, ref RankData rank, RankData prevRank, float offset)
        {
            float side = 0f;
            float stanceOffset = offset;

            int stride = 5;

            rank.column = (int)math.floor((float)index / stride);

            if (rank.row == -1)
                rank.row = index % stride;

            if (prevRank.column == rank.column)
            {
                if (prevRank.row == rank.row)
                    rank.row += 1;
                else
                if (prevRank.row == rank.row - (stride - 1))
                    rank.row -= 1;

                if (rank.row == stride)
                {
                    rank.row = 0;
                    rank.column++;
                }
            }

            float backOffset = 0f;

            switch (rank.row)
            {
                case 0:
                    side = 1f;
                    break;

                case 1:
                    side = 0f;
                    break;

                case 2:
                    side = -1.2f;
                    break;

                case 3:
                    backOffset = 1.5f;
                    side = .51f;
                    break;

                case 4:
                    backOffset = 1.5f;
                    side = -.51f;
                    break;
            }

            stanceOffset += (math.clamp(side, -1f, 1f) * -.25f) + ((5f - 2f) * rank.column) + backOffset;

            m_EnemyGroup.EnemyData[groupIndex].StanceOffset = stanceOffset;
            m_EnemyGroup.EnemyData[groupIndex].Footing = math.clamp(Mathf.MoveTowards(m_EnemyGroup.EnemyData[groupIndex].Footing, side, math.clamp(math.abs(speed), -1f, 1f)), -1.2f, 1f);
            m_EnemyGroup.EnemyData[groupIndex].SortingOrder = 7 - (int)math.round(math.clamp(m_EnemyGroup.EnemyData[groupIndex].Footing * 2f, -2f, 2f));

            return stanceOffset;
        }

        /// <summary>
        /// Two-slot variant with columns 1.5 apart. Row 0 stands at side -1 and row 1 at side 1.
        /// Only a row equal to the previous member's moves, up one or into the next column.
        /// </summary>
        public float Stack2x(int index, int groupIndex, float speed, ref RankData rank, RankData prevRank, float offset)
        {
            float side = 0f;
            float stanceOffset = offset;

            int stride = 2;

            rank.column = (int)math.floor((float)index / stride);

            if (rank.row == -1)
                rank.row = index % stride;

            if (prevRank.column == rank.column)
            {
                if (prevRank.row == rank.row)
                    rank.row += 1;

                if (rank.row == stride)
                {
                    rank.row = 0;
                    rank.column++;
                }
            }

            switch (rank.row)
            {
                case 0:
                    side = -1f;
                    break;

                case 1:
                    side = 1f;
                    break;
            }

            stanceOffset += (math.clamp(side, -1f, 1f) * -0.25f) + (1.5f * rank.column);

            m_EnemyGroup.EnemyData[groupIndex].StanceOffset = stanceOffset;
            m_EnemyGroup.EnemyData[groupIndex].Footing = math.clamp(Mathf.MoveTowards(m_EnemyGroup.EnemyData[groupIndex].Footing, side, math.clamp(math.abs(speed), -1f, 1f)), -1.2f, 1f);
            m_EnemyGroup.EnemyData[groupIndex].SortingOrder = 7 - (int)math.round(math.clamp(m_EnemyGroup.EnemyData[groupIndex].Footing * 2f, -2f, 2f));

            return stanceOffset;
        }

        /// <summary>
        /// Resets the stance offset and eases footing toward 0. Sorting order here uses footing
        /// without doubling, so footing 1 gives 6.
        /// </summary>
        public void Unstack(int groupIndex, float speed)
        {
            m_EnemyGroup.EnemyData[groupIndex].StanceOffset = 0f;
            m_EnemyGroup.EnemyData[groupIndex].Footing = math.clamp(Mathf.MoveTowards(m_EnemyGroup.EnemyData[groupIndex].Footing, 0f, math.clamp(math.abs(speed), -1f, 1f)), -1.2f, 1f);
            m_EnemyGroup.EnemyData[groupIndex].SortingOrder = 7 - (int)math.round(m_EnemyGroup.EnemyData[groupIndex].Footing);
        }

        /// <summary>
        /// Pairs an index into m_EnemyGroup with that enemy's distance to its target.
        /// </summary>
        private struct intfloat
        {
            public int intValue;
            public float floatValue;

            public intfloat(int Int, float Float)
            {
                intValue = Int;
                floatValue = Float;
            }
        }
    }
}
