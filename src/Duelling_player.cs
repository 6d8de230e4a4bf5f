/*
 * Runs the player's sword-duel state, in which the player clicks to push against an opponent. Each
 * click adds a level- and weapon-scaled amount to the shared CombatManager.DuellingStatus. That
 * value is passed to the animator's duellingStatus float, sets the size of the sword sparks and
 * sets the strain loop's volume. OnStateEnter shows the duel icon, starts the grind effect and
 * starts a silent strain loop; OnStateUpdate handles clicks and audio; OnStateExit stops the
 * grind, hides the icon and removes the tapping hand. Until the duelling briefing has been seen,
 * the status is held at 0.5 or above and a tapping hand over the sword prompts the player to
 * click.
 */
using UnityEngine;

public class Duelling_player : StateMachineBehaviour {

	private const string swordClashAudioEvent = "player/stick/sword/clash";
	private const string swordClashOverlayAudioEvent = "player/sword/clash/overlay";
	private const string playerStrainLoopAudioEvent = "player/combat/strain/loop/";
	private const string playerHeavyStrainAudioEvent = "player/combat/strain/heavy";

	private Character character;
	private SwordDuelIcon sdi;
	private SwordFXs swordFX;

	private bool hasSeenBriefing;
	private AnimatedHand animatedHand;
	/// <summary>
	/// OnStateEnter overwrites this and animatedHandGracePeriod with absolute Time.time deadlines:
	/// entry plus 0.2 s and entry plus 0.8 s.
	/// </summary>
	private float animatedHandShowDelay = 0.2f;
	private float animatedHandGracePeriod = 0.8f;
	/// <summary>
	/// World-space offset from the sword position that places the tapping hand to the left of and
	/// below the blade.
	/// </summary>
	private Vector3 animatedHandOffset = new Vector3(-0.5f, -0.3f, 0);


	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		character = animator.transform.parent.GetComponent<Character>();
		sdi = GamePlayer.Instance.Player.Character.GetSwordDuelIcon();
		sdi.Show(true);

		swordFX = character.GetComponentInChildren<SwordFXs>();

