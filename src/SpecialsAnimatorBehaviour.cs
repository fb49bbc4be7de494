using UnityEngine;

// used for specials since they may need to be buffered
// e.g. pressing the "dive" special during a dodge
public class SpecialsAnimatorBehaviour : StateMachineBehaviour
{
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineEnter(animator, stateMachinePathHash);
        // The flag stays true while inside this sub-state machine. The Character must sit on the
        // Animator's own object, or GetComponent returns null and this throws.
        animator.GetComponent<ElroMex.Character>().BufferAbilityInput = true;
    }


    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineExit(animator, stateMachinePathHash);
        // Cleared on leaving, so buffering applies only within the sub-state machine.
        animator.GetComponent<ElroMex.Character>().BufferAbilityInput = false;
    }
}
