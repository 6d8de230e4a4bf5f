/*
 * Shows the enemy sword's weapon trail only while this animator state is active, switching
 * emission on at entry and off at exit.
 */
using UnityEngine;

public class EnemyAttackBlockedPerfect_enemy : StateMachineBehaviour {
	
	Character character;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The Character sits on the animator's parent transform; it is cached because OnStateExit
		// needs it to find the trail again.
		character = animator.transform.parent.GetComponent<Character>();
		
		// turn on weapon trail
		var trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		if(trail)
			trail.Emit = true;
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		// turn off weapon trail
		var trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		if(trail)
			trail.Emit = false;
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

	}
}
