// Stand-in for UnityEngine.Resources (engine): assets the host registered by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>Host entry: makes an asset loadable under <paramref name="path"/>.</summary>
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        /// <summary>The asset at the path (a prefab GameObject answers for any of its components), or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!s_Assets.TryGetValue(path, out Object o)) return null;
            if (o is T t) return t;
            return o is GameObject go ? (T)(object)go.GetComponentOf(typeof(T)) : null;
        }
    }
}
