/*
 * Flee behaviour used while the player is in Spinjitzu. Initialize sets the flee speed and plays
 * the scare animation. Initialize and every Update pick a flee node and walk to it. A ladder
 * leading away from the player is tried first, then the farthest node on the current plateau that
 * lies away from the player. When the player leaves Spinjitzu the agent goes to Suspicious.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TELRINIA.Towerfall.Steering;

using Random = UnityEngine.Random;
	
public class FleePlayer : AIBehaviour  {

	LevelNode target;
	int minTargetDist = 10;
	
	public override void Initialize(AIController controller) {
		controller.Character.Speed = controller.agent.FleeSpeed;
		controller.Character.Animator.SetTrigger(TriggerHash.enemyScare);
	
		target = GetFleeTarget(controller);
		if (target != null) {
		    controller.Character.WalkTo(target);
		}
	}
	
	public override void Update(AIController controller) {
	    if (!controller.agent.PlayerCharacter.IsInSpinjitzu()) {
		    controller.agent.SetState(AIAgentState.Suspicious);
		    return;
		} 
		
		// The target is recomputed every tick, so a random ladder destination can change from
		// frame to frame.
		target = GetFleeTarget(controller);
		if (target != null) {
		    controller.Character.WalkTo(target);
		}
	}
	
	public override void Exit(AIController controller) {
	}
	
	/// <summary>
	/// Returns null when neither search finds a node; callers then skip WalkTo and keep the current
	/// movement.
	/// </summary>
	LevelNode GetFleeTarget(AIController controller) {
		LevelNode node = FindNearestLadderAwayFromPlayer(controller);
		if (node != null) {
			return node;
		}

		node = FindPlateauNodeAwayFromPlayer(controller);
		if (node != null) {
			return node;
		}

	    return null;
	}
	
	LevelNode FindPlateauNodeAwayFromPlayer(AIController controller) {
		LevelNode target = null;
		float maxDist = 0;
		// Points from the player toward the agent, so a dot of 0 or more below means the node is
		// not on the player's side.
		Vector3 dirToPlayer =
			(controller.agent.Character.CurrentPositionNode.
				NodeToVector3() - controller.agent.PlayerCharacter.CurrentPositionNode.NodeToVector3()).normalized;
		
		
		
		LevelPlateau plateau = controller.agent.Character.CurrentPositionNode.levelPlateau;
		
		foreach (LevelNode node in plateau.nodes) {
			Vector3 dir = (node.NodeToVector3() - controller.agent.Character.CurrentPositionNode.NodeToVector3()).normalized;
			float dot = Vector3.Dot(dirToPlayer, dir);
			
			// Nodes at right angles to the player direction still pass, since the test is >= 0.
			if (dot >= 0) {
				float dist = LevelHelper.Distance(controller.agent.PlayerCharacter.CurrentPositionNode, node);
				// maxDist starts at 0, so a node at distance 0 from the player is never chosen;
				// null results if no node passes.
				if (dist > maxDist) {
					maxDist = dist;
					target = node;
				}
			}	
		}
		
		
		
		return target;
	}
	
	
	/// <summary>
	/// Returns the first ladder candidate, in list order, that lies away from the player, not the
	/// closest one. It resolves to a random node on the plateau the ladder leads to, or null if
	/// there is none.
	/// </summary>
	LevelNode FindNearestLadderAwayFromPlayer(AIController controller) {
		List<LevelNode> ladders = new List<LevelNode>();
		
		LevelPlateau plateau = controller.agent.Character.CurrentPositionNode.levelPlateau;
		foreach (LevelNode node in plateau.nodes) {
			
			// Nodes with a ladder themselves are added once.
			if (node.HasLadderAnySizeAnyDirection()) {
				if (!ladders.Contains(node)) {
					ladders.Add(node);		
				}
				
			} else if (node.HasNeighbourLadderAnySize(GamePlayer.Instance.Level.Nodes)) {
				LevelNode next = node.GetNeighbourLadderNode(GamePlayer.Instance.Level.Nodes, LevelDirection.North);
				if (next != null && !ladders.Contains(next)) {
					ladders.Add(node);		
				}
				
				next = node.GetNeighbourLadderNode(GamePlayer.Instance.Level.Nodes, LevelDirection.South);
				if (next != null && !ladders.Contains(next)) {
					ladders.Add(node);		
				}
				
				next = node.GetNeighbourLadderNode(GamePlayer.Instance.Level.Nodes, LevelDirection.East);
				if (next != null && !ladders.Contains(next)) {
					ladders.Add(node);		
				}
				next = node.GetNeighbourLadderNode(GamePlayer.Instance.Level.Nodes, LevelDirection.West);
				if (next != null && !ladders.Contains(next)) {
					ladders.Add(node);		
				}
			}
		}
		
		Vector3 dirToPlayer =
			(controller.agent.Character.CurrentPositionNode.
				NodeToVector3() - controller.agent.PlayerCharacter.CurrentPositionNode.NodeToVector3()).normalized;
		
		foreach (LevelNode node in ladders) {
			Vector3 dir = (node.NodeToVector3() - controller.agent.Character.CurrentPositionNode.NodeToVector3()).normalized;
			float dot = Vector3.Dot(dirToPlayer, dir);
			
			if (dot >= 0) {
				
				// A candidate already on another plateau resolves to a random node of that
				// plateau.
				if (node.levelPlateau != plateau) {
					return node.levelPlateau.nodes[Random.Range(0,  node.levelPlateau.nodes.Count)];
				}
				
				LevelNode ladderTarget = null;
				if (node.HasLadderAnySize(LevelDirection.North)) {
					// Steps one node along the ladder's direction, e.g. a North ladder at row 4,
					// col 7 leads to node [5, 7].
					ladderTarget = GamePlayer.Instance.Level.Nodes[node.Row+1, node.Col];
				} else if (node.HasLadderAnySize(LevelDirection.South)) {
					ladderTarget = GamePlayer.Instance.Level.Nodes[node.Row-1, node.Col];
				} else if (node.HasLadderAnySize(LevelDirection.East)) {
					ladderTarget = GamePlayer.Instance.Level.Nodes[node.Row, node.Col+1];
				} else if (node.HasLadderAnySize(LevelDirection.West)) {
					ladderTarget = GamePlayer.Instance.Level.Nodes[node.Row, node.Col-1];
				}
				if (ladderTarget != null) {
					// Random.Range with ints excludes the upper bound, so the index stays in [0,
					// Count).
					return ladderTarget.levelPlateau.nodes[Random.Range(0,  ladderTarget.levelPlateau.nodes.Count)];
				}
			}	
		}
		return null;
	}
}
