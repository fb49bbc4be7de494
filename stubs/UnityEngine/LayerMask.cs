// Stand-in for UnityEngine.LayerMask (engine): layer names from the host's project settings.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>Host setting: the name of each of the 32 layers.</summary>
        public static readonly string[] LayerNames = new string[32];
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < LayerNames.Length; i++) if (LayerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
