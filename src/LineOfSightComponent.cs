/*
 * Adds line-of-sight ray data to its GameObject's entity. In Start it builds a RaycastLoSData
 * sized by LoSRaySystem.NUM_RAYS and adds it to that entity. On destroy it disposes the four
 * containers that data holds.
 */
using ElroMex;
using Unity.Mathematics;
using Unity.Entities;
using UnityEngine;

public class LineOfSightComponent : ComponentDataWrapper<LineOfSightData>
{
    RaycastLoSData raycastData;

    new void Start()
    {
        // A GameObjectEntity must be on the same object, or this is null and the next line throws.
        GameObjectEntity gameObjectEntity = GetComponent<GameObjectEntity>();
        EntityManager entityManager = gameObjectEntity.EntityManager;
        Entity entity = gameObjectEntity.Entity;

        raycastData = new RaycastLoSData(LoSRaySystem.NUM_RAYS);

        entityManager.AddComponentData(entity, raycastData);
    }

    private void OnDestroy()
    {
        raycastData.vertices.Dispose();
        raycastData.uv.Dispose();
        raycastData.commands.Dispose();
        raycastData.hits.Dispose();
    }
}
