/*
 * Moves an enemy into position for combat. On entry it asks the CombatManager for a combat slot
 * and walks to it. Each frame it steps along the path, asks again for a combat slot if it has
 * none, and otherwise falls back to a spectator slot. Reaching a combat slot triggers combatEnter
 * and equips the weapon, and reaching a spectator slot triggers combatSpectate. If the player
 * leaves combat, the agent is neither in Combat nor Alert, or the two stand at different
 * elevations, the combat slot is released, combatEnd is set and the agent goes idle.
 */
using UnityEngine;

public class PreparingCombat_enemy : StateMachineBehaviour {

	private Character character;

	private LevelNode combatSlot;
	private LevelNode spectatorSlot;
	private bool canAttack;
	/// <summary>
	/// Arrival threshold, in world units, between the enemy and the slot's position.
	/// </summary>
	private float destinationDist = 0.1f;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		character = animator.transform.parent.GetComponent<Character>();

		// Cleared on every entry because the behaviour instance keeps its fields between visits to
		// this state.
		combatSlot = null;
		spectatorSlot = null;
		canAttack = false;
		
		combatSlot = GamePlayer.Instance.CombatManager.RequestEnemyCombatSlot(character);
		if (combatSlot != null) {

			character.ResetPath();
			character.transform.LookAt(LevelHelper.NodeToVector3(combatSlot));
			character.WalkTo(combatSlot);
			
		} 
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (!animator.IsInTransition(layerIndex)) {
			if (GamePlayer.Instance.State != GamePlayerState.Combat || (
				    ((character.Controller as AIController).agent.State != AIAgentState.Combat &&
				    (character.Controller as AIController).agent.State != AIAgentState.Alert) ||
				    character.CurrentPositionNode.Elevation != GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation)) {

				GamePlayer.Instance.CombatManager.ReleaseEnemyCombatSlot(character);
				animator.SetTrigger(TriggerHash.combatEnd);

				(character.Controller as AIController).agent.SetState(AIAgentState.Idle);

			} else {

				// Once canAttack is set, no further movement or slot handling happens here; the
				// combatEnter trigger moves the enemy on.
				if (!canAttack) {
					// A dead enemy releases its combat slot before dying, so another enemy can
					// claim it.
					if (character.IsDead()) {
						GamePlayer.Instance.CombatManager.ReleaseEnemyCombatSlot(character);
						animator.SetTrigger(TriggerHash.die);
						return;
					}


					if (combatSlot != null || spectatorSlot != null) {
						character.MoveStep();
					} 

					if (combatSlot != null) {
						if (!canAttack) {

							float dist = Vector3.Distance(character.transform.position, LevelHelper.NodeToVector3(combatSlot));
							// Arrival counts either within 0.1 units or when walking has stopped
							// on the slot's own node, which covers stopping just outside the
							// threshold.
							if (dist < destinationDist || (!animator.GetBool(VarHash.isMoving) && character.CurrentPositionNode == combatSlot)) {
								
								character.Animator.SetTrigger(TriggerHash.combatEnter);
								canAttack = true;
								character.EquipWeapon(true);


							} else if (!animator.GetBool(VarHash.isMoving)) {
								// If the enemy has stopped short with no destination, the walk to
								// the slot is issued again; if it has stopped with a destination
								// still set, this is only logged.
								if (character.CurrentDestination == null) {
									character.ResetPath();
									character.transform.LookAt(LevelHelper.NodeToVector3(combatSlot));
									character.WalkTo(combatSlot);
								} else {
									Debug.LogWarning("***** Not close enough to CombatSlot, but not moving! *****");
								}
							}
						} 

					} else if (!character.IsDead() && combatSlot == null) {

						// A combat slot is requested again every frame, even while the enemy heads
						// to a spectator slot, so a freed combat slot takes priority.
						combatSlot = GamePlayer.Instance.CombatManager.RequestEnemyCombatSlot(character);
						if (combatSlot != null) {

							character.ResetPath();
							character.transform.LookAt(LevelHelper.NodeToVector3(combatSlot));
							character.WalkTo(combatSlot);
							
						} else {

							if (spectatorSlot == null) {
								spectatorSlot = GamePlayer.Instance.CombatManager.RequestEnemySpectatorSlot(character);
								if (spectatorSlot != null) {

									character.ResetPath();
									character.transform.LookAt(LevelHelper.NodeToVector3(spectatorSlot));
									character.WalkTo(spectatorSlot);

								} else {
									// With neither kind of slot available, the agent is set to
									// idle.
									Debug.LogWarning("Could not find combat slot OR spectator slot for enemy...");
									(character.Controller as AIController).agent.SetState(AIAgentState.Idle);
								}
							} else if (spectatorSlot != null) {
								
								float dist = Vector3.Distance(character.transform.position, LevelHelper.NodeToVector3(spectatorSlot));
								if (dist < destinationDist || (!animator.GetBool(VarHash.isMoving) && character.CurrentPositionNode == spectatorSlot)) {
									
									// This trigger is set on every frame that the enemy stands at
									// the spectator slot, until the animator leaves the state.
									animator.SetTrigger(TriggerHash.combatSpectate);
									
								}
							}
						}
					}
				}
			}
		}
	}

}
