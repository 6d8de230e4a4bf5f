/*
 * Flips the animator's attackType float between 0 and 1 each time the state is entered, so
 * consecutive non-perfect enemy attacks alternate between two variants.
 */
using UnityEngine;

public class EnemyAttackOption_enemy : StateMachineBehaviour {
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		// alternate between both types of non-perfect attacks

		if(animator.GetFloat(VarHash.attackType) == 0) { 
			animator.SetFloat(VarHash.attackType, 1.0f);
		} else {
			animator.SetFloat(VarHash.attackType, 0.0f);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
