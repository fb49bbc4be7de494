using UnityEngine;

namespace ElroMex
{
	public class CharacterAnimatorBehavior : StateMachineBehaviour
	{
		private int id_Cancel;
		private int id_AtkHit;

		/// <summary>
		/// Parameter names are hashed once rather than on every transition.
		/// </summary>
		private void Awake()
		{
			id_Cancel = Animator.StringToHash("cancel");
			id_AtkHit = Animator.StringToHash("atkhit");
		}

		// OnStateExit is called when exiting a state.
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			// immediately cancel after encountering cancel frame - combo cancel
			animator.SetBool(id_Cancel, false);

			// in case of abrupt timings where AtkHit trigger / parameter is set inside atk override animation,
			// the atk animation would not finalize its animation since the state can't exit from blocking.
			// once it's evaluated, there would be no need to wait for the hit animation to finish playing.
			animator.ResetTrigger(id_AtkHit);
		}

		// OnStateMachineExit is called when exiting a state machine via its Exit Node.
		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
			base.OnStateMachineExit(animator, stateMachinePathHash);
			
			var character = animator.GetComponent<Character>();
			// An object queued for destruction is destroyed when its animator state machine exits,
			// and the loadout is not changed.
			if (character.QueueForDestroy == true)
			{
				Destroy(character.Transform.gameObject);
				return;
			}
			
			// The loadout is swapped only after the exit, and only players rebind abilities.
			character.ChangeLoadout();
			(character as PlayerController)?.BindAbilities();
		}
	}
}
