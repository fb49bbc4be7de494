// Stand-in for the system base classes of Unity.Entities (early entity system): ScriptBehaviourManager,
// ComponentSystemBase, ComponentSystem (PostUpdateCommands played back after OnUpdate) and JobComponentSystem.
using System;
using System.Collections.Generic;
using Unity.Jobs;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Base of the World's managers: created once (OnCreateManager), destroyed with the World (OnDestroyManager).</summary>
    public abstract class ScriptBehaviourManager
    {
        protected virtual void OnCreateManager(int capacity) { }
        protected virtual void OnDestroyManager() { }

        internal void CreateManager(int capacity) { OnCreateManager(capacity); }
        internal void DestroyManager() { OnDestroyManager(); }
    }

    /// <summary>
    /// A system of the World. Before each update its [Inject] groups are filled; a system whose groups (injected or
    /// from GetComponentGroup) all match no entity is not updated. OnStartRunning comes before the first update after
    /// such a pause.
    /// </summary>
    public abstract class ComponentSystemBase : ScriptBehaviourManager
    {
        internal World m_World;
        internal readonly List<ComponentGroup> m_Groups = new List<ComponentGroup>();
        internal readonly List<InjectedGroup> m_Injected = new List<InjectedGroup>();
        bool m_Running;

        public EntityManager EntityManager { get { return m_World != null ? m_World.EntityManager : null; } }

        protected virtual void OnStartRunning() { }

        protected ComponentGroup GetComponentGroup(params ComponentType[] componentTypes)
        {
            ComponentGroup group = new ComponentGroup(EntityManager, componentTypes);
            m_Groups.Add(group);
            return group;
        }

        /// <summary>Host entry (the World calls it at the system's phase): fills the groups and runs the update.</summary>
        public void Update()
        {
            if (m_World == null || m_World.m_Disposed) return;
            bool any = m_Injected.Count == 0 && m_Groups.Count == 0;
            try
            {
                foreach (InjectedGroup g in m_Injected)
                    if (g.Fill(this) > 0) any = true;
                if (!any)
                    foreach (ComponentGroup g in m_Groups)
                        if (!g.IsEmptyIgnoreFilter) { any = true; break; }
                if (!any) { m_Running = false; return; }
                if (!m_Running)
                {
                    m_Running = true;
                    OnStartRunning();
                }
                RunUpdate();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal abstract void RunUpdate();
    }

    /// <summary>A main-thread system; commands recorded in PostUpdateCommands are played back right after OnUpdate.</summary>
    public abstract class ComponentSystem : ComponentSystemBase
    {
        readonly EntityCommandBuffer.Data m_PostUpdateCommands = new EntityCommandBuffer.Data();

        protected EntityCommandBuffer PostUpdateCommands { get { return new EntityCommandBuffer(m_PostUpdateCommands); } }

        protected abstract void OnUpdate();

        internal override void RunUpdate()
        {
            try { OnUpdate(); }
            finally { m_PostUpdateCommands.Playback(EntityManager); }
        }
    }

    /// <summary>A system that schedules jobs; jobs run when scheduled, and the returned handle is completed.</summary>
    public abstract class JobComponentSystem : ComponentSystemBase
    {
        protected abstract JobHandle OnUpdate(JobHandle inputDeps);

        internal override void RunUpdate() { OnUpdate(new JobHandle()).Complete(); }
    }
}
