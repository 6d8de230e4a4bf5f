/*
 * Drives an agent that chases the player. On entry it reports an event to the beacon. Each Update
 * exits early for a dead player, a dead or trapped agent, active spinjitzu or the alerted
 * animation. Every half second it walks toward the last known location; when that node holds
 * objects, the location is first moved to the node before it on the path. Losing sight outside
 * combat drops the agent to Suspicious. At close range on the same elevation, with a path that
 * stays on one level and a free combat slot, it switches to Combat.
 */
using UnityEngine;

public class HuntPlayer : AIBehaviour
{
	private float startTime;
	private float lastWalkToTime;

	private float walkToInterval = 0.5f;

	/// <summary>
	/// World distance under which the agent may enter combat; it is static, so every hunter shares
	/// it.
	/// </summary>
	public static float combatDist = 1.7f;

	public override void Initialize(AIController controller)
	{
		startTime = Time.time;
		// Reports the player's node and the agent's position to the beacon as the hunt starts.
		AIBeacon.Instance.ReportEvent(controller.agent, controller.agent.PlayerCharacter.CurrentPositionNode, controller.agent.Character.transform.position, 5.0f, 0.5f);
	}
	
	public override void Update (AIController controller)
	{
		if(controller.agent.PlayerCharacter.IsDead())
		{
			controller.agent.SetState(AIAgentState.Idle);
			return;
		}
		if(controller.Character.IsDead())
		{
			return;
		}
		// Spinjitzu scares the hunter instead of letting it fight.
		if(controller.agent.PlayerCharacter.IsInSpinjitzu())
		{
			controller.agent.SetState(AIAgentState.Scared);
			return;
		}
		// No movement or state change happens while the alerted animation plays on layer 0.
		if(controller.Character.Animator.GetCurrentAnimatorStateInfo(0).IsName("Enemy alerted")) return;
		
		if(controller.Character.IsTrapped()) return;
		
		// Walking is throttled by walkToInterval; lastWalkToTime starts at 0, so the first walk
		// happens once Time.time exceeds 0.5.
		if (controller.agent.LastKnownPlayerLocation != null && !controller.Character.IsClimbing() && lastWalkToTime + walkToInterval < Time.time)
		{
			lastWalkToTime = Time.time;
			// A target node that holds objects is replaced with the second-to-last path node, so
			// for a path A, B, C the location becomes B.
			if (GamePlayer.Instance.Level.Nodes[controller.agent.LastKnownPlayerLocation.Row, controller.agent.LastKnownPlayerLocation.Col].ObjectTypes.Count > 0)
			{
				PathFinding.Node[] path = controller.agent.Character.PathFinding.GetPath(controller.agent.Character.CurrentPositionNode, controller.agent.LastKnownPlayerLocation, (node1, node2) =>
				                                                                        {
					return controller.agent.Character.PathFinding.DoesNeighbourHaveAccess(node1.levelNode, node2.levelNode, false, true);
				});

				if (path != null && path.Length >= 2)
				{
					controller.agent.Perception.SetLastKnownPlayerLocation(path[path.Length - 2].levelNode);
				}
				else
				{
					// Path couldn't be created...
				}

			}
			
			
			controller.Character.Controller.WalkTo(controller.agent.LastKnownPlayerLocation);

		}
		// Sight loss demotes to Suspicious only outside player combat; during combat the agent
		// keeps hunting.
		if (!controller.agent.IsPlayerVisible && GamePlayer.Instance.State != GamePlayerState.Combat)
		{
			controller.agent.SetState(AIAgentState.Suspicious);
		}
		else if(controller.agent.PlayerCharacter != null)
		{
			// A transition on either animator postpones the combat check to a later frame.
			if(controller.agent.Character.Animator.IsInTransition (0)) return;// Is doing an animation/transistion
			if(controller.agent.PlayerCharacter.animator.IsInTransition (0)) return;// Is doing an animation/transistion
			if(controller.agent.Character.CurrentPositionNode.Elevation == GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation)
			{
			float dist = Vector3.Distance(controller.agent.Character.transform.position, controller.agent.PlayerCharacter.transform.position);
			// Once the player is in combat, distance no longer matters as long as the elevations
			// match.
			if (dist < combatDist 
			    || GamePlayer.Instance.State == GamePlayerState.Combat)
			{
				if (!controller.agent.PlayerCharacter.IsClimbing() 
				    && controller.agent.Character.CurrentPositionNode.Elevation == controller.agent.PlayerCharacter.CurrentPositionNode.Elevation 
				    && !controller.agent.PlayerCharacter.IsSneakAttacking()
				   )
				{
					Character character = controller.Character;
					// Planning starts from the node being walked to, if there is one, so a moving
					// agent plans from where it will arrive.
					PathFinding.Node[] path = character.PathFinding.GetPathIncludeDoors(character.CurrentPathNode == null ? character.CurrentPositionNode : character.CurrentPathNode, GamePlayer.Instance.Player.Character.CurrentPositionNode, character);
					bool nodeOnDifferentElevationFound = false;
					if (path != null)
					{
						foreach (PathFinding.Node node in path)
						{
							// Any path node at a different elevation from the player blocks
							// combat.
							if (node.levelNode.Elevation != GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation)
							{
								nodeOnDifferentElevationFound = true;
								break;
							}
						}
					}
					if (path != null && !nodeOnDifferentElevationFound && !controller.Character.IsClimbing() && GamePlayer.Instance.CombatManager.CanGetCombatSlots())
					{
						controller.agent.SetState(AIAgentState.Combat);
					}
				}
			}
			}
		}
	}
}
