// Stand-in for UnityEngine.AnimatorStateInfo (engine): a snapshot of the state an Animator layer is playing.
namespace UnityEngine
{
    /// <summary>Which state is playing and how far into it.</summary>
    public struct AnimatorStateInfo
    {
        readonly string m_Name, m_FullPath;
        readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, string fullPath, float normalizedTime)
        {
            m_Name = name; m_FullPath = fullPath; m_NormalizedTime = normalizedTime;
        }

        /// <summary>True for the state's name or its full path ("Base Layer.[SubMachine.]Name").</summary>
        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == m_FullPath); }
        public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
        /// <summary>Time in the state divided by the clip length; the integer part counts loops.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }
    }
}
