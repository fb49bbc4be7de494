// Stand-in for the engine's animation event dispatch: a clip event calls the named method on every
// MonoBehaviour of the Animator's GameObject, with the event's parameter where the method takes one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Picks, per receiver, the overload that fits the event: AnimationEvent first, then an Object
    /// parameter matching objectReferenceParameter, then float/int/enum (preferring a non-zero
    /// parameter), then an Object parameter when none is set, then no parameter.</summary>
    static class AnimationEventSender
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static void Send(GameObject go, AnimationEvent e)
        {
            if (string.IsNullOrEmpty(e.functionName)) return;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Send(mb, e);
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on " + go.name + " has no receiver");
        }

        static bool Send(MonoBehaviour target, AnimationEvent e)
        {
            MethodInfo best = null;
            object arg = null;
            int bestRank = int.MaxValue;
            foreach (MethodInfo m in Methods(target.GetType(), e.functionName))
            {
                ParameterInfo[] ps = m.GetParameters();
                int rank;
                object a = null;
                if (ps.Length == 0) rank = 8;
                else
                {
                    Type t = ps[0].ParameterType;
                    Object obj = e.objectReferenceParameter;
                    if (t == typeof(AnimationEvent)) { rank = 0; a = e; }
                    else if (typeof(Object).IsAssignableFrom(t))
                    {
                        if (obj != null) { if (!t.IsInstanceOfType(obj)) continue; rank = 1; a = obj; }
                        else rank = 7;
                    }
                    else if (t == typeof(float)) { rank = e.floatParameter != 0 ? 3 : 5; a = e.floatParameter; }
                    else if (t == typeof(int)) { rank = e.intParameter != 0 ? 3 : 5; a = e.intParameter; }
                    else if (t.IsEnum) { rank = e.intParameter != 0 ? 4 : 6; a = Enum.ToObject(t, e.intParameter); }
                    else continue;
                }
                if (rank < bestRank) { bestRank = rank; best = m; arg = a; }
            }
            if (best == null) return false;
            try
            {
                object r = best.Invoke(target, best.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !list.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            return s_Methods[(type, name)] = list.ToArray();
        }
    }
}
