/*
 * ECS component that holds a platform id and a tile id for each entity; the constructor copies
 * both arguments unchanged.
 */
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    // Used for spatial queries
    public struct LocationData : IComponentData
    {
        public int platformId;
        public int tileId;

        public LocationData(int PlatformID, int TileID)
        {
            platformId = PlatformID;
            tileId = TileID;
        }
    }
}
