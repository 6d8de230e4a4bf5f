/*
 * Gives the player a timed parry prompt while an enemy attacks. On entry it shows the attacker's
 * sword tapping icon, applies the weapon's parry timing and slows time, slowing it less with each
 * consecutive attack option. Each frame, a click inside the icon is judged against the icon's
 * windows, and the result goes as matching triggers to both the player's and the attacker's
 * animators. If the icon runs out without a click, the attack counts as a hit on the player. On
 * exit the time scale is restored and the icon is hidden.
 */
using UnityEngine;

public class EnemyAttackOption_player : StateMachineBehaviour {

	private const string AttackSuccessAudioEvent = "player/attack/success";
	private const string AttackFailAudioEvent = "player/attack/fail";

	private Character character;
	private SwordTappingIcon sti;
	/// <summary>
	/// Reset on each entry. Once set, further clicks and the icon finishing are ignored until the
	/// state is entered again.
	/// </summary>
	private bool ended = false; // Used to prevent multiple interactions

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Post-increment: the count from before this option is used, and the shared counter is
		// raised for the next option.
		int numAttackOptions = GamePlayer.Instance.CombatManager.consecutiveEnemyAttackOptions++;

		character = animator.transform.parent.GetComponent<Character>();

		sti = GamePlayer.Instance.CombatManager.CurrentAttacker.Character.GetSwordTappingIcon();
		GamePlayer.Instance.CombatManager.CurrentAttacker.performCounter = false;


		sti.Show(true, GameController.Instance.PlayerProfile.WeaponLevel >= 2 ? true : false);
		sti.Apply(character.GetWeapon().GetParryTappingSettings());
		ended = false;

		// Slow motion eases off as options repeat. A count of 1 or less uses 0.1, 2 uses 0.2, 3
		// uses 0.5 and 4 uses 0.8; above 4 the time scale is left as it is.
		if (numAttackOptions > 4) {
		} else if (numAttackOptions > 3) {
			GamePlayer.Instance.SetTimeScale(0.8f, 1f);
		} else if (numAttackOptions > 2) {
			GamePlayer.Instance.SetTimeScale(0.5f, 1f);
		} else if (numAttackOptions > 1) {
			GamePlayer.Instance.SetTimeScale(0.2f, 1.2f);
		} else {
			GamePlayer.Instance.SetTimeScale(0.1f, 2f);
		}


	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The time scale is restored on every exit, whatever the outcome.
		GamePlayer.Instance.SetTimeScale(1f, 0.2f);
		sti.Show(false, false);
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Without a registered attacker nothing is judged, and a warning is logged on every frame
		// outside a transition.
		if (GamePlayer.Instance.CombatManager.CurrentAttacker != null && !animator.IsInTransition(layerIndex)) {
			character.transform.LookAt(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform);

			if (!ended) {
				// Clicks outside the icon are ignored.
				if (Input.GetMouseButtonDown(0) && sti.IsPointInsideIcon(Input.mousePosition)) {
					if (sti.IsInWindow) {
						// A perfect block also freezes the attacker's icon, which is unfrozen when
						// the player's perfect-block state exits, and briefly blinks time.
						if (sti.IsInPerfectWindow) {
							Debug.Log ("***** PERFECT BLOCK *****");
							Fabric.EventManager.Instance.PostEvent(AttackSuccessAudioEvent, character.gameObject);
							animator.SetTrigger(TriggerHash.attackBlockedPerfect);
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.attackBlockedPerfect);

							GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.blue);

							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.GetSwordTappingIcon().Freeze();

							GamePlayer.Instance.TimeBlink(0.2f);
						} else {
							Fabric.EventManager.Instance.PostEvent(AttackSuccessAudioEvent, character.gameObject);
							animator.SetTrigger(TriggerHash.attackFailed);
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.attackFailed);
						}
						ended = true;
						sti.Show(false, false);
					} else if (!sti.IsInGrace) {
						Fabric.EventManager.Instance.PostEvent(AttackFailAudioEvent, character.gameObject);
						animator.SetTrigger(TriggerHash.attackSuccess);
						GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.attackSuccess);

						GamePlayer.Instance.CombatManager.CurrentAttacker.Character.ShowCombatEventType(CombatSpecialEventType.PrimaryAttack);
						ended = true;
						sti.Show(false, false);
					}
				} else if (sti.IsDone) {
					animator.SetTrigger(TriggerHash.attackSuccess);
					GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.attackSuccess);
					GamePlayer.Instance.CombatManager.CurrentAttacker.Character.ShowCombatEventType(CombatSpecialEventType.PrimaryAttack);
					ended = true;
					sti.Show(false, false);
					GamePlayer.Instance.SetTimeScale(1f, 0.2f);
				}
			}

		} else if (!animator.IsInTransition(layerIndex)) {
			Debug.LogWarning("No CurrentAttacker registered!");
		}
		
	}
}
