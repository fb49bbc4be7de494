/*
 * Per-entity buffers for raycast line-of-sight: one RaycastCommand and one RaycastHit per ray,
 * plus vertex and UV arrays one entry longer than the ray count.
 */
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
	public struct RaycastLoSData : IComponentData
	{
		[NativeDisableUnsafePtrRestriction] public BlitableArray<Vector3> vertices;
		[NativeDisableUnsafePtrRestriction] public BlitableArray<Vector2> uv;
		[NativeDisableUnsafePtrRestriction] public BlitableArray<RaycastCommand> commands;
		[NativeDisableUnsafePtrRestriction] public BlitableArray<RaycastHit> hits;

		/// <summary>
		/// : this() zero-initializes every field before allocation, and the Persistent allocator
		/// keeps the memory until it is freed.
		/// </summary>
		public RaycastLoSData(int rays) : this()
		{
			commands.Allocate(rays, Allocator.Persistent);
			hits.Allocate(rays, Allocator.Persistent);
			vertices.Allocate(rays + 1, Allocator.Persistent);
			uv.Allocate(rays + 1, Allocator.Persistent);
		}
	}
}
