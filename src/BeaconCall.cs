/*
 * Behaviour for answering a beacon call. Initialize picks a node near the last beacon call
 * location for this agent, stores it as the last known player location and plays the alert
 * animation. Update waits a short reaction delay, then walks there once. While waiting or walking
 * it switches state as soon as the player is seen or dies, or the agent stands idle too long.
 */
using UnityEngine;
using TELRINIA.Towerfall.Steering;


public class BeaconCall : AIBehaviour {

	public LevelNode target;
	float startTime;
	bool hasReacted;
	/// <summary>
	/// Seconds after Initialize before the walk starts; Update also uses it for the Suspicious
	/// timeout of 1.2 + 1 = 2.2 s.
	/// </summary>
	float reactionTime = 1.2f;

	public override void Initialize(AIController controller) {
		startTime = Time.time;
		
		PathFinding.Node[] path = null;

		// A path is only searched when the agent's node has Elevation of at least 1; otherwise the
		// call location is used directly.
		if (controller.Character.CurrentPositionNode != null &&
			controller.Character.CurrentPositionNode.Elevation >= 1) {
			path = controller.Character.PathFinding.GetPath(controller.Character.CurrentPositionNode,
														AIBeacon.Instance.GetLastBeaconCallLocation(controller.agent.AgentId), (PathFinding.Node n1, PathFinding.Node n2) => {
			    return controller.agent.Character.PathFinding.DoesNeighbourHaveAccess(n1.levelNode, n2.levelNode, false, true);			                                                         
			});		
		}
						
		if (path != null && path.Length >= 2) {
			// Takes the second-to-last node so the agent stops one step short of the call
			// location, e.g. a 5-node path gives index 3.
			target = path[path.Length-2].levelNode;
		} else {
		    target = AIBeacon.Instance.GetLastBeaconCallLocation(controller.agent.AgentId);
		}	
		
		controller.Character.ResetPath();

		controller.agent.Perception.SetLastKnownPlayerLocation(target);
		
		controller.Character.Animator.SetTrigger(TriggerHash.enemyAlert);
	}

	public override void Update(AIController controller) {
		if (controller.Character.IsTrapped()) {
			return;
		}
			
		if (controller.agent.IsPlayerVisible && !controller.agent.PlayerCharacter.IsInSpinjitzu()) {
			if (GamePlayer.Instance.State == GamePlayerState.Combat) {
				controller.agent.SetState(AIAgentState.Combat);
			} else {
				controller.agent.SetState(AIAgentState.Alert);
			}
			
		} else if (controller.agent.IsPlayerVisible && controller.agent.PlayerCharacter.IsInSpinjitzu()) {
			controller.agent.SetState(AIAgentState.Scared);
		} else if (controller.agent.PlayerCharacter.IsDead()){
			controller.agent.SetState(AIAgentState.Idle);
		} else if (controller.agent.Character.IsIdle() && Time.time - startTime > reactionTime + 1f) {
			controller.agent.SetState(AIAgentState.Suspicious);
			
		} else if (!hasReacted &&  startTime + reactionTime <= Time.time) {
			hasReacted = true;
			
			controller.Character.Controller.WalkTo(target);
		}	
	}
}
