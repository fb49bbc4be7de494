/*
 * Runs once per frame after initialization to move data between Unity component objects and ECS
 * data and to apply queued requests. It first waits on the line-of-sight collision jobs. It then
 * copies each player's and each enemy's health, stamina and id from its controller into
 * CharacterData. Next it turns each SetTargetData request entity into a TargetData on its target
 * and destroys the request. Last, for disguised characters whose suspicion has reached 1, it sets
 * their layer from their team and strips the disguise, with structural changes queued on
 * PostUpdateCommands so they take effect after this update.
 */
using UnityEngine;
using Unity.Collections;
using Unity.Entities;
using Unity.Rendering;

namespace ElroMex
{
    [UpdateAfter(typeof(UnityEngine.Experimental.PlayerLoop.Initialization))]
    public class EntityUpdater : ComponentSystem
    {
        struct TargetGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<SetTargetData> TargetData;
        }

        [Inject] TargetGroup m_TargetGroup;

        struct PlayerGroup
        {
            public readonly int Length;
            public ComponentDataArray<CharacterData> CharacterData;
            public ComponentArray<PlayerController> CharacterComponent;
        }

        [Inject] PlayerGroup m_PlayerGroup;
        
        struct EnemyGroup
        {
            public readonly int Length;
            public ComponentDataArray<CharacterData> CharacterData;
            public ComponentArray<Enemy> CharacterComponent;
        }

        [Inject] EnemyGroup m_EnemyGroup;

        struct DisguisedGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<DisguiseData> DisguiseData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
        }
        [Inject] DisguisedGroup m_DisguisedGroup;

        protected override void OnUpdate()
        {
            // The collision jobs scheduled by LosCollisionSystem were given CharacterData arrays,
            // so they must finish before those arrays are overwritten below.
            LosCollisionSystem.outDeps.Complete();

            // Copy Health and Stamina values back from controllers
            for (int i = 0; i < m_PlayerGroup.Length; i++)
            {
                var controller = m_PlayerGroup.CharacterComponent[i];
                // Assigning a new struct replaces the whole element, so any CharacterData field
                // not set here returns to its default.
                m_PlayerGroup.CharacterData[i] = new CharacterData()
                {
                    health = controller.Health,
                    stamina = controller.Stamina,
                    id = controller.m_ID
                };
            }
            for (int i = 0; i < m_EnemyGroup.Length; i++)
            {
                var controller = m_EnemyGroup.CharacterComponent[i];
                m_EnemyGroup.CharacterData[i] = new CharacterData()
                {
                    health = controller.Health,
                    stamina = controller.Stamina,
                    id = controller.m_ID
                };
            }
            // Each matched entity is a one-shot request: its SetTargetData names the entity to
            // retarget and the TargetData value to give it.
            for (int i = 0; i < m_TargetGroup.Length; i++)
            {
                var entity = m_TargetGroup.Entities[i];
                var data = m_TargetGroup.TargetData[i];

                // HasComponent sees the state before the command buffer plays back, so Set or Add
                // is chosen per request from current data.
                if (EntityManager.HasComponent(data.target, typeof(TargetData)))
                    PostUpdateCommands.SetComponent(data.target, data.Value);
                else
                    PostUpdateCommands.AddComponent(data.target, data.Value);

                // Destroying the request after queuing the change means each request is applied
                // once.
                PostUpdateCommands.DestroyEntity(entity);
            }
            
            for (int i = 0; i < m_DisguisedGroup.Length; i++)
            {
                // Suspicion is raised by SimpleLoSSystem while a viewer of the disguise's team
                // sees the character; at 1 or more the disguise is broken.
                if (m_DisguisedGroup.DisguiseData[i].Suspicion >= 1f)
                {
                    var entity = m_DisguisedGroup.Entities[i];
                    // The layer value comes from the entity's own TeamData, not from the disguise
                    // team.
                    if(EntityManager.HasComponent<PlayerController>(entity))
                        EntityManager.GetComponentObject<PlayerController>(entity).EVENT_SET_LAYER(m_DisguisedGroup.TeamData[i].Value);
                    else if(EntityManager.HasComponent<Enemy>(entity))
                        EntityManager.GetComponentObject<Enemy>(entity).EVENT_SET_LAYER(m_DisguisedGroup.TeamData[i].Value);

                    PostUpdateCommands.RemoveComponent<DisguiseData>(entity);
                }
            }
        }
    }
}
