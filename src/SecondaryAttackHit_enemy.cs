using UnityEngine;

/// <summary>
/// Deals the secondary attack's damage to the player once, past the middle of the hit animation.
/// </summary>
public class SecondaryAttackHit_enemy : StateMachineBehaviour {

	private const string PlayerIsHitAudioEvent = "player/is/hit";

	private Character character;
	private CharacterFXs characterFX;

	public bool hasDealtDamage = false;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();
		// The impact effect belongs to the player, who takes the hit, not to this enemy.
		characterFX = GamePlayer.Instance.Player.Character.GetComponentInChildren<CharacterFXs>();
		
		hasDealtDamage = false;

	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Clears the secondary attacker so another enemy can take that role.
		GamePlayer.Instance.CombatManager.SecondaryAttacker = null;
	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// normalizedTime runs from 0 to 1 over one pass of the clip, so the middle is at 0.5
		// whatever the clip length.
		if (stateInfo.normalizedTime > 0.5f && !hasDealtDamage) {

			hasDealtDamage = true;
			
			GamePlayer.Instance.Player.Character.TakeDamage(GamePlayer.Instance.CombatManager.GetEnemyDamageAmount(DamageType.SecondaryAttack), character.transform.position, DamageType.SecondaryAttack);
			
			characterFX.impactFX.Play();
			Fabric.EventManager.Instance.PostEvent(PlayerIsHitAudioEvent, animator.transform.parent.gameObject);

			GamePlayer.Instance.TimeBlink(0.05f);

		}
	}
}
