// Stand-in for the default World of Unity.Entities (early entity system; host side): made by the loop before scene 0,
// it creates every non-abstract system found in the loaded assemblies that use the stand-ins, resolves [Inject], and
// updates each system at its player-loop phase every frame (EngineLoop.Phase), ordered by UpdateBefore/UpdateAfter.
//
// Phases: [UpdateAfter(P)] puts a system in phase P. Each phase hook of the loop comes after that phase's scripts, so
// [UpdateBefore(P)] runs the system first in P's hook. Other systems go to Update, or later if they must come after a
// system of a later phase. Inside a phase the order is topological, ties by name; EndFrameBarrier is last of all.
// Position of entities linked to GameObjects is copied from their transforms before each phase's systems run.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;

namespace Unity.Entities
{
    /// <summary>Host entry: the entity world, its EntityManager and its systems in update order.</summary>
    public sealed class World
    {
        static readonly Type[] s_Phases = { typeof(Initialization), typeof(FixedUpdate), typeof(Update), typeof(PreLateUpdate), typeof(PostLateUpdate) };
        const int DefaultPhase = 2;

        static World s_Active;

        readonly EntityManager m_EntityManager = new EntityManager();
        readonly Dictionary<Type, ComponentSystemBase> m_Systems = new Dictionary<Type, ComponentSystemBase>();
        readonly List<ComponentSystemBase>[] m_PhaseOrder = new List<ComponentSystemBase>[s_Phases.Length];
        readonly List<ComponentSystemBase> m_Order = new List<ComponentSystemBase>();
        internal bool m_Disposed;

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.BeforeFirstScene += () => Initialize();
            EngineLoop.Phase += phase => { if (PhaseIndex(phase, out int index)) Active.RunPhase(index); };
        }
#pragma warning restore CA2255

        /// <summary>The world the loop updates; made on first use if the loop has not made one.</summary>
        public static World Active
        {
            get
            {
                if (s_Active == null || s_Active.m_Disposed) Make(FindSystemTypes());
                return s_Active;
            }
        }

        /// <summary>Host entry: replaces the active world by a new one holding the systems of the given assemblies
        /// (all loaded assemblies that use the stand-ins when none are given).</summary>
        public static World Initialize(params Assembly[] gameAssemblies)
        {
            DisposeAllWorlds();
            return Make(gameAssemblies == null || gameAssemblies.Length == 0 ? FindSystemTypes() : FindSystemTypes(gameAssemblies));
        }

        /// <summary>Host entry: destroys the active world (OnDestroyManager of each system, all entities); the next use makes a new one.</summary>
        public static void DisposeAllWorlds()
        {
            if (s_Active != null) s_Active.Dispose();
            s_Active = null;
        }

        public EntityManager EntityManager { get { return m_EntityManager; } }

        World(List<Type> systemTypes)
        {
            systemTypes.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
            foreach (Type t in systemTypes)
            {
                ComponentSystemBase s = (ComponentSystemBase)Activator.CreateInstance(t, true);
                s.m_World = this;
                m_Systems.Add(t, s);
            }
            foreach (Type t in systemTypes) Inject(m_Systems[t]);
            Order(systemTypes);
        }

        // The new world is active before its systems' OnCreateManager run.
        static World Make(List<Type> systemTypes)
        {
            World world = new World(systemTypes);
            s_Active = world;
            foreach (ComponentSystemBase s in world.m_Order)
            {
                try { s.CreateManager(0); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return world;
        }

        void Inject(ComponentSystemBase system)
        {
            for (Type t = system.GetType(); t != null && t != typeof(ComponentSystemBase); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(InjectAttribute), false)) continue;
                    if (typeof(ComponentSystemBase).IsAssignableFrom(f.FieldType))
                    {
                        if (m_Systems.TryGetValue(f.FieldType, out ComponentSystemBase other)) f.SetValue(system, other);
                        else Debug.LogWarning("[Inject] " + t.Name + "." + f.Name + ": no system " + f.FieldType.Name + " in the world.");
                        continue;
                    }
                    InjectedGroup g = InjectedGroup.TryCreate(f, m_EntityManager);
                    if (g == null) { Debug.LogWarning("[Inject] " + t.Name + "." + f.Name + " is not filled."); continue; }
                    system.m_Injected.Add(g);
                }
        }

