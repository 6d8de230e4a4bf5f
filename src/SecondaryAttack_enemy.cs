/*
 * Runs a second enemy's side attack while the player is locked in a duel with another enemy. On
 * entry it shows this enemy's sword tapping icon with shorter timing, colours and turns on the
 * weapon trail, and sets an attacking emoticon; on exit it restores the icon's own timing and
 * undoes the rest. A click inside the icon's window breaks the current duel and makes this enemy
 * the current attacker. A click outside both the window and the grace zone, or no click before the
 * icon finishes, damages the player.
 */
using UnityEngine;

public class SecondaryAttack_enemy : StateMachineBehaviour {

	private Character character;
	private EmoticonGUI emoticonGUI;
	private SwordFXs swordFX;
	private SwordTappingIcon sti;
	private bool ended = false;

	private float startTime;

	/// <summary>
	/// These hold the icon's own timing, copied on entry and written back on exit; the initial
	/// values are replaced before use.
	/// </summary>
	private float originalGraceWindow = 0.3f;
	private float originalBeginWindow = 0.7f;
	private float originalEndWindow = 1.2f;
	private float originalDuration = 1.8f;

	private float emoticonDuration = 0.5f;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		startTime = Time.time;

		character = animator.transform.parent.GetComponent<Character>();
		swordFX = character.GetComponentInChildren<SwordFXs>();


		sti = character.GetSwordTappingIcon();
		emoticonGUI = character.GetComponentInChildren<EmoticonGUI>();
		emoticonGUI.SetEmoticon(EmoticonGUIType.Attacking);

		originalGraceWindow = sti.graceWindow;
		originalBeginWindow = sti.beginWindow;
		originalEndWindow = sti.endWindow;
		originalDuration = sti.duration;

		// The timing is tighter than usual: the click window runs from 0.35 to 0.95 within a
		// duration of 1.1.
		sti.graceWindow = 0.3f;
		sti.beginWindow = 0.35f;
		sti.endWindow = 0.95f;
		sti.duration = 1.1f;
		sti.Show(true, GameController.Instance.PlayerProfile.WeaponLevel >= 2 ? true : false);
		
		ended = false;

		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		DamageType damageType = DamageType.SecondaryAttack;

		// The colour is set before Emit is turned on, so the trail starts out in the
		// secondary-attack colour.
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, damageType);
		
		if (trail) {
			trail.Emit = true;
		}
		
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		GamePlayer.Instance.CombatManager.SecondaryAttacker = null;

		sti.graceWindow = originalGraceWindow;
		sti.beginWindow = originalBeginWindow;
		sti.endWindow = originalEndWindow;
		sti.duration = originalDuration;
		sti.Show(false, false);

		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		if (trail) {
			trail.Emit = false;
		}

		emoticonGUI.SetEmoticon(EmoticonGUIType.None);

	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (!ended) {
			if (sti.IsDone) {

				AttackSuccess(animator);

			} else {
				if (Input.GetMouseButtonDown(0) && sti.IsPointInsideIcon(Input.mousePosition)) {
					if (sti.IsInWindow) {
						// breakDuelling goes to both duellists and then enemyAttack to the
						// secondary attacker; that trigger must come before SecondaryAttacker is
						// cleared below.
						if (GamePlayer.Instance.CombatManager.CurrentAttacker != null) {
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.breakDuelling);
						}
						GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.breakDuelling);
						GamePlayer.Instance.CombatManager.SecondaryAttacker.Character.Animator.SetTrigger(TriggerHash.enemyAttack);

						GamePlayer.Instance.CombatManager.CurrentAttacker = null;
						// A successful block gives the main attacker role to this enemy's agent.
						GamePlayer.Instance.CombatManager.CurrentAttacker = (character.Controller as AIController).agent;
						GamePlayer.Instance.CombatManager.SecondaryAttacker = null;

						ended = true;
						sti.Show(false, false);
						swordFX.parryFX.Play();
						
					} else if (!sti.IsInGrace) {
						AttackSuccess(animator);
					}
				}
			}
		}

	}

	/// <summary>
	/// Damage is dealt here at once, and setting ended stops any further hit or block until the
	/// state is entered again.
	/// </summary>
	private void AttackSuccess(Animator animator) {

		animator.SetTrigger(TriggerHash.attackSuccess);
				
		ended = true;
		
		GamePlayer.Instance.Player.Character.TakeDamage(GamePlayer.Instance.CombatManager.GetEnemyDamageAmount(DamageType.SecondaryAttack), character.transform.position, DamageType.SecondaryAttack);

	}
}
