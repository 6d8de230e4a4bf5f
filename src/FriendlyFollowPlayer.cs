/*
 * Behaviour for a rescued friend. Initialize finds the level's end-flag node, sets a spot three
 * columns before it as the retreat target, plays the wake-up animation and reports the rescue
 * while the game is in its playing state. Outside combat, Update keeps the friend within a
 * distance band of the player and steps aside when the friend stands in front of a nearby player.
 * During combat it heads for the retreat target.
 */
using UnityEngine;
using System;
using TELRINIA.Towerfall.Steering;

public class FriendlyFollowPlayer : AIBehaviour  {

	LevelNode fleeTargetNode;
		
	/// <summary>
	/// Beyond this distance the friend walks toward the player's node; between minDistToPlayer and
	/// this it stops.
	/// </summary>
	public static float stopDistToPlayer = 2.4f;
	public static float minDistToPlayer = 2.1f;
	
	public override void Initialize(AIController controller) {
		LevelNode[, ] nodes = GamePlayer.Instance.Level.Nodes;
		bool found = false;
		
		// Row-major scan. The found flag ends the outer loop and break ends the inner one, so only
		// the first end flag counts.
		for (int row = 0; row < nodes.GetLength(0) && !found; row++) {
			for (int col = 0; col < nodes.GetLength(1); col++) {
				LevelNode node = nodes[row, col];
				if (node.ObjectTypes.Contains(LevelNodeObjectType.EndFlag)) {
					// Three columns before the flag, i.e. Col − 3.
					fleeTargetNode = GamePlayer.Instance.Level.Nodes[node.Row,node.Col-3];
					found = true;
					break;
				}
			}
		}
		
		controller.agent.Character.Animator.SetTrigger(TriggerHash.wakeUp);
		
		if (GameController.Instance.currentState != null && GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying)) {
			((GameControllerStatePlaying)GameController.Instance.currentState).CompletionMgr.ReportRescueFriend(controller.agent.Character.NinjaID);
		}
	}
	
	public override void Update(AIController controller) {
		// No movement while the sleep or wake-up animation state is playing.
		if (controller.agent.Character.CurrentStateNameHash() == StateHash.sleep ||
			controller.agent.Character.CurrentStateNameHash() == StateHash.wakingUp
			) {
			return;
		}
		
		if (GamePlayer.Instance.State != GamePlayerState.Combat) {
			

			float dist = Vector3.Distance(controller.agent.Character.transform.position, GamePlayer.Instance.Player.Character.transform.position);
			LevelNode playerNode = GamePlayer.Instance.Player.Character.CurrentPositionNode;
			

			if (dist <= minDistToPlayer) {
				
				Vector3 distDir = (controller.Character.transform.position - GamePlayer.Instance.Player.Character.transform.position).normalized;
				// Only moves aside when the friend is roughly in front of the player (dot above
				// 0.25).
				if (Vector3.Dot(distDir, GamePlayer.Instance.Player.Character.transform.forward) > 0.25f) {
					LevelDirection dir = LevelDirection.North;
					// Snaps the player's facing to a compass direction: at least 0.5 along world
					// forward stays North, at most −0.5 gives South, otherwise the cross-product
					// sign picks West or East. For example, facing (−1,0,0) gives a cross of
					// (0,1,0) and so West.
					float dot2 = Vector3.Dot(GamePlayer.Instance.Player.Character.transform.forward, Vector3.forward);
					if (dot2 <= -0.5f) {
						dir = LevelDirection.South;
					} else if (dot2 < 0.5f) {
						Vector3 cross = Vector3.Cross(GamePlayer.Instance.Player.Character.transform.forward, Vector3.forward);
						if (Vector3.Dot(cross, Vector3.up) > 0) {
							dir = LevelDirection.West;
						} else  {
							dir = LevelDirection.East;
						}					
					}
					LevelNode neighbour = controller.Character.CurrentPositionNode.GetNeighbour(GameController.Instance.CurrentLevel.Nodes, dir);
					if (neighbour != null) {
						controller.Character.ResetPath();
				    	controller.Character.WalkTo(neighbour);
					}
					
					
				}
				
				
			} else if (dist <= stopDistToPlayer) {
				if (controller.agent.Character.Animator.GetBool(VarHash.isMoving)) {
					controller.agent.Character.Animator.SetBool(VarHash.isMoving, false);
					controller.Character.ResetPath();
				}
			} else if (playerNode != null) {
				// Only issues WalkTo when the destination changes, so the path is not reset every
				// tick.
				if (controller.agent.Character.CurrentDestination == null || controller.agent.Character.CurrentDestination != playerNode) {
					controller.agent.Character.WalkTo(playerNode);	
				}
			}
		} else if (controller.agent.Character.CurrentDestination == null || controller.agent.Character.CurrentDestination != fleeTargetNode) {	
			controller.agent.Character.WalkTo(fleeTargetNode);	
		}
	}
}
