// Stand-in for Unity.Entities.EntityCommandBuffer and its Concurrent form (early entity system): structural changes
// recorded now and played back later (after the system's update, or at a barrier's update).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>
    /// Records entity commands; copies share one recording. Entities made by CreateEntity are placeholders that the
    /// playback maps to the real new entities. A command that fails at playback is logged and skipped.
    /// </summary>
    public struct EntityCommandBuffer
    {
        internal sealed class Data
        {
            internal enum Op { Create, Destroy, Add, Set, Remove }

            internal struct Command
            {
                public Op op;
                public Entity entity;
                public Type type;
                public object value;
            }

            internal readonly List<Command> commands = new List<Command>();
            int m_Created;

            internal Entity Create()
            {
                m_Created++;
                commands.Add(new Command { op = Op.Create, entity = LastCreated });
                return LastCreated;
            }

            // The placeholder of the n-th entity this recording creates is Index -n, Version 0.
            internal Entity LastCreated
            {
                get
                {
                    if (m_Created == 0) throw new InvalidOperationException("AddComponent without an entity needs a CreateEntity first.");
                    return new Entity { Index = -m_Created, Version = 0 };
                }
            }

            internal void Add(Op op, Entity entity, Type type, object value)
            {
                commands.Add(new Command { op = op, entity = entity, type = type, value = value });
            }

            // Carries out the commands in order, then forgets them.
            internal void Playback(EntityManager manager)
            {
                Command[] list = commands.ToArray();
                commands.Clear();
                m_Created = 0;
                Dictionary<int, Entity> created = new Dictionary<int, Entity>();
                foreach (Command c in list)
                {
                    try
                    {
                        Entity e = c.entity;
                        if (c.op == Op.Create) { created[e.Index] = manager.CreateEntity(); continue; }
                        if (e.Index < 0 && e.Version == 0 && created.TryGetValue(e.Index, out Entity real)) e = real;
                        switch (c.op)
                        {
                            case Op.Destroy: manager.DestroyEntity(e); break;
                            case Op.Add: manager.AddBoxed(e, c.type, c.value); break;
                            case Op.Set: manager.SetBoxed(e, c.type, c.value); break;
                            case Op.Remove: manager.RemoveBoxed(e, c.type); break;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        Debug.LogError("EntityCommandBuffer playback, " + c.op + " " + (c.type != null ? c.type.Name : "") + ": " + ex.Message);
                    }
                }
            }
        }

        internal readonly Data m_Data;

        internal EntityCommandBuffer(Data data) { m_Data = data; }

        Data Commands
        {
            get
            {
                if (m_Data == null) throw new InvalidOperationException("The EntityCommandBuffer has not been created.");
                return m_Data;
            }
        }

        // Records a new entity; the result stands for it in later commands of this buffer.
        public Entity CreateEntity() { return Commands.Create(); }

        public void DestroyEntity(Entity entity) { Commands.Add(Data.Op.Destroy, entity, null, null); }

        public void AddComponent<T>(Entity entity, T component) where T : struct, IComponentData
        {
            Commands.Add(Data.Op.Add, entity, typeof(T), component);
        }

        // Adds the component to the entity created last by this buffer.
        public void AddComponent<T>(T component) where T : struct, IComponentData
        {
            Commands.Add(Data.Op.Add, Commands.LastCreated, typeof(T), component);
        }

        public void SetComponent<T>(Entity entity, T component) where T : struct, IComponentData
        {
            Commands.Add(Data.Op.Set, entity, typeof(T), component);
        }

        public void SetSharedComponent<T>(Entity entity, T component) where T : struct, ISharedComponentData
        {
            Commands.Add(Data.Op.Set, entity, typeof(T), component);
        }

        // Removes the component at playback; nothing happens if the entity exists without it.
        public void RemoveComponent<T>(Entity entity) { Commands.Add(Data.Op.Remove, entity, typeof(T), null); }

        public static implicit operator Concurrent(EntityCommandBuffer buffer) { return new Concurrent(buffer.m_Data); }

        /// <summary>The form jobs write to; it records into the same buffer.</summary>
        public struct Concurrent
        {
            readonly Data m_Data;

            internal Concurrent(Data data) { m_Data = data; }

            public Entity CreateEntity() { return new EntityCommandBuffer(m_Data).CreateEntity(); }

            public void AddComponent<T>(T component) where T : struct, IComponentData
            {
                new EntityCommandBuffer(m_Data).AddComponent(component);
            }
        }
    }
}
