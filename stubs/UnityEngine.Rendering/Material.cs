// Stand-in for UnityEngine.Material (engine): holds shader properties and keywords; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader with property values, keyed by Shader.PropertyToID.</summary>
    public class Material : Object
    {
        Shader m_Shader;
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }

        internal Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name + " (Instance)";
            foreach (KeyValuePair<int, object> p in source.m_Values) m_Values[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        public float GetFloat(int nameID) { return m_Values.TryGetValue(nameID, out object v) && v is float f ? f : 0f; }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
        /// <summary>
        /// The offset is kept under its own property ID, separate from any vector set for the
        /// texture's _ST property, unlike Unity, which stores a texture offset in the zw components
        /// of that _ST vector.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) { m_Values[Shader.PropertyToID(name + "_ST.offset")] = value; }
    }
}
