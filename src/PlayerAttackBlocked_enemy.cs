/*
 * Plays the enemy's parry feedback once when the state is entered: a blue screen flash, the
 * sword's parry particle effect, a short time blink and the parry audio event posted on the enemy
 * object.
 */
using UnityEngine;

public class PlayerAttackBlocked_enemy : StateMachineBehaviour {
	
	Character character;
	SwordFXs swordFX;
	private const string SwordParryAudioEvent = "player/sword/parry";
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// setup
		character = animator.transform.parent.GetComponent<Character>();
		// SwordFXs is searched among the character's children; the parryFX call below depends on
		// it being found.
		swordFX = character.GetComponentInChildren<SwordFXs>();
		
		// blinkaliscious!
		GamePlayer.Instance.ScreenFlash.FlashAlpha(0.3f, 2.5f, Color.blue);

		// VFX 
		swordFX.parryFX.Play();
		
		// SFX
		GamePlayer.Instance.TimeBlink(0.1f);
		Fabric.EventManager.Instance.PostEvent(SwordParryAudioEvent, animator.transform.parent.gameObject);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
