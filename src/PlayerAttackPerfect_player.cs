/*
 * Handles the state entered after a perfect tap. On entry it reports an attack success and turns
 * on a sword trail coloured as a perfect attack. It also starts a 0.15 s timer that calls
 * TimeBlink(0.5) once the timer reports true. On exit it unfreezes the tapping icon that the
 * attack prompt froze, turns the trail off and restores the time scale.
 */
using UnityEngine;

public class PlayerAttackPerfect_player : StateMachineBehaviour {
	
	private Character character;
	private StateMachineBehaviourTimer timer;
	
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		DamageType damageType = DamageType.PerfectAttack;
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, damageType);

		//enable weapon-trail
		if (trail) {
			trail.Emit = true;
		}
		GamePlayer.Instance.CombatManager.ReportResult(CombatResult.PlayerAttackSuccess);
		timer = new StateMachineBehaviourTimer(0.15f);
	}
	
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GamePlayer.Instance.Player.Character.GetSwordTappingIcon().Unfreeze();
		
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
        if (trail)
		{
			trail.Emit = false;
		}
		GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
	}
	
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The null check covers updates arriving before the timer exists. The blink's timing
		// depends only on the timer's Update result.
		if (timer != null && timer.Update())
			GamePlayer.Instance.TimeBlink(0.5f);
	}

}
