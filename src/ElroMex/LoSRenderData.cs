using System;
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    /// <summary>
    /// Where the vision cone mesh is drawn; the mesh is made on the first update.
    /// </summary>
    [Serializable]
    public struct LoSRenderData : ISharedComponentData
    {
        public Mesh mesh;
        public MeshFilter filter;
        public MeshRenderer renderer;
    }
}
