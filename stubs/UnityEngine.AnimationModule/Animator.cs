// Stand-in for UnityEngine.Animator (engine): plays a controller's states after Update and before LateUpdate:
// parameters and triggers, transitions, Play, clip events sent by name, StateMachineBehaviour callbacks.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.Experimental.PlayerLoop;

namespace UnityEngine
{
    /// <summary>Plays one layer of a controller: enters the default state when bound, takes trigger/condition and
    /// "Any State" transitions, advances the state's time by deltaTime * speed * the state's speed parameter, sends the clip's events
    /// whose time it passes, and at the end of a non-looping clip takes an exit-time transition or goes to the
    /// state's next state (default: the default state). Disabling it resets it, as the engine does by default.</summary>
    public class Animator : Behaviour
    {
        const double Eps = 1e-5;
        static readonly List<Animator> s_Live = new List<Animator>();
        static readonly Dictionary<string, int> s_Hashes = new Dictionary<string, int>();

        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;

        [NonSerialized] AnimatorController m_Ctrl;
        [NonSerialized] AnimatorState m_State;
        [NonSerialized] double m_Time;
        [NonSerialized] bool m_Bound, m_Entered, m_HasPlay;
        [NonSerialized] int m_BindVersion, m_StateVersion, m_PlayHash;
        [NonSerialized] float m_PlayTime;
        [NonSerialized] readonly Dictionary<int, double> m_Values = new Dictionary<int, double>();
        [NonSerialized] readonly Dictionary<int, AnimatorControllerParameterType> m_Kinds = new Dictionary<int, AnimatorControllerParameterType>();
        [NonSerialized] readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> m_Instances = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook() { EngineLoop.Phase += p => { if (p == typeof(PreLateUpdate)) UpdateAll(Time.deltaTime); }; }
#pragma warning restore CA2255

