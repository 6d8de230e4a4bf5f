using UnityEngine;

/// <summary>
/// Deals primary-attack damage once per entry and may set up an enemy counter for the next duel.
/// </summary>
public class PlayerAttackSuccess_enemy : StateMachineBehaviour {
	
	bool transition;
	const string hitGruntAudioEvent = "npc/hit/grunt";
	int unlockCounterAttackLevel = 3;		// try a counter attack, once player reaches this level

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		transition = false;

		// SFX - play pain / impact
		AudioPlayer.PlaySound(hitGruntAudioEvent, animator.transform.parent.gameObject);
		
		// assess if can counterattack this turn

		if(CanDoCounterAttack()										// right level
		   && UnityEngine.Random.value < GamePlayer.Instance.CombatManager.CurrentAttacker.combatCounterChance) {	// flip a coin
			      
			// Read by Duelling_enemy on its next entry to force the win as a counter attack.
			GamePlayer.Instance.CombatManager.CurrentAttacker.performCounter = true;
		}
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
	
	// Depending on when the move is through (as defined by the animation clip), send a Success back to the Enemy
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The transition flag keeps the damage to one hit even though this runs every frame.
		if(stateInfo.normalizedTime > 0.5f && !transition) {
			// we hit the half-way mark, inform enemy of hit
			
			var attacker = GamePlayer.Instance.CombatManager.CurrentAttacker;
			attacker.Character.TakeDamage(GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.PrimaryAttack), GamePlayer.Instance.Player.Character.transform.position, DamageType.PrimaryAttack);
			
			transition = true;
		}
	}

	// north and above!
	private bool CanDoCounterAttack() { 
		
		if(GameController.Instance.PlayerProfile.Level >= unlockCounterAttackLevel) {
			return true;
		}
		
		return false;
	}
}
