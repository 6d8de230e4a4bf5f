using UnityEngine;

/// <summary>
/// Player idle combat stance that faces the current attacker and ends when the game leaves combat.
/// </summary>
public class CombatReady_player : StateMachineBehaviour {

	private Character character;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();

		// Snaps the player onto the centre of the tile, with 0.2 passed as its parameter.
		character.CenterOnPositionTile(0.2f);

	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {



	}
	
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (GamePlayer.Instance.CombatManager.CurrentAttacker != null) {
			character.transform.LookAt(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform);
		}


		// The trigger is set every frame while out of combat, until the transition happens.
		if (GamePlayer.Instance.State != GamePlayerState.Combat) {
			animator.SetTrigger(TriggerHash.combatEnd);
		}

	}
}
