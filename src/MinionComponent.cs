/*
 * On Start, lowers Enemy.AliveCount by one. If the minion has no master, it scans every entity for
 * one that has a PlayerController and the same TeamData value, then makes that entity its master.
 * The new master is written both to the wrapper's Value and to the entity's component.
 */
using ElroMex;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

// Converts to an entity from gameobject and add's entity to gameobject
public class MinionComponent : ComponentDataWrapper<MinionData>
{
    void Start()
    {
        Enemy.AliveCount--;
        if (Value.Master == Entity.Null)
        {
            var gameObjectEntity = GetComponent<GameObjectEntity>();
            var entity = gameObjectEntity.Entity;
            var manager = gameObjectEntity.EntityManager;
            
            // The Temp-allocated array is disposed when the using block ends.
            using(var entities = manager.GetAllEntities(Allocator.Temp))
            {
                var team = manager.GetSharedComponentData<TeamData>(entity).Value;
                for (int i = 0; i < entities.Length; i++)
                {
                    var candidate = entities[i];
                    if (manager.HasComponent<ElroMex.PlayerController>(candidate))
                    {
                        if (manager.GetSharedComponentData<TeamData>(candidate).Value == team)
                        {
                            // Only Master and MaxRange are carried over. Every other MinionData
                            // field takes its default value.
                            var data = new MinionData() { Master = candidate, MaxRange = Value.MaxRange };
                            Value = data;
                            // The loop keeps going after a match, so if several players share the
                            // team, the last one found becomes master.
                            manager.SetComponentData(entity, data);
                        }
                    }
                }
            }
        }
    }
}
