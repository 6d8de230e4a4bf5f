/*
 * Runs the player's timed attack prompt. On entry it shows the sword tapping icon, flips the
 * attack type and requests a slowed time scale. Each frame it reads a tap inside the icon and
 * turns the icon's window state into one of four outcomes: perfect, deflected, failed or plain
 * success. It sets the matching trigger on both the player's animator and the current attacker's
 * animator, so both sides play the same result. If the attack briefing has not been seen yet, it
 * instead shows a blinking hand prefab. In that mode it accepts the first late-enough tap as a
 * success and then marks the briefing complete.
 */
using UnityEngine;

public class PlayerAttackOption_player : StateMachineBehaviour {

	private const string AttackSuccessAudioEvent = "player/attack/success";
	private const string AttackFailAudioEvent =	"player/attack/fail";
	private const string WeaponWhooshAudioEvent = "player/weapon/swoosh";

	private Character character;
	private SwordTappingIcon sti;
	/// <summary>
	/// Once true, OnStateUpdate returns at its first line for the rest of the state, so only one
	/// outcome is ever chosen per entry. It is reset on entry.
	/// </summary>
	private bool ended = false;
	AnimatedHand animatedHand = null;
	float animatedHandStartTime;
	bool animatedHandStarted = false;
	
	//Parameters for how the animated-hand is displayed and counted
	int unlockDeflectLevel = 3;
	/// <summary>
	/// In the briefing the hand is visible for 0.4 s and then hidden for 0.8 s, repeating. Taps
	/// count only 0.5 s after the hand first appears.
	/// </summary>
	float animatedHandShowDuration = 0.4f;
	float animatedHandPauseDuration = 0.8f;
	float animatedHandGracePeriod = 0.5f;
	/// <summary>
	/// This starting value is replaced on entry by an absolute time, Time.time + 0.2.
	/// </summary>
	float animatedHandStartDelay = 0.2f;	
	
	Vector3 animatedHandOffset = new Vector3(-0.53f, -0.15f, 0);

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		sti = GamePlayer.Instance.Player.Character.GetSwordTappingIcon();
		// The second argument is true once the profile's weapon level is 1 or more.
		sti.Show(true, GameController.Instance.PlayerProfile.WeaponLevel >= 1 ? true : false);
		sti.Apply(character.GetWeapon().GetAttackTappingSettings());
		ended = false;

		if (character.GetWeapon().type == WeaponType.Nunchuck) {
			character.GetWeapon().GetComponentInChildren<Animation>().Play("anticipation");
		}

		//switch attack type
		if (animator.GetFloat(VarHash.attackType) == 0) {
			// Only exactly 0 becomes 1; any other value, such as 1 or 0.5, becomes 0, so
			// successive attacks alternate between the two types.
			animator.SetFloat(VarHash.attackType, 1);
		} else {
			animator.SetFloat(VarHash.attackType, 0);
		}

		//add delay to the timer that show the "press hand" when the tapping icon is presented
		animatedHandStartDelay = Time.time + 0.2f;
		
