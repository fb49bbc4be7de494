// Stand-in for UnityEngine.StateMachineBehaviour (engine): script attached to controller states or sub-state
// machines; each Animator gets its own copies (awoken when the controller is bound) and calls them as it plays.
namespace UnityEngine
{
    /// <summary>Receives the state and sub-state machine callbacks of the states it is attached to.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
