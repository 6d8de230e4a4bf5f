using UnityEngine;

/// <summary>
/// Player state for taking an enemy's primary attack: damage, impact effect, sound, a short time
/// blink, and the result reported.
/// </summary>
public class EnemyAttackSuccess_player : StateMachineBehaviour {

	private const string PlayerIsHitAudioEvent = "player/is/hit";

	private Character character;
	private CharacterFXs characterFX;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();
		characterFX = character.GetComponentInChildren<CharacterFXs>();
			
		// Damage comes from CurrentAttacker's position, which must still be set when this state is
		// entered.
		character.TakeDamage(GamePlayer.Instance.CombatManager.GetEnemyDamageAmount(DamageType.PrimaryAttack), GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform.position, DamageType.PrimaryAttack);
		characterFX.impactFX.Play();

		Fabric.EventManager.Instance.PostEvent(PlayerIsHitAudioEvent, animator.transform.parent.gameObject);
		GamePlayer.Instance.TimeBlink(0.05f);

		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.EnemyAttackSuccess);

	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
	}
}
