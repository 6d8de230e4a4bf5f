using UnityEngine;

/// <summary>
/// Perfect block: flash, parry effect, a longer time blink than a normal block, and the result
/// reported.
/// </summary>
public class EnemyAttackBlockedPerfect_player : StateMachineBehaviour {

	private Character character;
	private SwordFXs swordFX;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();
		swordFX = character.GetComponentInChildren<SwordFXs>();

		GamePlayer.Instance.ScreenFlash.FlashAlpha(0.3f, 2.5f, Color.blue);
		swordFX.parryFX.Play();

		GamePlayer.Instance.TimeBlink(0.2f);

		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.EnemyAttackBlocked);

	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Releases the icon frozen by the perfect block; assumes CurrentAttacker is still set.
		GamePlayer.Instance.CombatManager.CurrentAttacker.Character.GetSwordTappingIcon().Unfreeze();
		
	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
	}
}
