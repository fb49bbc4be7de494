using System;
using Unity.Entities;
using UnityEngine;
using UnityEngine.Rendering;

namespace ElroMex
{
    /// <summary>
    /// Mesh and material drawn, instanced, at every entity holding this value.
    /// </summary>
    [Serializable]
    public struct EntityInstanceRenderer : ISharedComponentData
    {
        public Mesh mesh;
        public int subMesh;
        public Material material;
        public ShadowCastingMode castShadows;
        public bool receiveShadows;
    }
}
