// Stand-in for UnityEngine.Shader (engine): a named placeholder; property names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader known only by name; Find returns the same object for the same name.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }
}
