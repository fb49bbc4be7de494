// Stand-in for the editor-authored animator controller asset (host side, in the editor's
// UnityEditor.Animations namespace in the engine): a table of states, transitions and parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4 }

    /// <summary>Host-authored controller: one layer of states (optionally grouped into named sub-state machines),
    /// "Any State" and per-state transitions, declared parameters; the first state is the default state.</summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorTransition> anyStateTransitions = new List<AnimatorTransition>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        /// <summary>Behaviours of a sub-state machine (null name: the whole layer): they get the state callbacks of
        /// every state inside it, and OnStateMachineEnter/Exit when the playing state moves into or out of it.</summary>
        public List<KeyValuePair<string, StateMachineBehaviour>> machineBehaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();

        public AnimatorController(string name) { this.name = name; }

        public AnimatorState AddState(string name, AnimationClip clip, bool loop = false, string subMachine = null)
        {
            AnimatorState s = new AnimatorState { name = name, clip = clip, loop = loop, subMachine = subMachine, controller = this };
            states.Add(s);
            return s;
        }

        public AnimatorController AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            AnimatorControllerParameter p = parameters.Find(x => x.name == name);
            if (p == null) parameters.Add(p = new AnimatorControllerParameter { name = name });
            p.type = type;
            p.defaultValue = defaultValue;
            return this;
        }

        /// <summary>A transition from any state to <paramref name="to"/>, taken when the trigger (if any) is set.</summary>
        public AnimatorTransition AddAnyStateTransition(string to, string trigger = null)
        {
            AnimatorTransition t = new AnimatorTransition(this, to, trigger);
            anyStateTransitions.Add(t);
            return t;
        }

        public void AddStateMachineBehaviour(string subMachine, StateMachineBehaviour behaviour)
        {
            machineBehaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(subMachine, behaviour));
        }

        public AnimatorState FindState(string name) { return states.Find(s => s.name == name); }

        internal AnimatorState FindState(int hash)
        {
            foreach (AnimatorState s in states)
                if (Animator.StringToHash(s.name) == hash || Animator.StringToHash(s.FullPath) == hash) return s;
            return null;
        }

        internal override AnimatorController Controller { get { return this; } }

        /// <summary>The distinct clips of the states, in state order.</summary>
        internal List<AnimationClip> Clips()
        {
            List<AnimationClip> list = new List<AnimationClip>();
            foreach (AnimatorState s in states)
                if (s.clip != null && !list.Contains(s.clip)) list.Add(s.clip);
            return list;
        }
    }

    /// <summary>A declared parameter and the value it takes when the controller is bound.</summary>
    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultValue;
    }

    /// <summary>A state: its clip, looping or not, an optional float parameter as playback speed, its
    /// sub-state machine, outgoing transitions, and where a non-looping clip goes when it ends.</summary>
    public class AnimatorState
    {
        public string name;
        public AnimationClip clip;
        public bool loop;
        /// <summary>Float parameter giving the playback speed (undeclared and unset: 1).</summary>
        public string speedParameter;
        public string subMachine;
        /// <summary>State entered when the non-looping clip ends (null: the default state).</summary>
        public string next;
        /// <summary>A non-looping clip holds its last frame at the end instead of leaving the state.</summary>
        public bool hold;
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        internal AnimatorController controller;

        internal string FullPath { get { return subMachine == null ? "Base Layer." + name : "Base Layer." + subMachine + "." + name; } }

        /// <summary>A transition from this state to <paramref name="to"/>, taken when the trigger (if any) is set.</summary>
        public AnimatorTransition AddTransition(string to, string trigger = null)
        {
            AnimatorTransition t = new AnimatorTransition(controller, to, trigger);
            transitions.Add(t);
            return t;
        }

        public AnimatorState Next(string state) { next = state; return this; }
    }

    /// <summary>A condition on a parameter.</summary>
    public class AnimatorCondition
    {
        public string parameter;
        public AnimatorConditionMode mode;
        public float threshold;
    }

    /// <summary>An instant transition to a state when all conditions hold; with an exit time it is only taken once
    /// the source state's normalized time reaches it (each loop, for a looping state).</summary>
    public class AnimatorTransition
    {
        public string destination;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();
        /// <summary>Normalized exit time; negative: none (the conditions alone decide).</summary>
        public float exitTime = -1f;
        /// <summary>For "Any State" transitions: whether the playing state may re-enter itself.</summary>
        public bool canTransitionToSelf = true;
        internal AnimatorTransition(AnimatorController controller, string to, string trigger)
        {
            destination = to;
            if (trigger == null) return;
            When(trigger, AnimatorConditionMode.If);
            if (controller != null && !controller.parameters.Exists(p => p.name == trigger)) controller.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
        }

        /// <summary>Adds a condition on a parameter (If/IfNot for bools and triggers, Greater/Less for numbers).</summary>
        public AnimatorTransition When(string parameter, AnimatorConditionMode mode, float threshold = 0f)
        {
            conditions.Add(new AnimatorCondition { parameter = parameter, mode = mode, threshold = threshold });
            return this;
        }

        public AnimatorTransition ExitTime(float normalizedTime) { exitTime = normalizedTime; return this; }
    }
}