        /// <summary>CRC-32 of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            if (s_Hashes.TryGetValue(name, out int h)) return h;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
            }
            return s_Hashes[name] = (int)~crc;
        }

        /// <summary>Setting a different controller resets the parameters to its defaults and the state to its default state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { if (m_Bound && ReferenceEquals(value, m_Controller)) return; m_Controller = value; Bind(); }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        /// <summary>
        /// A name the controller lacks reads as 0 here, with no message; Unity logs a warning that
        /// the parameter does not exist.
        /// </summary>
        public float GetFloat(string name) { return (float)Value(StringToHash(name)); }
        public bool GetBool(string name) { return Value(StringToHash(name)) != 0; }
        /// <summary>
        /// A name the controller lacks is added here as a new parameter; Unity leaves the
        /// parameters unchanged and logs that the parameter does not exist.
        /// </summary>
        public void SetFloat(string name, float value) { Set(StringToHash(name), value, AnimatorControllerParameterType.Float); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), value, AnimatorControllerParameterType.Int); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value ? 1 : 0, AnimatorControllerParameterType.Bool); }
        public void SetTrigger(string name) { Set(StringToHash(name), 1, AnimatorControllerParameterType.Trigger); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id)
        {
            m_Values[id] = 0;
            if (!m_Kinds.ContainsKey(id)) m_Kinds[id] = AnimatorControllerParameterType.Trigger;
        }

        /// <summary>Goes to the state at the next animator update. Without a time, a state already playing is
        /// left as it is; with one, it is (re)entered at that normalized time. Hash 0: only sets the current state's time.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer argument is ignored, because this stub plays only one layer; Unity looks
            // for the state in the given layer.
            Play(StringToHash(stateName), layer, normalizedTime, stateName);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, layer, normalizedTime, null);
        }

        void Play(int hash, int layer, float normalizedTime, string name)
        {
            if (m_Ctrl == null) return;
            if (hash != 0 && m_Ctrl.FindState(hash) == null)
            {
                Debug.LogWarning("Animator.Play: state " + (name ?? hash.ToString()) + " not found on " + this.name);
                return;
            }
            m_HasPlay = true; m_PlayHash = hash; m_PlayTime = normalizedTime;
        }

        /// <summary>
        /// layerIndex is ignored here; Unity reports the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_State == null ? default(AnimatorStateInfo) : Info(m_State);
        }

        internal override void EngineSetEnabled(bool on) { if (!on) Bind(); }

        internal override void EngineAwake()
        {
            s_Live.Add(this);
            if (!m_Bound) Bind();
        }

        static void UpdateAll(float deltaTime)
        {
            s_Live.RemoveAll(a => a.m_Destroyed);
            foreach (Animator a in s_Live.ToArray())
            {
                if (a.isActiveAndEnabled) a.Tick(deltaTime * a.m_Speed);
            }
        }

        void Bind()
        {
            m_Bound = true;
            m_BindVersion++;
            m_Values.Clear(); m_Kinds.Clear();
            m_State = null; m_Entered = false; m_HasPlay = false; m_Time = 0;
            m_Ctrl = m_Controller == null ? null : m_Controller.Controller;
            if (m_Ctrl == null) return;
            foreach (AnimatorControllerParameter p in m_Ctrl.parameters)
            {
                int id = StringToHash(p.name);
                m_Values[id] = p.defaultValue; m_Kinds[id] = p.type;
            }
            foreach (KeyValuePair<string, StateMachineBehaviour> p in m_Ctrl.machineBehaviours) Instance(p.Value);
            m_State = Default();
        }

        AnimatorState Default() { return m_Ctrl.states.Count > 0 ? m_Ctrl.states[0] : null; }

        void Set(int id, double value, AnimatorControllerParameterType kind) { m_Values[id] = value; m_Kinds[id] = kind; }

        double Value(int id) { return m_Values.TryGetValue(id, out double v) ? v : 0; }

        bool Same(int bind, int state) { return bind == m_BindVersion && state == m_StateVersion; }

        void Tick(float dt)
        {
            if (m_Ctrl == null || m_State == null) return;
            if ((!m_Entered || m_HasPlay) && !ApplyPlay()) return;
            AnimatorTransition tr = Pick(false, 0, 0);
            if (tr != null && !Take(tr)) return;

            AnimatorState st = m_State;
            double len = Length(st), prev = m_Time;
            m_Time += dt * (st.speedParameter == null ? 1 : (m_Values.TryGetValue(StringToHash(st.speedParameter), out double k) ? k : 1));
            if (!FireEvents(st, prev, m_Time)) return;

            double pn = Norm(prev, len), n = Norm(m_Time, len);
            tr = Pick(true, pn, n);
            // Here a state that is neither looping nor hold, and has no exit transition, leaves
            // when its clip ends; in Unity such a state stays on its last frame while its
            // normalized time keeps rising past 1.
            if (tr != null) Take(tr);
            else if (!st.loop && !st.hold && n >= 1 - Eps)
                ChangeState((st.next != null ? m_Ctrl.FindState(st.next) : null) ?? Default(), 0);
        }

        bool ApplyPlay()
        {
            AnimatorState target = m_State;
            double time = 0;
            if (m_HasPlay)
            {
                m_HasPlay = false;
                if (m_PlayHash != 0) target = m_Ctrl.FindState(m_PlayHash) ?? m_State;
                bool noTime = float.IsNegativeInfinity(m_PlayTime);
                if (!noTime) time = m_PlayTime * Length(target);
                if (m_Entered && (m_PlayHash == 0 || (noTime && target == m_State)))
                {
                    if (!noTime) m_Time = time;
                    return true;
                }
            }
            return ChangeState(target, time);
        }

        AnimatorTransition Pick(bool exitPhase, double pn, double n)
        {
            foreach (AnimatorTransition t in m_Ctrl.anyStateTransitions)
                if ((t.canTransitionToSelf || t.destination != m_State.name) && Ready(t, exitPhase, pn, n)) return t;
            foreach (AnimatorTransition t in m_State.transitions)
                if (Ready(t, exitPhase, pn, n)) return t;
            return null;
        }

        bool Ready(AnimatorTransition t, bool exitPhase, double pn, double n)
        {
            if ((t.exitTime >= 0) != exitPhase) return false;
            if (exitPhase)
            {
                if (!m_State.loop) { if (n < t.exitTime - Eps) return false; }
                else if (n < t.exitTime - Eps || Math.Floor(n - t.exitTime + Eps) <= Math.Floor(pn - t.exitTime + Eps)) return false;
            }
            foreach (AnimatorCondition c in t.conditions)
            {
                double v = Value(StringToHash(c.parameter));
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = v != 0; break;
                    case AnimatorConditionMode.IfNot: ok = v == 0; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    default: ok = v < c.threshold; break;
                }
                if (!ok) return false;
            }
            return m_Ctrl.FindState(t.destination) != null;
        }

        /// <summary>Consumes the triggers the transition tested and enters its destination.</summary>
        bool Take(AnimatorTransition t)
        {
            foreach (AnimatorCondition c in t.conditions)
            {
                int id = StringToHash(c.parameter);
                if (m_Kinds.TryGetValue(id, out AnimatorControllerParameterType kind) && kind == AnimatorControllerParameterType.Trigger) m_Values[id] = 0;
            }
            // The destination is entered at once; Unity blends over the transition's duration and
            // reports the source as the current state until the blend ends.
            return ChangeState(m_Ctrl.FindState(t.destination), 0);
        }

        /// <summary>Exits the playing state (and its sub-state machine if it changes), enters the new one (and its
        /// sub-state machine) and sends its events at time 0. False if a callback rebound, moved or disabled the animator.</summary>
        bool ChangeState(AnimatorState to, double time)
        {
            int bind = m_BindVersion, sv = m_StateVersion;
            AnimatorState from = m_Entered ? m_State : null;
            if (from != null)
            {
                CallExit(from);
                if (!Same(bind, sv)) return false;
                if (from.subMachine != null && from.subMachine != to.subMachine)
                {
                    CallMachine(from.subMachine, false);
                    if (!Same(bind, sv)) return false;
                }
            }
            // OnStateEnter and OnStateUpdate are never sent to StateMachineBehaviours here; Unity
            // sends both to the behaviours of the state that is playing.
            m_State = to; m_Time = time; m_Entered = true;
            sv = ++m_StateVersion;
            if (to.subMachine != null && (from == null || from.subMachine != to.subMachine))
            {
                CallMachine(to.subMachine, true);
                if (!Same(bind, sv)) return false;
            }
            AnimationClip clip = m_Controller.Resolve(to.clip);
            return time > Eps || clip == null || FireRange(clip, -1, 0, bind, sv);
        }

        double Length(AnimatorState s)
        {
            AnimationClip clip = m_Controller.Resolve(s.clip);
            return clip == null ? 1 : clip.length;
        }

        static double Norm(double t, double len) { return len > 0 ? t / len : 1; }

        /// <summary>Sends the events of the state's clip whose time lies in (prev, cur], per loop for a looping state.</summary>
        bool FireEvents(AnimatorState st, double prev, double cur)
        {
            AnimationClip clip = m_Controller.Resolve(st.clip);
            if (clip == null || clip.EventList.Count == 0) return true;
            double len = clip.length;
            int bind = m_BindVersion, sv = m_StateVersion;
            if (!st.loop || len <= 0) return FireRange(clip, prev, cur, bind, sv);
            long c0 = (long)Math.Floor(prev / len), c1 = (long)Math.Floor(cur / len);
            if (c1 - c0 > 100) c0 = c1 - 100;
            for (long c = c0; c <= c1; c++)
                if (!FireRange(clip, c == c0 ? prev - c * len : -1, Math.Min(cur - c * len, len), bind, sv)) return false;
            return true;
        }

        bool FireRange(AnimationClip clip, double a, double b, int bind, int sv)
        {
            foreach (AnimationEvent e in clip.EventList.ToArray())
                if (e.time > a + Eps && e.time <= b + Eps)
                {
                    AnimationEventSender.Send(gameObject, e);
                    if (!Same(bind, sv)) return false;
                }
            return true;
        }

        AnimatorStateInfo Info(AnimatorState s)
        {
            double len = Length(s);
            return new AnimatorStateInfo(s.name, s.FullPath, (float)(len > 0 ? m_Time / len : 0));
        }

        StateMachineBehaviour Instance(StateMachineBehaviour asset)
        {
            if (asset == null) return null;
            if (!m_Instances.TryGetValue(asset, out StateMachineBehaviour b)) m_Instances[asset] = b = Instantiate(asset);
            return b;
        }

        /// <summary>OnStateExit to the layer's behaviours, then to the state's sub-state machine's.</summary>
        void CallExit(AnimatorState s)
        {
            List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
            foreach (KeyValuePair<string, StateMachineBehaviour> p in m_Ctrl.machineBehaviours) if (p.Key == null) list.Add(p.Value);
            if (s.subMachine != null) foreach (KeyValuePair<string, StateMachineBehaviour> p in m_Ctrl.machineBehaviours) if (p.Key == s.subMachine) list.Add(p.Value);
            if (list.Count == 0) return;
            int bind = m_BindVersion;
            AnimatorStateInfo info = Info(s);
            foreach (StateMachineBehaviour asset in list)
            {
                StateMachineBehaviour b = Instance(asset);
                if (b == null) continue;
                try { b.OnStateExit(this, info, 0); }
                catch (Exception ex) { Debug.LogException(ex); }
                if (bind != m_BindVersion) return;
            }
        }

        void CallMachine(string subMachine, bool enter)
        {
            int bind = m_BindVersion, hash = StringToHash("Base Layer." + subMachine);
            foreach (KeyValuePair<string, StateMachineBehaviour> p in m_Ctrl.machineBehaviours.ToArray())
            {
                if (p.Key != subMachine) continue;
                StateMachineBehaviour b = Instance(p.Value);
                if (b == null) continue;
                try { if (enter) b.OnStateMachineEnter(this, hash); else b.OnStateMachineExit(this, hash); }
                catch (Exception ex) { Debug.LogException(ex); }
                if (bind != m_BindVersion) return;
            }
        }
    }
}
