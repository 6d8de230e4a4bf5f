/*
 * Combat behaviour. Initialize puts the global player state into Combat and plays the
 * combat-prepare animation. Each Update leaves combat if the player uses Spinjitzu or either side
 * dies, and drops to Idle when no door-inclusive path to the player's node exists. Otherwise it
 * turns the agent to face the player once, after it stops moving.
 */
using UnityEngine;
using System;
using TELRINIA.Towerfall.Steering;

using Random = UnityEngine.Random;
	
public class CombatPlayer : AIBehaviour  {

	bool isLocated;

	public override void Initialize(AIController controller) {
		isLocated = false;

		if (GamePlayer.Instance.State != GamePlayerState.Combat) {
			GamePlayer.Instance.SetState(GamePlayerState.Combat);
		}
		
		controller.Character.Animator.SetTrigger(TriggerHash.combatPrepare);
	}
	
	public override void Update(AIController controller) {
		if (controller.agent.PlayerCharacter.IsInSpinjitzu()) {
		    controller.agent.SetState(AIAgentState.Scared);
		    return;
		} else if (controller.agent.PlayerCharacter.IsDead()) {
			controller.agent.SetState(AIAgentState.Idle);
			return;
		} else if (controller.Character.IsDead()) {
			controller.agent.SetState(AIAgentState.Idle);
			return;
		}
		
		if (controller.Character.IsTrapped()) {
			return;
		}
		
		PathFinding.Node[] path = controller.Character.PathFinding.GetPathIncludeDoors(controller.Character.CurrentPositionNode, GamePlayer.Instance.Player.Character.CurrentPositionNode,controller.Character);
		
		// A null path is accepted when both stand on the same node, since no path is needed then.
		if (path == null && controller.Character.CurrentPositionNode != GamePlayer.Instance.Player.Character.CurrentPositionNode) {
			controller.agent.SetState(AIAgentState.Idle);
			controller.Character.Animator.SetTrigger(TriggerHash.combatEnd);
			return;
		}
		
		
		// isLocated limits the LookAt to the first tick with isMoving false.
		if (!controller.Character.Animator.GetBool(VarHash.isMoving) && !isLocated) {
			isLocated = true;
			controller.Character.transform.LookAt(controller.agent.PlayerCharacter.transform);
		}
	}
}
