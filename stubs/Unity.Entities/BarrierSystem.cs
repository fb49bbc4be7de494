// Stand-in for Unity.Entities.BarrierSystem and EndFrameBarrier (early entity system): command buffers handed out
// by a barrier are played back when the barrier updates.
using System.Collections.Generic;
using UnityEngine.Experimental.PlayerLoop;

namespace Unity.Entities
{
    /// <summary>Plays back, at its own update, every command buffer it created since its last update.</summary>
    public abstract class BarrierSystem : ComponentSystem
    {
        readonly List<EntityCommandBuffer.Data> m_Pending = new List<EntityCommandBuffer.Data>();

        public EntityCommandBuffer CreateCommandBuffer()
        {
            EntityCommandBuffer.Data data = new EntityCommandBuffer.Data();
            m_Pending.Add(data);
            return new EntityCommandBuffer(data);
        }

        protected sealed override void OnUpdate()
        {
            EntityCommandBuffer.Data[] list = m_Pending.ToArray();
            m_Pending.Clear();
            foreach (EntityCommandBuffer.Data data in list) data.Playback(EntityManager);
        }
    }

    /// <summary>The barrier at the very end of the frame (the World updates it last).</summary>
    [UpdateAfter(typeof(PostLateUpdate))]
    public class EndFrameBarrier : BarrierSystem { }
}
