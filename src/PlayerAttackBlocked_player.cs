/*
 * Handles the state where the player's attack has been blocked. On entry it reports the blocked
 * result to the combat manager and turns on a sword trail coloured as a primary attack. On exit it
 * looks the trail up again and turns it off.
 */
using UnityEngine;

public class PlayerAttackBlocked_player : StateMachineBehaviour {

	private Character character;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.PlayerAttackBlocked);
		
		character = animator.transform.parent.GetComponent<Character>();
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		DamageType damageType = DamageType.PrimaryAttack;
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, damageType);
		
		//enable weapon-trail
		if (trail) {
			trail.Emit = true;
		}
	}
	
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
			// The trail is fetched again rather than stored. The Unity truth test on the next line
			// skips a missing component.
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
