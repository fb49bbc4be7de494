// Stand-in for UnityEngine.RuntimeAnimatorController and AnimatorOverrideController (engine): the controller
// asset an Animator plays, and a controller that plays another one's states with some clips replaced.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A controller an Animator can play: an <see cref="AnimatorController"/> or an override of one.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
        internal virtual AnimatorController Controller { get { return null; } }
        /// <summary>The clip played for a state whose authored clip is <paramref name="original"/>.</summary>
        internal virtual AnimationClip Resolve(AnimationClip original) { return original; }
    }

    /// <summary>Plays the states of a base controller with clips replaced by original clip name. Built on
    /// another override controller it overrides that one's base controller, starting with no overrides.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            m_Controller = controller is AnimatorOverrideController o ? o.m_Controller : controller;
        }

        /// <summary>Number of distinct clips of the base controller.</summary>
        public int overridesCount { get { return Originals().Count; } }

        /// <summary>By original clip name: the replacement if set, else the original (null if no clip has that name).
        /// Setting null removes the replacement.</summary>
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip o = Original(name);
                return o == null ? null : Resolve(o);
            }
            set
            {
                AnimationClip o = Original(name);
                if (o == null) return;
                if (value == null) m_Overrides.Remove(o); else m_Overrides[o] = value;
            }
        }

        /// <summary>Fills (original, replacement or null) for every clip of the base controller.</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip o in Originals())
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(o, m_Overrides.TryGetValue(o, out AnimationClip r) ? r : null));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            List<AnimationClip> originals = Originals();
            foreach (KeyValuePair<AnimationClip, AnimationClip> p in overrides)
            {
                if (p.Key == null || !originals.Contains(p.Key)) continue;
                if (p.Value == null) m_Overrides.Remove(p.Key); else m_Overrides[p.Key] = p.Value;
            }
        }

        internal override AnimatorController Controller { get { return m_Controller == null ? null : m_Controller.Controller; } }

        internal override AnimationClip Resolve(AnimationClip original)
        {
            return original != null && m_Overrides.TryGetValue(original, out AnimationClip r) ? r : original;
        }

        List<AnimationClip> Originals() { AnimatorController c = Controller; return c == null ? new List<AnimationClip>() : c.Clips(); }

        AnimationClip Original(string name) { return Originals().Find(c => c.name == name); }
    }
}
