// Stand-in for UnityEngine.Mesh (engine): vertex, uv and index arrays held as set, with their bounds.
using System;

namespace UnityEngine
{
    /// <summary>Geometry data; RecalculateBounds computes the box around the vertices.</summary>
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];
        internal Bounds m_Bounds;

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }

        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        public void RecalculateNormals() { }
    }
}
