using UnityEngine;

/// <summary>
/// Deals the perfect-attack damage once per entry, at the clip's midpoint.
/// </summary>
public class PlayerAttackPerfect_enemy : StateMachineBehaviour {
	
	bool transition;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		transition = false;
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

	// Depending on when the move is through (as defined by the animation clip), apply damage to the Enemy
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// normalizedTime is in loops; the check holds once the loop
		// count passes half of one loop.
		if(stateInfo.normalizedTime > 0.5f && !transition) {
			// we hit the half-way mark, inform enemy of hit

			var attacker = GamePlayer.Instance.CombatManager.CurrentAttacker;
			attacker.Character.TakeDamage(GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.PerfectAttack), GamePlayer.Instance.Player.Character.transform.position, DamageType.PerfectAttack);

			transition = true;
		}
	}
}
