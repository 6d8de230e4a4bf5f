/*
 * Moves the player onto its combat slot before a fight begins. On entry it picks the combat
 * manager's player slot, falling back to the current node. Each frame it steps toward that slot
 * until it is within 0.1 units. Then it stops movement, draws the weapon, fires combatEnter, and
 * afterwards keeps the player facing the current attacker.
 */
using UnityEngine;

public class PreparingCombat_player : StateMachineBehaviour {

	private Character character;
	private LevelNode combatSlot;
	private bool canAttack;
	
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		animator.SetBool(VarHash.isMoving, true);
		
		combatSlot = GamePlayer.Instance.CombatManager.PlayerCombatSlot;
		if (combatSlot != null) {
			character.WalkTo(combatSlot);
		} else {
			Debug.LogWarning("No combat-slot in GamePlayer. Trying to use CurrentPositionNode instead");
			// If this fallback is also null, OnStateUpdate returns at once on every frame and the
			// state never fires combatEnter.
			combatSlot = character.CurrentPositionNode;
			if (combatSlot == null) {
				Debug.LogWarning("Player could not get combatSlot!");
			}
		}

		canAttack = false;
		// This undoes a slowed time scale left over from earlier, such as a sneak attack.
		if (Time.timeScale < 1.0f) { //reset timeScale if set
			GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
		}
	}
	
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (combatSlot == null || animator.IsInTransition(layerIndex))
			return;
		
		if (!canAttack) {
			float dist = Vector3.Distance(LevelHelper.NodeToVector3(combatSlot), character.transform.position);
			
			if (dist < 0.1f) {
				canAttack = true;
				animator.SetBool(VarHash.isMoving, false);
				//draw the sword
				character.EquipWeapon(true);
				animator.SetTrigger(TriggerHash.combatEnter);
			} else {
				Vector3 dir = LevelHelper.NodeToVector3(combatSlot) - character.transform.position;
				float length = dir.magnitude;
				// The step is the profile's movement speed times the ladder speed ratio times the
				// frame time. Clamping it to the remaining distance stops the player overshooting
				// the slot.
				float moveLength = GameController.Instance.PlayerProfile.MovementSpeed*character.LadderSpeedRatio*Time.deltaTime;
				
				if (moveLength > length) {
					moveLength = length;
				}
				
				character.transform.position = character.transform.position + dir.normalized*moveLength;
				Vector3 direction = dir.normalized;
				//lock in y-axis
				direction.y = 0;
				character.transform.LookAt(character.transform.position+direction);
			}	
		} else if (GamePlayer.Instance.CombatManager.CurrentAttacker != null){
			// This runs every frame after arrival, so the player keeps turning to follow the
			// attacker.
			character.transform.LookAt(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform);
		} else {
			//wwwwwaaat?! no enemy?
		}
	}
}
