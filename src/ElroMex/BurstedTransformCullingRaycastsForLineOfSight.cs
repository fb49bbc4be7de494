/*
 * Jobs for a line-of-sight cone. CreateRaysJob fans numRays raycasts out from each entity.
 * CreateVertexData turns the ray results into a fan mesh whose vertex 0 is the centre.
 * CheckTriangleCollisions tests target points against the fan's triangles and writes a 1 or 0 per
 * target. CheckCollisionResults queues a target assignment for the first target marked 1. Every
 * ray array is flat, with ray i of entity index stored at index * numRays + i. CleanupRaycastsJob
 * exists only to free the ray arrays when it completes.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Jobs;
using UnityEngine;
using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Transforms;

namespace ElroMex
{
    [BurstCompile]
    struct CreateRaysJob : IJobParallelFor
    {
        /// <summary>
        /// Each Execute writes numRays slots starting at index * numRays, outside its own index, so
        /// the parallel-for write restriction is turned off.
        /// </summary>
        [NativeDisableParallelForRestriction] [WriteOnly] public NativeArray<RaycastCommand> raycastCommands;
        [ReadOnly] public ComponentDataArray<LineOfSightData> data;
        [ReadOnly] public ComponentDataArray<Position> position;
        /// <summary>
        /// One forward vector per entity. The array is freed when the job completes.
        /// </summary>
        [ReadOnly, DeallocateOnJobCompletion] public NativeArray<float3> forward;

        public int numRays;

        public void Execute(int index)
        {
            // Needs numRays of at least 2, because the lerp factor divides by numRays - 1.
            for (int i = 0; i < numRays; ++i)
            {
                float angle = (data[index].angle * Mathf.Deg2Rad) / 2f;
                // Rays sweep from +half-angle to -half-angle. For 90 degrees and 4 rays: 45, 15,
                // -15, -45.
                float currentAngle = math.lerp(angle, -angle, (float)i / (numRays - 1));

                // The rotation is only about Z, so every ray stays in the XY plane around forward.
                quaternion rotation = math.mul(quaternion.identity, quaternion.RotateZ(currentAngle));

                float3 direction = math.mul(rotation, forward[index]);
                // From the entity's position, using its view distance, the given layer mask, and
                // at most one hit per ray.
                raycastCommands[index * numRays + i] = new RaycastCommand(position[index].Value, direction, data[index].distance, -5, 1);
            }
        }
    }

    //using this job to cleanup the dispose values that need to be disposed on the main thread due to
    //recent API updates in JobSystem C# Backend issues.
    struct CleanupRaycastsJob : IJob
    {
        /// <summary>
        /// Execute does nothing, so scheduling this job only deallocates both arrays once it
        /// finishes.
        /// </summary>
        [DeallocateOnJobCompletion] public NativeArray<RaycastHit> raycastHits;
        [DeallocateOnJobCompletion] public NativeArray<RaycastCommand> raycastCommands;

        public CleanupRaycastsJob(NativeArray<RaycastHit> h, NativeArray<RaycastCommand> c)
        {
            raycastHits = h;
            raycastCommands = c;
        }

        public void Execute()
        {

        }
    }

    [BurstCompile]
    struct CreateVertexData : IJobParallelFor
    {
        [NativeDisableParallelForRestriction, ReadOnly] public NativeArray<RaycastHit> raycastHits;
        [NativeDisableParallelForRestriction, ReadOnly] public NativeArray<RaycastCommand> raycastCommands;

        [ReadOnly] public ComponentDataArray<RaycastLoSData> data;

        public int numRays;

        /// <summary>
        /// Vertex 0 is the local origin with UV (0.5, 0.5), and ray i becomes vertex i + 1. Each
        /// entity's vertices and uv arrays must therefore hold numRays + 1 entries.
        /// </summary>
        public void Execute(int index)
        {
            RaycastLoSData rayData = data[index];

            rayData.vertices[0] = new Vector3(0, 0, 0);
            rayData.uv[0] = new Vector2(0.5f, 0.5f);

            for (int i = 0; i < numRays; ++i)
            {
                RaycastCommand raycastCommand = raycastCommands[index * numRays + i];
                RaycastHit raycastHit = raycastHits[index * numRays + i];
                
                // A hit distance of 0 is treated as no hit, and the full ray length is used
                // instead. The UV runs from 0.5 at the centre to 1 at full length: a ray blocked
                // at half its length gives 0.5 / 2 + 0.5 = 0.75.
                float rayLength = raycastHit.distance == 0 ? raycastCommand.distance : raycastHit.distance;
                float uv = rayLength / raycastCommand.distance / 2 + 0.5f;
                rayData.vertices[i + 1] = raycastCommand.direction * (raycastHit.distance == 0 ? raycastCommand.distance : raycastHit.distance);
                rayData.uv[i + 1] = new Vector2(uv, uv);
            }
        }
    }

    [BurstCompile]
    struct CheckTriangleCollisions : IJob
    {
        [ReadOnly] public NativeArray<int> triangleIndexes;
        /// <summary>
        /// Vertices are offsets from origin, so origin is added to each one before testing.
        /// </summary>
        [ReadOnly, NativeDisableUnsafePtrRestriction] public BlitableArray<Vector3> vertices;
        public LineOfSightData data;

        public float3 origin;

        [ReadOnly] public ComponentDataArray<Position> targetPositions;
        [ReadOnly] public ComponentDataArray<CharacterData> characterData;
        [WriteOnly] public NativeArray<int> targetHit;

        public int targetLength;
        public int numRays;

        /// <summary>
        /// Each target is represented by a box 1 unit wide and 2 units tall centred on its
        /// position. Its centre, plus the bottom, middle and top points of the left and right
        /// edges, are tested against every fan triangle.
        /// </summary>
        public void Execute()
        {
            float2x2 box = new float2x2(float2.zero, new float2(1.0f, 2.0f));

            for (int t = 0; t < targetLength; ++t)
            {
                // Dead targets are skipped, and their targetHit slot is not written.
                if (characterData[t].health <= 0) continue;

                bool foundHit = false;
                float2 point = targetPositions[t].Value.xy;

                // Targets beyond view distance, or sitting exactly at (0, 0), are also skipped
                // without writing.
                if (math.distance(point, origin.xy) > data.distance || math.all(point == 0))
                    continue;

                // c0 becomes the lower-left corner. For a target at (10, 4) it is (9.5, 3), giving
                // test x values 9.5 and 10.5 and y values 3, 4 and 5.
                box.c0 = point - box.c1 / 2f;
                
                // i steps through triangleIndexes three at a time while j counts triangles. A fan
                // of numRays rays has numRays - 1 triangles, and the loop stops at the first hit.
                for (int i = 0, j = 0; j < numRays - 1 && !foundHit; i += 3, j++)
                {
                    float3x3 triangle = new float3x3((float3)vertices[triangleIndexes[i]] + origin,
                                                    (float3)vertices[triangleIndexes[i + 1]] + origin,
                                                    (float3)vertices[triangleIndexes[i + 2]] + origin);

                    float2 a = new float2(box.c0.x, box.c0.y);
                    float2 b = new float2(box.c0.x, box.c0.y + box.c1.y / 2f);
                    float2 c = new float2(box.c0.x, box.c0.y + box.c1.y);

                    float2 d = new float2(box.c0.x + box.c1.x, box.c0.y);
                    float2 f = new float2(box.c0.x + box.c1.x, box.c0.y + box.c1.y / 2f);
                    float2 g = new float2(box.c0.x + box.c1.x, box.c0.y + box.c1.y);

                    foundHit = (PointInTriangle(triangle, point) ||
                                PointInTriangle(triangle, a) ||
                                PointInTriangle(triangle, b) ||
                                PointInTriangle(triangle, c) ||
                                PointInTriangle(triangle, d) ||
                                PointInTriangle(triangle, f) ||
                                PointInTriangle(triangle, g));
                }

                targetHit[t] = foundHit ? 1 : 0;
            }
        }

        /// <summary>
        /// Barycentric test in 2D that ignores z. u is measured along AC and v along AB. Points on
        /// an edge count as inside.
        /// </summary>
        bool PointInTriangle(float3x3 triangle, float2 Point)
        {
            //Convert 3D Triangle
            float2 A = triangle.c0.xy;
            float2 B = triangle.c1.xy;
            float2 C = triangle.c2.xy;

            //2D & 3D Algorithms
            float2 v0 = C - A;
            float2 v1 = B - A;
            float2 v2 = Point - A;

            float dot00 = math.dot(v0, v0);

            float dot01 = math.dot(v0, v1);
            float dot02 = math.dot(v0, v2);
            float dot11 = math.dot(v1, v1);
            float dot12 = math.dot(v1, v2);

            float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            float u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            float v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            return (u >= 0) && (v >= 0) && ((u + v) <= 1);
        }

        /// <summary>
        /// Returns where w lies between a and b as a fraction. For a = 2, b = 6, w = 3 it returns
        /// 0.25.
        /// </summary>
        float InverseLerp(float a, float b, float w)
        {
            return (w - a) / (b - a);
        }
    }

    /// <summary>
    /// Scans targetHit in target order and acts only on the first 1, so each run queues at most one
    /// target.
    /// </summary>
    struct CheckCollisionResults : IJob
    {
        public EntityCommandBuffer.Concurrent commandBuffer;
        public Entity owner;

        [ReadOnly] public EntityArray targetEntities;
        [ReadOnly, DeallocateOnJobCompletion] public NativeArray<int> targetHit;
        public int length;

        public void Execute()
        {
            for (int i = 0; i < length; ++i)
            {
                if (targetHit[i] == 1)
                {
                    Entity newTarget = commandBuffer.CreateEntity();
                    // The component goes onto the entity just created by the command buffer. It
                    // names owner as the entity to retarget and the hit target's entity as the
                    // value.
                    commandBuffer.AddComponent(new SetTargetData()
                    {
                        target = owner,
                        Value = new TargetData(targetEntities[i])
                    });
                    break;
                }
            }
        }
    }
}