		// OnStateExit requests 1.0 again, so the slowed time is undone however the state is left.
		GamePlayer.Instance.SetTimeScale(0.2f, 1.0f);
	}
	
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		sti.Show(false, false);
		GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Skipping frames while the layer is in a transition keeps a tap made during blending from
		// choosing an outcome.
		if (ended || animator.IsInTransition(layerIndex))
			return;
		
			if (GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.PlayerAttack)) {
				
				// The else-if further down pairs with this whole condition, so a click outside the
				// icon is treated as no click at all.
				if (Input.GetMouseButtonDown(0) && sti.IsPointInsideIcon(Input.mousePosition)) {
				
					if (sti.IsInWindow) {
						// The checks run in this order and only the first match applies: spinjitzu
						// (4 or more consecutive hits and weapon level 4 or more), the perfect
						// window, a deflect, and finally a plain success.
						PlayerProfile profile = GameController.Instance.PlayerProfile;
						// Check spinjitzu first
						if (GamePlayer.Instance.CombatManager.consecutiveHits >= 4 && profile.WeaponLevel >= 4) {
							GamePlayer.Instance.Player.Character.StartSpinjitzu(false);
						}
						// Check if perfect
						else if (sti.IsInPerfectWindow) {
							// The frozen icon is unfrozen in the perfect-attack state's exit.
							sti.Freeze();
							Fabric.EventManager.Instance.PostEvent(WeaponWhooshAudioEvent, character.gameObject);
							Fabric.EventManager.Instance.PostEvent(AttackSuccessAudioEvent, character.gameObject);
							animator.SetTrigger (TriggerHash.attackPerfect);
							// The same trigger goes to the attacker's animator so the enemy plays
							// its side of the exchange.
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackPerfect);
							GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.white);
							GamePlayer.Instance.TimeBlink(1.0f);
						}
						// Check if deflect
						else if (CanDoDeflect() && GamePlayer.Instance.CombatManager.CurrentAttacker.combatDeflectChance > Random.Range(0f, 1f))	{
							// A deflect needs profile level 3 or more and a roll below the
							// attacker's chance. For example, with a chance of 0.3 and a roll of
							// 0.45, the test 0.3 > 0.45 fails and the code falls through to a
							// plain success.
							animator.SetTrigger (TriggerHash.attackFailed);
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackFailed);
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.ShowCombatEventType(CombatSpecialEventType.Deflection);
							ended = true;
							
							sti.Show(false, false);
							GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
						}
						// Normal success
						else {
							Fabric.EventManager.Instance.PostEvent(WeaponWhooshAudioEvent, character.gameObject);
							Fabric.EventManager.Instance.PostEvent(AttackSuccessAudioEvent, character.gameObject);
							animator.SetTrigger (TriggerHash.attackSuccess);
							GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackSuccess);
						}
						
						// This wrap-up is shared by all four in-window outcomes: end the prompt,
						// hide the icon, play the nunchuck attack clip and restore time.
						ended = true;
						sti.Show(false, false);
						
						if (character.GetWeapon().type == WeaponType.Nunchuck) {
							character.GetWeapon().GetComponentInChildren<Animation>().Play("attack");
						}
						
						GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
					} else if (!sti.IsInGrace) {
						Fabric.EventManager.Instance.PostEvent(AttackFailAudioEvent, character.gameObject);
						animator.SetTrigger (TriggerHash.attackFailed);
						GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackFailed);
						ended = true;
						sti.Show(false, false);
						if (character.GetWeapon().type == WeaponType.Nunchuck) {
							character.GetWeapon().GetComponentInChildren<Animation>().Play("attack");
						}
						GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
					}
				} else if (sti.IsDone) {
					// The icon finished without a qualifying tap, so the attack fails. No fail
					// audio is posted on this path.
					animator.SetTrigger (TriggerHash.attackFailed);
					GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackFailed);
					ended = true;
					sti.Show(false, false);
					GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
				}
			}
			else //first time attack briefing
			{
				// This is the first appearance, after the entry delay. The grace period becomes an
				// absolute time. For example, if the hand first spawns at t = 10.25, taps count
				// after 10.75, the hand hides at 10.65 and it reappears at 11.45.
				if(Time.time > animatedHandStartDelay && !animatedHandStarted)	{
					animatedHand = ((GameObject)Instantiate(Resources.Load("Prefabs/Characters/Briefing/AnimatedHand_pressOnce"))).GetComponent<AnimatedHand>();
					animatedHand.transform.position = character.SwordTransform.position + animatedHandOffset;
					animatedHandStarted = true;
					animatedHandStartTime = Time.time; //start timer
					animatedHandGracePeriod += animatedHandStartTime;
				}
				
				if(animatedHandStarted)	{
					//if the animated Hand is visible for more the "set duration" -> make it disappear and start the timer for the "down" time
					if(animatedHand != null && Time.time - animatedHandStartTime >= animatedHandShowDuration)	{
						// A null check on the destroyed hand signals the hidden phase, and the
						// start time is reused to time the pause.
						Destroy(animatedHand.gameObject);
						animatedHandStartTime = Time.time;
					}
					
					//if the not visible (!=null) anymore for more than the "pause duration" -> make it appear again and make the timer reset
					if(animatedHand == null && Time.time - animatedHandStartTime >= animatedHandPauseDuration)	{
						animatedHand = ((GameObject)Instantiate(Resources.Load("Prefabs/Characters/Briefing/AnimatedHand_pressOnce"))).GetComponent<AnimatedHand>();
						animatedHand.transform.position = character.SwordTransform.position + animatedHandOffset;
						animatedHandStartTime = Time.time; //start timer again
					}
					
					//see if mouse is pressed
					if (Input.GetMouseButtonDown(0) && sti.IsPointInsideIcon(Input.mousePosition) && Time.time > animatedHandGracePeriod) {
						// The briefing has no fail path: taps before the grace time or outside the
						// icon are ignored, and the first valid tap always succeeds.
						Fabric.EventManager.Instance.PostEvent(WeaponWhooshAudioEvent, character.gameObject);
						Fabric.EventManager.Instance.PostEvent(AttackSuccessAudioEvent, character.gameObject);
						animator.SetTrigger (TriggerHash.attackSuccess);
						GamePlayer.Instance.CombatManager.CurrentAttacker.Character.Animator.SetTrigger (TriggerHash.attackSuccess);
						
						//remove the hand and complete the briefing
						if(animatedHand != null)
							Destroy(animatedHand.gameObject);
						
						ended = true;
						sti.Show(false, false);
						// After this the profile reports the briefing as seen, so later entries
						// use the timed window checks.
						GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.PlayerAttack);
					}
				}

				//this is separtae in order to always follow the player moves (in theory)
				if(animatedHand != null)
					animatedHand.transform.position = character.SwordTransform.position + animatedHandOffset;
				
			} //end first time attack briefing
	}


	/// <summary>
	/// Deflects are unlocked when the player profile's level is at least unlockDeflectLevel (3).
	/// </summary>
	private bool CanDoDeflect()
	{
		if (GameController.Instance.PlayerProfile.Level >= unlockDeflectLevel)
			return true;
		return false;
	}
}
