/*
 * Requests a loadout change by setting the TRANSFORM input flag for enemies that are not cooling
 * down and are in an alert, combat or patrol state. Each request also adds a one-second
 * CooldownData. That cooldown removes the entity from all three queries, and from
 * CombatTargetSystem's attack query, until CombatTargetSystem's cooldown pass expires it.
 * VirtualInputSystem delivers the flag and clears it.
 */
using UnityEngine;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Collections;

namespace ElroMex {
    class LoadoutSystem : ComponentSystem
    {
        /// <summary>
        /// Entities with a target; TargetData and MovelistData serve only as filters.
        /// </summary>
        struct CombatGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            public SubtractiveComponent<CooldownData> filter2;
            [ReadOnly] public ComponentDataArray<TargetData> filter1;

            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<InputData> InputData;

            [ReadOnly] public SharedComponentDataArray<MovelistData> filter3;
        }

        /// <summary>
        /// Alerted entities with no target.
        /// </summary>
        struct AlertGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<AlertStateData> filter1;
            [ReadOnly] public SharedComponentDataArray<MovelistData> filter3;
            public SubtractiveComponent<CooldownData> filter2;
            public SubtractiveComponent<TargetData> filter4;

            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<InputData> InputData;
        }

        /// <summary>
        /// Patrolling entities with no target, no patrol pause and no alert state. Together with
        /// the two groups above, an entity matches at most one group, so it gets at most one
        /// request and one CooldownData per frame.
        /// </summary>
        struct PatrolGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<PatrolData> filter1;
            public SubtractiveComponent<TargetData> filter2;
            public SubtractiveComponent<CooldownData> filter3;
            public SubtractiveComponent<PausePatrolData> filter4;
            public SubtractiveComponent<AlertStateData> filter5;

            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<InputData> InputData;
        }

        [Inject] AlertGroup m_AlertGroup;
        [Inject] CombatGroup m_CombatGroup;
        [Inject] PatrolGroup m_PatrolGroup;

        protected override void OnUpdate()
        {
            // Handle Alert State
            for (int i = 0; i < m_AlertGroup.Length; ++i)
            {
                // Skips enemies with at most one loadout or already in the WALK loadout.
                if (m_AlertGroup.EnemyData[i].m_Loadouts.Length <= 1 ||
                    m_AlertGroup.EnemyData[i].CurrentLoadout == (int)e_LoadOut.WALK)
                {
                    continue;
                }

                InputData inputData = m_AlertGroup.InputData[i];
                inputData.Value |= INPUTFLAG.TRANSFORM;
                // The cooldown is queued, so the entity stays in this query until command playback
                // after OnUpdate.
                PostUpdateCommands.AddComponent(m_AlertGroup.Entities[i], 
                    new CooldownData { cooldownDuration = 1f });

                m_AlertGroup.InputData[i] = inputData;
            }

            // Handle the Combat State
            for (int i = 0; i < m_CombatGroup.Length; ++i)
            {
                if(m_CombatGroup.EnemyData[i].m_Loadouts.Length <= 1 ||
                    m_CombatGroup.EnemyData[i].CurrentLoadout == (int)e_LoadOut.WALK)
                {
                    continue;
                }

                InputData inputData = m_CombatGroup.InputData[i];
                inputData.Value |= INPUTFLAG.TRANSFORM;
                PostUpdateCommands.AddComponent(m_CombatGroup.Entities[i], 
                    new CooldownData { cooldownDuration = 1f });

                m_CombatGroup.InputData[i] = inputData;
            }

            // Handle Patrol State
            for (int i = 0; i < m_PatrolGroup.Length; ++i)
            {
                // Unlike the alert and combat checks, this requests a change whenever the loadout
                // is not IDLE and does not check how many loadouts the enemy has.
                if (m_PatrolGroup.EnemyData[i].CurrentLoadout != (int)e_LoadOut.IDLE)
                {
                    InputData inputData = m_PatrolGroup.InputData[i];
                    inputData.Value |= INPUTFLAG.TRANSFORM;
                    PostUpdateCommands.AddComponent(m_PatrolGroup.Entities[i],
                        new CooldownData { cooldownDuration = 1f });

                    m_PatrolGroup.InputData[i] = inputData;
                }
            }
        }
    }
}
