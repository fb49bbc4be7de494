// Stand-in for UnityEngine.MaterialPropertyBlock (engine): per-renderer property overrides, held as set.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Property values a renderer applies over its material, keyed by Shader.PropertyToID.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
    }
}
