// Stand-in for UnityEngine.Coroutine and the yield instructions (engine): resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running routine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        float m_WaitStart;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        /// <summary>True when the current wait lets the routine go on in the given loop stage.</summary>
        internal bool Ready(EngineLoop.Stage stage)
        {
            object w = m_Wait;
            if (w is WaitForFixedUpdate) return stage == EngineLoop.Stage.Fixed;
            if (w is WaitForEndOfFrame) return stage == EngineLoop.Stage.EndOfFrame;
            if (stage != EngineLoop.Stage.Update) return false;
            if (w is WaitForSeconds s) return Time.time - m_WaitStart >= s.m_Seconds;
            if (w is CustomYieldInstruction c) return !c.keepWaiting;
            if (w is Coroutine co) return co.m_Done;
            // Any other yielded object resumes at the next Update, unlike Unity, which waits for a
            // yielded AsyncOperation to finish.
            return true;
        }

        /// <summary>Advances the routine until it yields something to wait for or ends.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Owner == null) { m_Done = true; return; }
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext())
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { m_Done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                m_WaitStart = Time.time;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
}
