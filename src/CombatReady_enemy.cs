using UnityEngine;

/// <summary>
/// Enemy waiting in combat; from player level 3 it may make itself the secondary attacker.
/// </summary>
public class CombatReady_enemy : StateMachineBehaviour {

	Character character;

	// unlock random secondary attacker, at this level
	int unlockAttackInBackLevel = 3;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// setup
		character = animator.transform.parent.GetComponent<Character>();

		// ensure that we are standing still
		animator.SetBool(VarHash.isMoving, false);
		
		// Faces the player on entry only; the enemy does not turn to follow afterwards.
		character.transform.LookAt(GamePlayer.Instance.Player.Character.transform);
		
		// user feels like they are 'frozen', center the enemy on the tile
		character.CenterOnPositionTile(0.2f);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if(character.CurrentStateNameHash() == StateHash.combatReady		// we are ready
		   && CanDoSecondaryAttack()										// right circumstances
		   && GamePlayer.Instance.CombatManager.TimeSinceLastSecondaryAttack > SecondaryAttackInterval()			// required time elapsed since last attack
		   && Random.value < 0.1f) {										// roll dice
			
			// become secondary attacker
			GamePlayer.Instance.CombatManager.SecondaryAttacker = (character.Controller as AIController).agent;
		}
	}

	// only some enemies perform attacks too, and only after player reaches some level
	private bool CanDoSecondaryAttack() { 
		
		if(GamePlayer.Instance.CombatManager.CurrentAttacker != null				// primary attacker exists
		   && GamePlayer.Instance.CombatManager.SecondaryAttacker == null			// need spot free for secondary attacker
		   && GamePlayer.Instance.Player.Character.CurrentStateNameHash() == StateHash.duelling			// just cus... synched with primary attack
		   && GamePlayer.Instance.CombatManager.CurrentAttacker.Character.CurrentStateNameHash() == StateHash.duelling			// still dueling with primary attacker? just cus...
		   && GamePlayer.Instance.CombatManager.DuellingStatus > 0.0f && GamePlayer.Instance.CombatManager.DuellingStatus < 1.0f	// the duel is not already won or lost
		   && GameController.Instance.PlayerProfile.Level >= unlockAttackInBackLevel				// required level
		   && !character.IsDead() ) {																// if dead, how can they attack?
			return true;
		}

		return false;
	}

	// something that progressively increases with level to a max limit

	private float SecondaryAttackInterval() { 
		int maxLevel = 10;								// progress to max, at this level
		float minInterval = 4.0f;						// basic fairness
		float maxInterval = 8.0f;						// getting harder
	
		// get progress for an inverted strength variable 
		float t = 1.0f - (Mathf.Clamp((GameController.Instance.PlayerProfile.Level - unlockAttackInBackLevel), 0, maxLevel) / (float)maxLevel);
		
		return minInterval + (maxInterval - minInterval) * t;
	}
}
