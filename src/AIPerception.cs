/*
 * Decides each frame whether an agent sees or hears the player, and reports changes through two
 * callbacks. Update first clears a stale last-known player location. It then tests the visibility
 * zone and line of sight to raise a spotted event, and tracks when the player is lost. Hearing is
 * checked only while the player is not spotted. The last-known location is shared state that other
 * code can set or clear; it is refreshed while the player stays visible or when a sound is first
 * heard. The spotted and heard flags keep the callbacks firing mostly on changes rather than every
 * frame.
 */
using System;
using System.Linq;
using UnityEngine;

public class AIPerception : MonoBehaviour
{
	public delegate void OnPlayerSpottedDelegate(LevelNode position, bool visible);
	public delegate void OnPlayerHeardDelegate(LevelNode position, bool heard);
	
	public AIAgent agent;
	
	public float visionRadius = 7.0f;
	public float visionAngle = 180.0f;
	public float hearingRadius = 2.3f;

	private float hearingSpeedThreshold = 3.0f;
	/// <summary>
	/// Seconds after the last report before Update clears the last-known location.
	/// </summary>
	private float lastKnownPlayerLocationTimeout = 15.0f;
	/// <summary>
	/// Frames spent outside the zone and more than 1.2 units away before the player counts as lost;
	/// the counter is reset only when the player is lost, so these frames need not be consecutive.
	/// </summary>
	private int lostPlayerMaxCount = 3;
	
	private bool playerSpotted = false;
	public LevelNode lastKnownPlayerLocation;
	private float lastKnownPlayerLocationReportTime;
	private bool playerHeard = false;
	private int lostPlayerCount = 0;

	public OnPlayerSpottedDelegate OnPlayerSpotted;
	public OnPlayerHeardDelegate OnPlayerHeard;

	/// <summary>
	/// Remembers whether spinjitzu was active last frame, so a new spinjitzu is detected only once.
	/// </summary>
	private bool playerWasInSpinjitzu=false;
		
	public LevelNode LastKnownPlayerLocation
	{
		get { return lastKnownPlayerLocation; }
	}

	public bool IsPlayerVisible
	{
		get { return playerSpotted; }
	}
	
	public void SetLastKnownPlayerLocation(LevelNode node)
	{
		lastKnownPlayerLocation = node;
		// The timestamp restarts even when node is null, and Update relies on this to clear an
		// expired location.
		lastKnownPlayerLocationReportTime = Time.time;
	}
	
	public void ResetLastKnownPlayerLocation()
	{
		lastKnownPlayerLocation = null;
	}
	
	public void SetVisionRadius(float radius)
	{
		visionRadius = radius;
	}
	
	public void SetVisionAngle(float angle)
	{
		// Angles above 360 wrap, so 450 becomes 90; exactly 360 and negative values pass
		// unchanged.
		if (angle > 360) 
		{
			angle %= 360;
		}
		
		visionAngle = angle;
	}
	
	public void SetHearingRadius(float radius)
	{
		hearingRadius = radius;
	}
	
	public void SetHearingSpeedThreashold(float threshold)
	{
		hearingSpeedThreshold = threshold;
	}
	
