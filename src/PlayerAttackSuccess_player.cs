/*
 * Handles a plain successful player attack. It turns on a sword trail coloured as a primary attack
 * and reports the success. While the state runs, the animator plays at the combat manager's damage
 * multiplier; for example, a multiplier of 1.5 plays the swing 50% faster.
 */
using UnityEngine;

public class PlayerAttackSuccess_player : StateMachineBehaviour {

	private Character character;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		DamageType damageType = DamageType.PrimaryAttack;
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, damageType);
		
		//enable weapon-trail
		if (trail) {
			trail.Emit = true;
		}
		animator.speed = GamePlayer.Instance.CombatManager.DamageMultiplier;
		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.PlayerAttackSuccess);
	}		
	
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// This must undo the speed change from entry, otherwise every later animation keeps
		// playing at the multiplied rate.
		animator.speed = 1;
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
        if (trail)
		{
			trail.Emit = false;
		}
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

}