		// The strain loop is started and then muted at once; OnStateUpdate raises its volume as
		// DuellingStatus falls.
		Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, character.gameObject);
		Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, Fabric.EventAction.SetVolume, 0f);

		// Nunchuck weapons play their "stretched" clip when the duel begins.
		if (character.GetWeapon().type == WeaponType.Nunchuck) {
			character.GetWeapon().GetComponentInChildren<Animation>().Play("stretched");
		}

		swordFX.grindFX.Play();

		// The briefing flag is read only on entry, so a briefing marked as seen mid-duel takes
		// effect the next time this state is entered.
		hasSeenBriefing = GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.Duelling);
		animatedHandShowDelay = Time.time + 0.2f;
		animatedHandGracePeriod = Time.time + 0.8f;
		
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		swordFX.grindFX.Stop();
		sdi.Show(false);

		if (animatedHand != null) {
			Destroy (animatedHand.gameObject);
		}

	}
		
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// combatEnd is triggered when the opponent dies, but the rest of this update still runs in
		// the same frame.
		if (GamePlayer.Instance.CombatManager.CurrentAttacker != null && GamePlayer.Instance.CombatManager.CurrentAttacker.Character.IsDead()) {
			animator.SetTrigger(TriggerHash.combatEnd);
		}

		// Input and status updates are skipped while the animator is blending, so clicks made
		// during a transition are ignored.
		if (!animator.IsInTransition(layerIndex)) {
			if (hasSeenBriefing) {
				if (GamePlayer.Instance.CombatManager.CurrentAttacker != null) {
					character.transform.LookAt(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform);
				}

				if (Input.GetMouseButtonDown(0)) {

					// Each click adds GetDuellingStrength() times the weapon factor. For example,
					// level 3 gives 0.18, and with a factor of 1.5 the status rises by 0.27.
					GamePlayer.Instance.CombatManager.DuellingStatus += GetDuellingStrength() * character.GetWeapon().GetDuellingStrengthFactor();
					
					if (swordFX == null) {
						Debug.LogWarning("SwordFX is null!");
					} else {
						// Spark size grows with the hit streak: below 2 hits gives 0.3, 2 gives
						// 0.4, 3 gives 0.5, 4 gives 0.6, and 5 or more gives 0.7.
						int consecutiveHits = GamePlayer.Instance.CombatManager.consecutiveHits;
						if (consecutiveHits < 2) {
							swordFX.duellingFX.startSize = 0.3f;
						} else if (consecutiveHits < 3) {
							swordFX.duellingFX.startSize = 0.4f;
						} else if (consecutiveHits < 4) {
							swordFX.duellingFX.startSize = 0.5f;
						} else if (consecutiveHits < 5) {
							swordFX.duellingFX.startSize = 0.6f;
						} else {
							swordFX.duellingFX.startSize = 0.7f;
						}
						swordFX.duellingFX.Play();
					}

					PlaySwordClash();

				}
				
				
				animator.SetFloat(VarHash.duellingStatus, GamePlayer.Instance.CombatManager.DuellingStatus);

				// Below 0.1 the strain loop stops and a heavy strain sound is posted; this repeats
				// on every frame that the status stays that low.
				if (GamePlayer.Instance.CombatManager.DuellingStatus < 0.1f) {
					Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, Fabric.EventAction.StopSound);
					Fabric.EventManager.Instance.PostEvent(playerHeavyStrainAudioEvent, character.transform.transform.gameObject);
				}
				// Loop volume is one minus the status, so a status of 0.3 plays the loop at 0.7;
				// the lower the status, the louder the loop.
				Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, Fabric.EventAction.SetVolume, 1f - GamePlayer.Instance.CombatManager.DuellingStatus);

			} else {
				
				if (GamePlayer.Instance.CombatManager.CurrentAttacker != null) {
					character.transform.LookAt(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform);
				}


				// STALL!


				if (GamePlayer.Instance.CombatManager.DuellingStatus < 0.5f) {
					// Without the briefing the status cannot fall below 0.5, so the player cannot
					// lose the duel while learning to tap.
					GamePlayer.Instance.CombatManager.DuellingStatus = 0.5f;
				}


				animator.SetFloat(VarHash.duellingStatus, GamePlayer.Instance.CombatManager.DuellingStatus);

				if (GamePlayer.Instance.CombatManager.DuellingStatus < 0.1f) {
					Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, Fabric.EventAction.StopSound);
					Fabric.EventManager.Instance.PostEvent(playerHeavyStrainAudioEvent, character.transform.transform.gameObject);
				}
				Fabric.EventManager.Instance.PostEvent(playerStrainLoopAudioEvent, Fabric.EventAction.SetVolume, 1f - GamePlayer.Instance.CombatManager.DuellingStatus);


				// The hand appears 0.2 s after entry, and clicks count only after 0.8 s, so an
				// early tap is ignored.
				if (Time.time > animatedHandShowDelay) {
					
					if (Input.GetMouseButtonDown(0) && Time.time > animatedHandGracePeriod) {
						
						// The first accepted tutorial click sets game speed back to normal,
						// overriding any time scale set elsewhere.
						Time.timeScale = 1f;
						
						GamePlayer.Instance.CombatManager.DuellingStatus += GetDuellingStrength() * character.GetWeapon().GetDuellingStrengthFactor();
						
						if (swordFX == null) {
							Debug.LogWarning("SwordFX is null!");
						} else {
							swordFX.duellingFX.startSize = 0.3f;
							swordFX.duellingFX.Play();
						}

						PlaySwordClash();
						
					}
					
					// The hand prefab is loaded and instantiated once, then moved every frame to
					// follow the sword; OnStateExit destroys it.
					if (animatedHand == null) {
						animatedHand = ((GameObject)Instantiate(Resources.Load("Prefabs/Characters/Briefing/AnimatedHand_tapping"))).GetComponent<AnimatedHand>();
						animatedHand.transform.position = character.SwordTransform.position + animatedHandOffset;
					} else {
						animatedHand.transform.position = character.SwordTransform.position + animatedHandOffset;
					}
					
					
				}
			}
		}

	}

	private void PlaySwordClash() {

		// The status is scaled to a whole-number switch value: 0.47 becomes (int)4.7 = 4, which is
		// posted as "4" to select the overlay clash sound.
		int pitch = (int)(GamePlayer.Instance.CombatManager.DuellingStatus * 10);

		Fabric.EventManager.Instance.PostEvent(swordClashAudioEvent, character.gameObject);

		Fabric.EventManager.Instance.PostEvent(swordClashOverlayAudioEvent, Fabric.EventAction.SetSwitch, pitch.ToString(), character.gameObject);
		Fabric.EventManager.Instance.PostEvent(swordClashOverlayAudioEvent, character.gameObject);

	}

	// Gets the amount in which the sword duel value should increase
	private float GetDuellingStrength() {
		if (GameController.Instance.PlayerProfile.Level >= 4) {
			return 0.16f;
		} else if (GameController.Instance.PlayerProfile.Level >= 3) {
			return 0.18f;
		} else if (GameController.Instance.PlayerProfile.Level >= 2) {
			return 0.2f;
		} else {
			return 0.22f;
		}
	}

}