	private void Update()
	{
		// Friendly agents never perceive the player, so neither callback fires for them.
		if(agent.isFriend)return;
		
		// Timeout last known player location
		if (lastKnownPlayerLocation != null)
		{
			// For example, a report at 10 s expires once Time.time passes 25 s.
			if (lastKnownPlayerLocationReportTime + lastKnownPlayerLocationTimeout < Time.time)
			{
				SetLastKnownPlayerLocation(null);
			}
		}
		
		// Set last known player location when visible or when he's behind AI but within sight
		if (agent.PlayerCharacter != null)
		{
            bool playerIsInSpinjitzu = false;
            // playerIsInSpinjitzu is true only on the first frame of spinjitzu, which lets an
            // already spotted player fire OnPlayerSpotted again.
            if (agent.PlayerCharacter.IsInSpinjitzu() && !playerWasInSpinjitzu)
            {
                playerIsInSpinjitzu = true;
                playerWasInSpinjitzu = true;
            }
            else if (!agent.PlayerCharacter.IsInSpinjitzu() && playerWasInSpinjitzu)
            {
                playerWasInSpinjitzu = false;
            }
            
			
			// Climbing, hiding or dead players are never newly spotted, even inside the zone with
			// line of sight.
			if (IsPlayerWithinVisibilityZone() && !agent.PlayerCharacter.IsClimbing() && !agent.PlayerCharacter.IsHiding() && !agent.PlayerCharacter.IsDead() && LineOfSightToCharacter(agent.PlayerCharacter))
			{
				if (!playerSpotted || playerIsInSpinjitzu)
				{
					playerSpotted = true;
					
					if (OnPlayerSpotted != null)
					{
						OnPlayerSpotted(agent.PlayerCharacter.CurrentPositionNode, true);
					}
				}
			}
			
			// Lost player
			if (playerSpotted)
			{
				// Hiding breaks sight only while SpottetPlayerMeter is below 0.99, so a nearly
				// full meter keeps the player spotted. The lost event carries the last known
				// location, not the player's node.
				if (agent.PlayerCharacter.IsDead() || agent.PlayerCharacter.IsClimbing() || (agent.PlayerCharacter.IsHiding() && agent.SpottetPlayerMeter < 0.99f))
				{
					if (OnPlayerSpotted != null)
					{
						OnPlayerSpotted(lastKnownPlayerLocation, false);
					}
					
					playerSpotted = false;
					lostPlayerCount = 0;
				}
				else if (!IsPlayerWithinVisibilityZone() && Vector3.Distance(agent.Character.transform.position, agent.PlayerCharacter.transform.position) > 1.2f)
				{//This option need enemies to be in viewCone to see player, player in this release can hide in dark areas only(and jump). Player have to be in 1.2 in this case!!!
					
					// With lostPlayerMaxCount at 3, the third such frame clears playerSpotted and
					// fires the lost event.
					++lostPlayerCount;
					if (lostPlayerCount >= lostPlayerMaxCount)
					{
						if (OnPlayerSpotted != null && playerSpotted)
						{
							OnPlayerSpotted(lastKnownPlayerLocation, false);
						}
						
						playerSpotted = false;
						lostPlayerCount = 0;
					}
				}
				else
				{
					// While the player stays visible, the last-known location follows the player's
					// node and its timeout restarts.
					SetLastKnownPlayerLocation(agent.PlayerCharacter.CurrentPositionNode);
				}
			}
		}

		// Report player sound when close
		if (!playerSpotted && agent.PlayerCharacter != null)
		{
			// Distance is measured from this component's own transform, not from the agent
			// character.
			Vector3 playerPosition = agent.PlayerCharacter.transform.position;
			
			if (Vector3.Distance(playerPosition, transform.position) <= hearingRadius)
			{
				// The player is heard only within hearingRadius, moving at or above
				// hearingSpeedThreshold, and not hiding.
				if (agent.PlayerCharacter.Speed >= hearingSpeedThreshold 
				    && !agent.PlayerCharacter.IsHiding()
				   )
				{
					// The location is recorded only when a listener exists and only on the first
					// heard frame; playerHeard is set either way, so the event does not repeat.
					if (OnPlayerHeard != null && !playerHeard)
					{
						SetLastKnownPlayerLocation(agent.PlayerCharacter.CurrentPositionNode);
						OnPlayerHeard(agent.PlayerCharacter.CurrentPositionNode, true);
					}
					
					playerHeard = true;
				}
				else
				{
					// The stop-hearing event fires once, on the change back from heard.
					if (OnPlayerHeard != null && playerHeard)
					{
						OnPlayerHeard(agent.PlayerCharacter.CurrentPositionNode, false);
					}
					
					playerHeard = false;
				}
			}
			else
			{
				if (OnPlayerHeard != null && playerHeard)
				{
					OnPlayerHeard(agent.PlayerCharacter.CurrentPositionNode, false);
				}

				playerHeard = false;
			}

		}
	}
	
