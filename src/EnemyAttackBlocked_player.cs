using UnityEngine;

/// <summary>
/// Normal block: flash and parry effect with no time blink, then the result reported.
/// </summary>
public class EnemyAttackBlocked_player : StateMachineBehaviour {

	private Character character;
	private SwordFXs swordFX;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		character = animator.transform.parent.GetComponent<Character>();
		swordFX = character.GetComponentInChildren<SwordFXs>();

		GamePlayer.Instance.ScreenFlash.FlashAlpha(0.3f, 2.5f, Color.blue);
		swordFX.parryFX.Play();

		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.EnemyAttackBlocked);

	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
	}
}
