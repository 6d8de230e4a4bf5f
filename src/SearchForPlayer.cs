/*
 * Runs an agent's search after it loses the player. On entry it faces the player and stores the
 * search direction, or falls back to Idle when there is no live player. Each Update moves to Alert
 * when the player is seen again, or to Idle after the cooldown. It then walks toward the last
 * known location, or toward the node before the beacon's last call when the player hides there.
 * Once it arrives and is idle, it picks a random node in a box that extends from that location in
 * the search direction, pauses, and walks to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SearchForPlayer : AIBehaviour
{
	public float startTime,targetReachedStartTime;
	public float differentElevationStartTime;

	/// <summary>
	/// Seconds from Initialize after which a search that has not seen the player gives up to Idle.
	/// </summary>
	public float coolDownDuration = 9.0f;
	/// <summary>
	/// Pause after picking a random target before walking to it.
	/// </summary>
	public float targetReachedDuration = 1.2f;
	/// <summary>
	/// Minimum seconds between random targets on another elevation.
	/// </summary>
	public float differentElevationTimeout = 4.0f;
	
	private Vector3 searchDir = Vector3.zero;
	
	private bool seekingRandomTarget = false;

	private LevelNode randomTarget = null;

	public override void Initialize(AIController controller)
	{
		if(controller.agent.PlayerCharacter != null && !controller.agent.PlayerCharacter.IsDead())
		{
			startTime = Time.time;		
			randomTarget = null;
			
			searchDir = (controller.agent.PlayerCharacter.transform.position - controller.agent.Character.transform.position).normalized;
			controller.agent.Character.transform.LookAt(controller.agent.PlayerCharacter.transform);
		}
		else
		{
			Debug.LogWarning("controller.agent.PlayerCharacter seems to be null - is this causing state-flickering?");
			controller.agent.SetState(AIAgentState.Idle);
		}
		// Backdating by the timeout lets the first random target be on another elevation straight
		// away.
		differentElevationStartTime = Time.time-differentElevationTimeout;		
	}
	
	public override void Update(AIController controller)
	{
		if(controller.Character.IsTrapped()) return;
		if (controller.agent.IsPlayerVisible)
		{
			controller.agent.SetState(AIAgentState.Alert);
		}
		else if (startTime + coolDownDuration < Time.time)
		{
			controller.agent.SetState(AIAgentState.Idle);
		}
		if (controller.agent.LastKnownPlayerLocation != null && controller.agent.PlayerCharacter != null && controller.Character.CurrentPathNode !=null)
		{
			// The agent walks to the last known location until its path node reaches it, unless it
			// is already seeking a random target.
			if (controller.Character.CurrentPathNode != controller.agent.LastKnownPlayerLocation && !seekingRandomTarget)
			{
				if(!controller.Character.IsClimbing())
				{
					LevelNode lnode = null;
					// When the player hides on that node and the agent stands at elevation 1 or
					// higher, it heads for the node before the beacon's last call location;
					// otherwise it uses the last known location.
					if(controller.agent.PlayerCharacter.CurrentPositionNode == controller.agent.LastKnownPlayerLocation && controller.agent.PlayerCharacter.IsHiding())
					{
						PathFinding.Node[] path=null;
						if(controller.Character.CurrentPositionNode !=null && controller.Character.CurrentPositionNode.Elevation >= 1)
						{
							path = controller.Character.PathFinding.GetPath(controller.Character.CurrentPositionNode, AIBeacon.Instance.GetLastBeaconCallLocation(controller.agent.AgentId), (node1, node2) =>
							                                                {
								return controller.agent.Character.PathFinding.DoesNeighbourHaveAccess(node1.levelNode, node2.levelNode, false, true);
							});
						}
						if (path != null && path.Length >= 2)
						{
							lnode = path[path.Length - 2].levelNode;
						}
						else
						{
							lnode = controller.agent.LastKnownPlayerLocation;
						}
					}
					else
					{
						lnode=controller.agent.LastKnownPlayerLocation;
					}
					
					controller.Character.Controller.WalkTo(lnode);
					// searchDir is refreshed toward the player so that later random targets lean
					// in that direction.
					searchDir = (controller.agent.PlayerCharacter.transform.position - controller.agent.Character.transform.position).normalized;
				}
			}
			else if (controller.Character.IsIdle() && (randomTarget == null)) 
			{
				// Idle with no random target: pick one and start the pause.
				targetReachedStartTime = Time.time;
				randomTarget = GetRandomTarget(controller);
				if (randomTarget != null)
				{
					seekingRandomTarget = true;
				}
			}
			else if (controller.Character.IsIdle() && randomTarget != null)
			{
				// WalkTo is called on every idle frame once the pause has passed.
				if (targetReachedStartTime + targetReachedDuration < Time.time)
				{
					
					controller.Character.Controller.WalkTo(randomTarget);
				}
				
				// Reaching the random target clears it, so the next idle frame picks another.
				if (controller.Character.CurrentPositionNode == randomTarget)
				{
					seekingRandomTarget = false;
					randomTarget = null;
				}
			}
		}
		else
		{
			// A missing location, player or path node ends the search.
			controller.agent.SetState(AIAgentState.Idle);
		}
	}
	
	LevelNode GetRandomTarget(AIController controller)
	{
		LevelNode target = null;
		
		bool up = false, down = false, left = false, right = false;
		
		if (searchDir.z > 0) up = true;
		if (searchDir.z < 0) down = true;
		if (searchDir.x > 0) right = true;
		if (searchDir.x < 0) left = true;
		
		// target is still null here, so the box is always anchored on the last known location.
		LevelNode tempTargetNode = target != null ? target : controller.agent.LastKnownPlayerLocation;
		
		// A zero component of searchDir keeps that side of the box at the centre row or column;
		// e.g. searchDir (1,0,0) gives rows r..r and cols c..c+4.
		int minRow = tempTargetNode.Row - (down ? 4 : 0);
		int maxRow = tempTargetNode.Row + (up ? 4 : 0);
		int minCol = tempTargetNode.Col - (left ? 4 : 0);
		int maxCol = tempTargetNode.Col + (right ? 4 : 0);
		LevelNode[,] lnodes = GamePlayer.Instance.Level.Nodes;
		List<LevelNode> targetNodes = new List<LevelNode>();
		// A candidate must be in bounds, differ from the agent's and the player's nodes, be
		// reachable, meet the elevation timeout, and hold none of the listed object types.
		for (int row = minRow; row <= maxRow; ++row)
		{
			for (int col = minCol; col <= maxCol; ++col)
			{
				if (LevelHelper.PointInsideBounds(new LevelPoint(row, col),lnodes))
				{
					if ((lnodes[row, col] != controller.Character.CurrentPositionNode) && (lnodes[row, col] != target))
					{
						if(controller.agent.Character.DoesPathExist(lnodes[row, col]) && (lnodes[row, col] != GamePlayer.Instance.Player.Character.CurrentPositionNode))	
						{
							LevelNode cNode=lnodes[row, col];
							if(cNode != controller.agent.PlayerCharacter.CurrentPositionNode)
							{
								if(
									(cNode.Elevation == controller.Character.CurrentPositionNode.Elevation) 
								   || 
								   (cNode.Elevation != controller.Character.CurrentPositionNode.Elevation && Time.time-differentElevationStartTime >= differentElevationTimeout)
								   )
								{
									if(   !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard) 
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_earth)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_electricity)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_energy)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_fire)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_ice)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_water)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.EndFlag)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.GoldChest)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.MetalChest)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.WoodChest)
									   && !cNode.ObjectTypes.Contains(LevelNodeObjectType.BellTower))
									{
										targetNodes.Add(lnodes[row, col]);
									}
								}
							}
						}
					}
				}
			}
		}
		if (targetNodes.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so every candidate index can be
			// chosen.
			target = targetNodes[UnityEngine.Random.Range(0, targetNodes.Count)];
		}
		if(target!=null && target.Elevation != controller.Character.CurrentPositionNode.Elevation)
		{
			// Choosing a node on another elevation restarts the elevation timeout.
			differentElevationStartTime = Time.time;
		}
		return target;
	}
}
