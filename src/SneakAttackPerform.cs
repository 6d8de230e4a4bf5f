using UnityEngine;

/// <summary>
/// Animator state that strikes the current enemy partway through the animation, with area damage at
/// weapon level 3 or more.
/// </summary>
public class SneakAttackPerform : StateMachineBehaviour {
	
	const string PlayerSwordAttackAudioEvent = "player/combat/sword/hit/enemy";

	float attackDelay = 0.45f;
	float areaDamageRadius = 2.5f;


	private Character character;
	private Character enemy;
	private bool hasFired;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		enemy = character.Controller.CurrentEnemy;
		// Alerts the AI about the attack at the enemy's position; the enemy's controller must be
		// an AIController.
		AIBeacon.Instance.ReportEvent( (enemy.Controller as AIController).agent, character.CurrentPositionNode, enemy.transform.position, 1.5f, 1f);
		hasFired = false;
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
		DamageType damageType = DamageType.SneakAttack;
		GamePlayer.Instance.CombatManager.SetWeaponTrailColor(character, trail, damageType);
		
		//enable weapon-trail
		if (trail) {
			trail.Emit = true;
		}
		if (character.GetWeapon().type == WeaponType.Nunchuck) {
			character.GetWeapon().GetComponentInChildren<Animation>().Play("attack");
		}
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	    animator.ResetTrigger(TriggerHash.sneakAttack);
		MeleeWeaponTrail trail = character.swordTransform.GetComponentInChildren<MeleeWeaponTrail>();
        if (trail)
		{
			trail.Emit = false;
		}
    }

	// OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Damage lands once when the animation passes 45% of its length.
		if (stateInfo.normalizedTime > attackDelay && !hasFired) {
			hasFired = true;

			//Check if level has a snake-boss
			if ( enemy.IsSnakeBoss() ) {
				// Snake bosses take a quarter of the sneak-attack damage.
				enemy.TakeDamage(GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.SneakAttack)/4, character.transform.position, DamageType.SneakAttack);
			} else {
				enemy.TakeDamage(GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.SneakAttack), character.transform.position, DamageType.SneakAttack);
			}

			if ( GameController.Instance.PlayerProfile.WeaponLevel >= 3 ) {
				// Area damage hits every agent on the player's elevation within 2.5 units; the
				// main target is skipped, as it was already damaged above.
				foreach (AIAgent a in GameController.Instance.CurrentLevel.Agents)
				{
					if (a.Character != enemy
						&& a.Character.CurrentPositionNode.Elevation == character.CurrentPositionNode.Elevation
						&& Vector3.Distance(a.Character.transform.position, character.transform.position) <= areaDamageRadius)
						a.Character.TakeDamage(GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.SneakAttack), character.transform.position, DamageType.SneakAttack);
				}
			}

			GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.red);
			Fabric.EventManager.Instance.PostEvent(PlayerSwordAttackAudioEvent, character.gameObject);

			GamePlayer.Instance.TimeBlink(0.05f);
		}
	}

}
