// Stand-in for UnityEngine.RaycastCommand (engine 3D physics jobs): a batched 3D ray; the batch runs at once and, with no 3D colliders, every result is no hit.
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    /// <summary>One 3D ray of a batch (blittable).</summary>
    public struct RaycastCommand
    {
        Vector3 m_Direction;
        float m_Distance;

        /// <summary>Origin, layer mask and hit count are not kept: nothing is hit.</summary>
        public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = -5, int maxHits = 1)
        {
            m_Direction = direction;
            m_Distance = distance;
        }

        public Vector3 direction { get { return m_Direction; } set { m_Direction = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        /// <summary>Runs the batch now: every result becomes the empty hit (distance 0).</summary>
        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default(JobHandle))
        {
            dependsOn.Complete();
            for (int i = 0; i < results.Length; i++) results[i] = default(RaycastHit);
            return default(JobHandle);
        }
    }
}