	/// <summary>
	/// Any elevation difference fails. Range uses LevelHelper.Distance between node locations,
	/// while the angle test compares world positions against half of visionAngle, so 180 gives a
	/// 90-degree half-cone.
	/// </summary>
	private bool IsPlayerWithinVisibilityZone()
	{
		if (agent.PlayerCharacter.IsDead())
		{
			return false;
		}

		
		if (agent.PlayerCharacter.CurrentPositionNode.Elevation != agent.Character.CurrentPositionNode.Elevation)
		{
			return false;
		}
		

		// On the same or next node, a player in front of or beside the guard (dot not above 0) counts as visible.
		if (agent.PlayerCharacter.CurrentPositionNode == agent.Character.CurrentPositionNode ||
		    agent.PlayerCharacter.CurrentPositionNode == agent.Character.CurrentPathNode)
		{
			Vector3 dirToMe = (agent.Character.transform.position - agent.PlayerCharacter.transform.position).normalized;
			float dot = Vector3.Dot(agent.Character.transform.forward, dirToMe);
			if (dot <= 0)
			{
				return true;
			}
		}
		
		// Range
		float distance = LevelHelper.Distance(agent.PlayerCharacter.CurrentPositionNode.Location, agent.Character.CurrentPositionNode.Location);

		if (distance <= visionRadius)
		{
			// Vision angle
			Vector3 toPlayer = agent.PlayerCharacter.transform.position - agent.Character.transform.position;
			float angleToPlayer = Vector3.Angle(agent.Character.transform.forward, toPlayer);
			
			if (angleToPlayer < visionAngle * 0.5f)
			{
				return true;
			}
		}
		return false;
	}
	
	private bool LineOfSightToCharacter(Character character)
	{
		// An elevation gap of two or more levels blocks sight.
		if (Mathf.Abs(agent.PlayerCharacter.CurrentPositionNode.Elevation - agent.Character.CurrentPositionNode.Elevation) >= 2)
		{
			return false;
		}
		
		if (agent.PlayerCharacter.IsDead())
		{
			return false;
		}
		

		// try eye line of sight
		Vector3 origin = agent.Character.transform.position + agent.Character.GetEyePosition();
		// Two rays start at the agent's eye, one aimed at the target's eye and one at its feet; a
		// hit from either counts as sight.
		Vector3 direction = (character.transform.position + character.GetEyePosition()) - origin;
		// DrawLine only draws in the scene view, for inspecting the ray.
		Debug.DrawLine(origin, character.transform.position + character.GetEyePosition(), Color.red);
		
		if (DoLineOfSightCheck(character, origin, direction))
		{
			return true;
		}
		// try foot line of sight
		direction = character.transform.position - origin;
		Debug.DrawLine(origin, character.transform.position, Color.red);
		
		if (DoLineOfSightCheck(character, origin, direction))
		{
			return true;
		}
		
		
		// If both rays fail, sharing the agent's node or standing on its next path node still
		// counts as sight.
		if (agent.PlayerCharacter.CurrentPositionNode == agent.Character.CurrentPositionNode)
		{
			return true;
		}
		if (agent.PlayerCharacter.CurrentPositionNode == agent.Character.CurrentPathNode)
		{
			return true;
		}


		return false;
	}
	
	private bool DoLineOfSightCheck(Character character, Vector3 origin, Vector3 direction)
	{
		Ray ray = new Ray(origin, direction);
		
		// RaycastAll returns hits unordered, so they are sorted and only the nearest decides;
		// anything in front blocks sight. The ray length is visionRadius.
		RaycastHit[] hits = Physics.RaycastAll(ray, visionRadius).OrderBy(h => h.distance).ToArray();
		
		if (hits.Length > 0)
		{
			// Without an EditorStateMachine instance sight is allowed; otherwise its enemiesCanSee
			// flag gates it.
			if (EditorStateMachine.Instance == null || EditorStateMachine.Instance.enemiesCanSee)
			{
				Character hitCharacter = hits[0].collider.GetComponent<Character>();
				if (hitCharacter != null && hitCharacter == character)
				{
					return true;
					
				}
			}
		}
		
		return false;
	}
}
