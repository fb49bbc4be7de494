// Stand-in for the engine's player loop (host side): runs frames, sends the lifecycle messages in the
// engine's order, resumes coroutines and Invokes, and lets the other stand-ins run at their phase.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Experimental.PlayerLoop;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host entry points: <see cref="Start"/> once, then <see cref="RunFrame"/> per frame.</summary>
    public static class EngineLoop
    {
        internal enum Stage { Fixed, Update, EndOfFrame }
        internal struct PendingInvoke { public MonoBehaviour owner; public string method; public float time; }

        internal static readonly List<Component> s_PendingAwake = new List<Component>();
        internal static readonly List<Object> s_ToDestroy = new List<Object>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        internal static int s_Defer;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Other stand-ins (entities, physics, animation) run here at each phase of the frame.</summary>
        public static event Action<Type> Phase;
        /// <summary>Runs once after the [RuntimeInitializeOnLoadMethod] methods and before scene 0.</summary>
        public static event Action BeforeFirstScene;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Host entry: the live GameObjects, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return GameObject.s_All.ToArray(); } }

        /// <summary>Host entry: destroys every live object and clears pending work (between test runs).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.transform.m_Parent == null) DestroyNow(go);
            s_PendingAwake.Clear(); s_ToDestroy.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingStart.Clear();
            QuitRequested = false;
        }

        /// <summary>Calls the game's BeforeSceneLoad methods, then loads scene 0.</summary>
        public static void Start(Assembly game)
        {
            // The attribute's loadType is dropped, so every marked static method runs here before
            // scene 0, AfterSceneLoad ones included, unlike Unity, which runs AfterSceneLoad
            // methods after the first scene has loaded.
            foreach (Type t in game.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) m.Invoke(null, null);
            BeforeFirstScene?.Invoke();
            SceneManager.LoadNow(0);
        }

        /// <summary>One frame: fixed steps, Update, LateUpdate, end of frame, destruction, scene loads.</summary>
        public static void RunFrame()
        {
            Time.BeginFrame();
            Phase?.Invoke(typeof(Initialization));
            while (Time.TakeFixedStep())
            {
                Time.s_InFixed = true;
                RunStarts();
                Broadcast("FixedUpdate");
                Phase?.Invoke(typeof(FixedUpdate));
                Resume(Stage.Fixed);
                Time.s_InFixed = false;
            }
            RunStarts();
            Broadcast("Update");
            // Scripts created during Update start here, as the engine's delayed Start calls do after the Update
            // scripts (ScriptRunDelayedDynamicFrameRate), before the Update phase's systems and LateUpdate.
            RunStarts();
            RunInvokes();
            Resume(Stage.Update);
            Phase?.Invoke(typeof(Update));
            Phase?.Invoke(typeof(PreLateUpdate));
            Broadcast("LateUpdate");
            Phase?.Invoke(typeof(PostLateUpdate));
            Resume(Stage.EndOfFrame);
            DestroyPending();
            Input.EndFrame();
            SceneManager.LoadPending();
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb == null || mb.m_Started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Call(mb, "Start", null, false);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy)
                        Call(mb, message, null, false);
            }
        }

        static void RunInvokes()
        {
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                PendingInvoke p = s_Invokes[i];
                if (p.owner == null) { s_Invokes.RemoveAt(i--); continue; }
                if (Time.time < p.time) continue;
                s_Invokes.RemoveAt(i--);
                Call(p.owner, p.method, null, false);
            }
        }

        static void Resume(Stage stage)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (co.Ready(stage)) co.Step();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Sends Awake and OnEnable to components created since the last flush (after fields are set).</summary>
        internal static void FlushAwake()
        {
            if (s_Defer > 0) return;
            while (s_PendingAwake.Count > 0)
            {
                Component[] list = s_PendingAwake.ToArray();
                s_PendingAwake.Clear();
                foreach (Component c in list) Awaken(c);
            }
        }

        static void Awaken(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed || !c.gameObject.activeInHierarchy) return;
            c.m_Awoken = true;
            c.EngineAwake();
            if (c is MonoBehaviour mb) Call(mb, "Awake", null, false);
            if (c is Behaviour b && b.m_Enabled && c.gameObject.activeInHierarchy && !c.m_Destroyed) SetEnabledState(b, true);
        }

        internal static void SetEnabledState(Behaviour b, bool on)
        {
            if (b.m_EnabledCalled == on) return;
            b.m_EnabledCalled = on;
            b.EngineSetEnabled(on);
            if (!(b is MonoBehaviour mb)) return;
            Call(mb, on ? "OnEnable" : "OnDisable", null, false);
            if (on && !mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
        }

        /// <summary>A GameObject became active or inactive in the hierarchy: wake, enable or disable its tree.</summary>
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active)
                {
                    if (!c.m_Awoken) Awaken(c);
                    else if (c is Behaviour b && b.m_Enabled) SetEnabledState(b, true);
                }
                else if (c is Behaviour b && c.m_Awoken) SetEnabledState(b, false);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActivationChanged(child.gameObject, active);
        }

        static void DestroyPending()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object[] list = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                Transform t = go.transform;
                foreach (Transform child in t.m_Children.ToArray()) DestroyNow(child.gameObject);
                for (int i = go.m_Components.Count - 1; i > 0; i--) DestroyNow(go.m_Components[i]);
                go.m_Destroyed = t.m_Destroyed = true;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                GameObject.s_All.Remove(go);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is Behaviour b && b.m_EnabledCalled) SetEnabledState(b, false);
                if (c.m_Awoken && c is MonoBehaviour mb) Call(mb, "OnDestroy", null, false);
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        /// <summary>Calls a message method by name (any access level, base classes included).</summary>
        internal static bool Call(object target, string name, object arg, bool hasArg)
        {
            Type type = target.GetType();
            if (!s_Methods.TryGetValue((type, name), out MethodInfo[] methods))
            {
                List<MethodInfo> found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition())) found.Add(m);
                methods = found.ToArray();
                s_Methods[(type, name)] = methods;
            }
            if (hasArg)
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { Invoke(m, target, new[] { arg }); return true; }
                }
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) { Invoke(m, target, null); return true; }
            return false;
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                object r = m.Invoke(target, args);
                // Every message method that returns an IEnumerator is started as a coroutine,
                // Update included, unlike Unity, which reports an error for a coroutine Update and
                // does not run it.
                if (r is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
