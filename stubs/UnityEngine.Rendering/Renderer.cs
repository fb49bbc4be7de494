// Stand-in for UnityEngine.Renderer (engine): material, sort order and property block held as set; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the drawing components; bounds come from what the subclass draws, placed by the transform.</summary>
    public abstract class Renderer : Component
    {
        Material m_SharedMaterial;
        int m_SortingOrder;
        [NonSerialized] bool m_Instanced;
        [NonSerialized] Dictionary<int, object> m_Block;

        public Material sharedMaterial { get { return m_SharedMaterial; } }

        /// <summary>This renderer's own copy of its material, made on first access.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_SharedMaterial != null) { m_SharedMaterial = new Material(m_SharedMaterial); m_Instanced = true; }
                return m_SharedMaterial;
            }
        }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 c = t.position + t.rotation * Vector3.Scale(local.center, s);
                Vector3 size = local.size;
                return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }

        internal virtual Bounds LocalBounds() { return new Bounds(); }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.m_Values.Clear();
            if (m_Block != null) foreach (KeyValuePair<int, object> p in m_Block) properties.m_Values[p.Key] = p.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = properties == null ? null : new Dictionary<int, object>(properties.m_Values);
        }
    }
}
