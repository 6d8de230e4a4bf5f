/*
 * Enemy-side animator behaviour for a player attack option; its enter, update and exit callbacks
 * take no action.
 */
using UnityEngine;

public class PlayerAttackOption_enemy : StateMachineBehaviour {

	// nothing happens yet
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
