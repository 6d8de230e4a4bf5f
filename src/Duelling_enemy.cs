using UnityEngine;

/// <summary>
/// Enemy side of a duel; it pushes DuellingStatus down at random intervals, and a counter or
/// surprise attack gives the extra early-win push.
/// </summary>
public class Duelling_enemy : StateMachineBehaviour {
	
	Character character;
	/// <summary>
	/// Static, so the count is shared by every enemy instance.
	/// </summary>
	private static int duelCounter = 0;

	private float lastPushTime = 0.0f;
	private float duration;
	private bool forceWin = false;

	// special attacks do not unlock to player before this level
	int unlockSurpriseAttackLevel = 3;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();
		
		duration = GamePlayer.Instance.CombatManager.CurrentAttacker.duellingInterval;
		
		duelCounter++;

		// for this duel only, we may already have won ... 
		if(GamePlayer.Instance.CombatManager.CurrentAttacker.performCounter) { 
			// re-start duel progression to end

			forceWin = true;

			// charcter has initiated this duel
			GamePlayer.Instance.CombatManager.CurrentAttacker.Character.ShowCombatEventType(CombatSpecialEventType.CounterAttack);
			
			// character will get disabled in PlayerController

		} else if (CanDoSurpriseAttack() && GamePlayer.Instance.CombatManager.CurrentAttacker.duellingAutoWinChance > Random.value) { 
			// re-start duel progression to end
			
			forceWin = true;
			
			// charcter has initiated this duel
			GamePlayer.Instance.CombatManager.CurrentAttacker.Character.ShowCombatEventType(CombatSpecialEventType.SurpriseAttack);
		} else {
			forceWin = false;
		}
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Breaks off as soon as another agent holds the attacker slot, but only outside
		// transitions so the trigger is not lost.
		if(GamePlayer.Instance.CombatManager.CurrentAttacker != (character.Controller as AIController).agent								// is not yet the current attacker
		   && !animator.IsInTransition(layerIndex)) {
			animator.SetTrigger(TriggerHash.breakDuelling);
		}

		if(character.CurrentStateNameHash() == StateHash.duelling							// still duelling
		   && GamePlayer.Instance.Player.Character.IsInCombat()										// more than one combat instigator exists
		   && GamePlayer.Instance.CombatManager.CurrentAttacker != null									// valid dueller 
		   && !animator.IsInTransition(layerIndex)																// done transition
		   && GamePlayer.Instance.Player.Character.CurrentStateNameHash() == StateHash.duelling) {						// synchronized partner that we duel with
			
			if(lastPushTime + duration < Time.time) { 

				// slide values match some fine tuning on the attackers	
				float amount = GamePlayer.Instance.CombatManager.CurrentAttacker.duellingStrength + Random.Range(-GamePlayer.Instance.CombatManager.CurrentAttacker.duellingStrength * GamePlayer.Instance.CombatManager.CurrentAttacker.duellingVariance, GamePlayer.Instance.CombatManager.CurrentAttacker.duellingStrength * GamePlayer.Instance.CombatManager.CurrentAttacker.duellingVariance);
				
				// normalizedTime above 5 means the state has looped more than five times, and that
				// also brings on the extra push.
				if(stateInfo.normalizedTime > 5.0f || forceWin) {

					// configure early win for surprise hit

					// give assist for raising while forcing early win
					if(GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.Duelling)) {
						// progress correctly (player is winning earlier)
						GamePlayer.Instance.CombatManager.DuellingStatus -= 1.0f;
					}
				}

				GamePlayer.Instance.CombatManager.DuellingStatus -= amount;
				lastPushTime = Time.time;
				// Next push comes after half to one and a half times duellingInterval.
				duration = GamePlayer.Instance.CombatManager.CurrentAttacker.duellingInterval + Random.Range(-GamePlayer.Instance.CombatManager.CurrentAttacker.duellingInterval * 0.5f, GamePlayer.Instance.CombatManager.CurrentAttacker.duellingInterval * 0.5f);
			}
			
			// use normalized as parameter (0,1)
			animator.SetFloat(VarHash.duellingStatus, 1.0f - GamePlayer.Instance.CombatManager.DuellingStatus);
		}

	}

	// only some enemies perform special attacks, and only after the player reaches some level
	private bool CanDoSurpriseAttack() { 
		
		if(GameController.Instance.PlayerProfile.Level >= unlockSurpriseAttackLevel) {
			return true;
		}
		
		return false;
	}
}
