// Stand-in for Unity.Transforms.TransformMatrix (early entity transforms): a 4x4 matrix laid out as Matrix4x4, so
// arrays of it can be copied into Matrix4x4 arrays.
using Unity.Entities;
using UnityEngine;

namespace Unity.Transforms
{
    /// <summary>Local-to-world matrix of an entity (64 bytes, Matrix4x4 layout).</summary>
    public struct TransformMatrix : IComponentData
    {
        public Matrix4x4 Value;
    }
}
