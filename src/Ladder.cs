/*
 * Handles ladder use. Picking a ladder walks the player toward it; if the player is already in the
 * trigger and going up, the player walks to the neighbouring node the ladder faces. While the
 * player is in the trigger, steering input aimed at the ladder fires the climb animation trigger
 * once. Pick, trigger and per-frame handling share the clicked, clickedByCharacter,
 * setClimbTrigger and goingUp fields: OnPicked sets them, OnEnter and OnExit track the player, and
 * OnUpdate clears them when climbing stops.
 */
using UnityEngine;

public class Ladder : InteractableObject
{
	private bool clicked = false;
	private Character clickedByCharacter = null;
	private bool setClimbTrigger = false;
	private bool goingUp = true;

	public Ladder ()
	{
	}

	override public int PickingPriority()
	{
		return 0;
	}
	
	public void Awake()
    {
		onlyPlayer = true;
		// In base-class terms, the player's node may be on the ladder's elevation or one above it.
		interactMinElevationDif = -1;
		interactMaxElevationDif = 0;

		clicked = false;
		clickedByCharacter = null;
		setClimbTrigger = false;
		goingUp = true;
    }
	
	protected override void OnEnter(Character character)
	{
		if (character == null)
		{
			Debug.Log("Character is null!");
			return;
		}
		else if(character.Controller == null)
		{
			Debug.Log("Character controller is null");
			return;
		}
		
		if (character.isPlayer)
		{
			// Entering the trigger adopts the player as the climbing candidate and re-arms the
			// one-shot climb trigger.
			clickedByCharacter = character;
			setClimbTrigger = false;
		}
	}

	protected override void OnExit(Character character)
	{
		if (clicked)
		{
			clicked = false;
		}

		if (character.isPlayer && character.Controller is PlayerController && clickedByCharacter == character)
		{
			clickedByCharacter = null;
			setClimbTrigger = false;
		}
	}
	
	protected override void OnUpdate()
	{
		if ((clickedByCharacter != null && clickedByCharacter.isPlayer) || playerIsInTriggerZone)
		{
			if (clickedByCharacter == null)
			{
				clickedByCharacter = GamePlayer.Instance.Player.Character;
				
				if (!clickedByCharacter.IsClimbing())
				{
					setClimbTrigger = false;
				}
			}
			
			// The dead zone for input scales with frame time.
			if (clickedByCharacter.inputVector.magnitude > 0.01f * Time.deltaTime)
			{
				LevelDirection levelDir = LevelHelper.GetLevelDirectionForVector(clickedByCharacter.inputVector);

				// Character position and input direction are taken into the ladder parent's local
				// space. The sign of 0.5 minus the local z tells which side the character stands
				// on, and dot and p2.z are negated on the far side so that toward the ladder is
				// always positive.
				Vector3 p1 = transform.parent.InverseTransformPoint(clickedByCharacter.transform.position);
				Vector3 p2 = transform.parent.InverseTransformDirection(clickedByCharacter.inputVector);

				float characterDistanceToLadder = (0.5f - p1.z);

				float dot = Vector3.Dot(p2.normalized, Vector3.forward);
				float minAngle = 0.75f;


				// Input must point within about 41 degrees of the ladder axis (dot above 0.75).
				// The allowed sideways offset grows from 0.1 to 0.4 as the absolute dot rises from
				// 0.75 to 1; example: dot 0.875 gives factor 0.5, so the offset must be under
				// 0.25.
				if ((characterDistanceToLadder < 0 ? -dot : dot) > minAngle
				    && Mathf.Abs(p1.x) < Mathf.Lerp(0.1f, 0.4f, (Mathf.Abs(dot) - minAngle) * 4f))
					
				{
					if ((characterDistanceToLadder < 0 ? -p2.z : p2.z) > 0.1f)
					{
						if (!clickedByCharacter.IsClimbing() && !setClimbTrigger)
						{
							clickedByCharacter.Animator.SetTrigger(TriggerHash.climb);
							setClimbTrigger = true;
						}
					}
				}
			}
		}
		
		// Once the trigger has fired and the character is not climbing, the state is cleared so a
		// later approach can fire again.
		if (setClimbTrigger && clickedByCharacter != null && !clickedByCharacter.IsClimbing())
		{
			setClimbTrigger = false;
			clickedByCharacter = null;
		}
	}
	
	/// <summary>
	/// Ignored while climbing. goingUp is true when the picker stands on the ladder's own
	/// elevation, and false from any other elevation.
	/// </summary>
	public override void OnPicked(Character character, bool tapDown)
	{
		if (!character.IsClimbing())
		{
			if (character == null)
			{
				Debug.LogError("Character is null");
			}

			if (levelNode == null)
			{
				Debug.LogError("LevelNode is null");
			}

			clicked = true;
			clickedByCharacter = character;
			setClimbTrigger = false;

			if (character.CurrentPositionNode.Elevation == levelNode.Elevation)
			{
				goingUp = true;
			}
			else
			{
				goingUp = false;
			}

			if (playerIsInTriggerZone)
			{
				Trigger(character);
			}
			else
			{
				LevelNode node = levelNode;
				LevelNode ladderNeighbor = GetLadderNeighbor();

				PathFinding.Node[] path = character.PathFinding.GetPathIgnoreDoors(character.CurrentPositionNode, levelNode, character);

				// The path is computed with doors ignored. If it does not reach the ladder through
				// the neighbour node it faces, the walk goes to that neighbour instead of the
				// ladder node.
				if (path.Length > 1 && path[path.Length - 2].levelNode != ladderNeighbor)
				{
					node = ladderNeighbor;
				}

				character.Controller.WalkTo(node);
			}
		}
	}
	
	/// <summary>
	/// Acts only for the character that picked the ladder and clears the pick state; only an upward
	/// climb resets the path and walks to the facing neighbour.
	/// </summary>
	private void Trigger(Character character)
	{
		if (clicked && clickedByCharacter == character)
		{
			clicked = false;
			clickedByCharacter = null;
			setClimbTrigger = false;

			if (goingUp)
			{
				character.ResetPath();
				character.Controller.WalkTo(GetLadderNeighbor());
			}
		}
	}

	/// <summary>
	/// The neighbour lies in the direction of the ladder's forward axis.
	/// </summary>
	private LevelNode GetLadderNeighbor()
	{
		LevelDirection levelDir = LevelHelper.GetLevelDirectionForVector(transform.forward);

		return levelNode.GetNeighbour(GamePlayer.Instance.Level.Nodes, levelDir);
	}
}
