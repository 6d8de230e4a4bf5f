/*
 * On entering the state, colours the enemy sword's weapon trail as a primary attack through the
 * combat manager and turns emission on; leaving the state turns it off.
 */
using UnityEngine;

public class EnemyAttackSuccess_enemy : StateMachineBehaviour {

	Character character;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();
		
		// turn on weapon trail
		var trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();

		// configure trail color
		DamageType type = DamageType.PrimaryAttack;
		// The colour is chosen from the character and DamageType.PrimaryAttack and applied before
		// emission is switched on.
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, type);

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
