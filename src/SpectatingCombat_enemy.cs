using UnityEngine;

/// <summary>
/// Spectating enemy that waits for a free combat slot and then goes back to preparing combat.
/// </summary>
public class SpectatingCombat_enemy : StateMachineBehaviour {

	private Character character;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		character = animator.transform.parent.GetComponent<Character>();

		character.transform.LookAt(GamePlayer.Instance.Player.Character.transform);
		character.EquipWeapon(true);


	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Releasing the spectator slot on exit frees it for the next waiting enemy.
		GamePlayer.Instance.CombatManager.ReleaseEnemySpectatorSlot(character);


	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		// Preparation is retried only when fewer enemies are fighting than there are combat slots.
		if (!animator.IsInTransition(layerIndex) && GamePlayer.Instance.CombatManager.NumEnemies < GamePlayer.Instance.CombatManager.EnemyCombatSlots.Length) {


			Debug.Log ("NumEnemies: " + GamePlayer.Instance.CombatManager.NumEnemies);
			Debug.Log ("CombatSlots: " + GamePlayer.Instance.CombatManager.EnemyCombatSlots.Length);


			animator.SetTrigger(TriggerHash.combatPrepare);

		}

	}
}