        void Order(List<Type> types)
        {
            int n = types.Count;
            Dictionary<Type, int> id = new Dictionary<Type, int>();
            for (int i = 0; i < n; i++) id[types[i]] = i;
            int[] phase = new int[n], slot = new int[n];
            bool[] fixedPhase = new bool[n];
            List<KeyValuePair<int, int>> edges = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < n; i++)
            {
                int p = -1;
                slot[i] = types[i] == typeof(EndFrameBarrier) ? 2 : 1;
                foreach (UpdateAfterAttribute a in types[i].GetCustomAttributes(typeof(UpdateAfterAttribute), true))
                {
                    if (PhaseIndex(a.m_Type, out int pa)) p = Math.Max(p, pa);
                    else if (a.m_Type != null && id.TryGetValue(a.m_Type, out int j)) edges.Add(new KeyValuePair<int, int>(j, i));
                }
                foreach (UpdateBeforeAttribute b in types[i].GetCustomAttributes(typeof(UpdateBeforeAttribute), true))
                {
                    if (PhaseIndex(b.m_Type, out int pb)) { p = p < 0 ? pb : Math.Min(p, pb); slot[i] = 0; }
                    else if (b.m_Type != null && id.TryGetValue(b.m_Type, out int j)) edges.Add(new KeyValuePair<int, int>(i, j));
                }
                fixedPhase[i] = p >= 0;
                phase[i] = p >= 0 ? p : DefaultPhase;
            }
            // A system after another one cannot run in an earlier phase.
            for (int pass = 0; pass <= n; pass++)
            {
                bool changed = false;
                foreach (KeyValuePair<int, int> e in edges)
                {
                    if (phase[e.Value] >= phase[e.Key]) continue;
                    if (!fixedPhase[e.Value]) { phase[e.Value] = phase[e.Key]; changed = true; }
                    else if (!fixedPhase[e.Key]) { phase[e.Key] = phase[e.Value]; changed = true; }
                }
                if (!changed) break;
            }
            for (int p = 0; p < s_Phases.Length; p++)
            {
                List<int> members = new List<int>();
                for (int i = 0; i < n; i++) if (phase[i] == p) members.Add(i);
                Dictionary<int, int> incoming = new Dictionary<int, int>();
                foreach (int i in members) incoming[i] = 0;
                foreach (KeyValuePair<int, int> e in edges)
                    if (phase[e.Key] == p && phase[e.Value] == p) incoming[e.Value]++;
                List<ComponentSystemBase> list = new List<ComponentSystemBase>();
                while (members.Count > 0)
                {
                    int best = -1;
                    foreach (int i in members)
                        if (incoming[i] == 0 && (best < 0 || Before(i, best, slot, types))) best = i;
                    if (best < 0)
                    {
                        best = members[0];
                        foreach (int i in members) if (Before(i, best, slot, types)) best = i;
                        Debug.LogWarning("UpdateBefore/UpdateAfter cycle around " + types[best].Name);
                    }
                    members.Remove(best);
                    foreach (KeyValuePair<int, int> e in edges)
                        if (e.Key == best && incoming.ContainsKey(e.Value)) incoming[e.Value]--;
                    list.Add(m_Systems[types[best]]);
                }
                m_PhaseOrder[p] = list;
                m_Order.AddRange(list);
            }
        }

        static bool Before(int a, int b, int[] slot, List<Type> types)
        {
            if (slot[a] != slot[b]) return slot[a] < slot[b];
            return string.CompareOrdinal(types[a].FullName, types[b].FullName) < 0;
        }

        static bool PhaseIndex(Type marker, out int index)
        {
            for (Type t = marker; t != null; t = t.DeclaringType)
                for (int i = 0; i < s_Phases.Length; i++)
                    if (t == s_Phases[i]) { index = i; return true; }
            index = -1;
            return false;
        }

        void RunPhase(int index)
        {
            m_EntityManager.SyncPositions();
            foreach (ComponentSystemBase s in m_PhaseOrder[index])
            {
                if (m_Disposed) return;
                s.Update();
            }
        }

        void Dispose()
        {
            if (m_Disposed) return;
            foreach (ComponentSystemBase s in m_Order)
            {
                try { s.DestroyManager(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            m_Disposed = true;
            m_EntityManager.Clear();
        }

        static List<Type> FindSystemTypes()
        {
            List<Assembly> list = new List<Assembly>();
            string stubs = typeof(World).Assembly.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || a == typeof(World).Assembly) continue;
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                    if (r.Name == stubs) { list.Add(a); break; }
            }
            return FindSystemTypes(list.ToArray());
        }

        // The systems of the given assemblies, plus the stand-ins' own barriers.
        static List<Type> FindSystemTypes(Assembly[] assemblies)
        {
            List<Type> result = new List<Type>();
            List<Assembly> all = new List<Assembly>(assemblies);
            if (!all.Contains(typeof(World).Assembly)) all.Add(typeof(World).Assembly);
            foreach (Assembly a in all)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && !t.IsAbstract && !t.ContainsGenericParameters && typeof(ComponentSystemBase).IsAssignableFrom(t) && !result.Contains(t))
                        result.Add(t);
            }
            return result;
        }
    }
}
