using UnityEngine;

/// <summary>
/// Animator state that moves a character up or down a ladder in two stages: vertical then
/// horizontal going up, horizontal then vertical going down.
/// </summary>
public class Climbing : StateMachineBehaviour
{
	/// <summary>
	/// Units per second for the player's vertical climb; other characters use Speed times
	/// LadderSpeedRatio.
	/// </summary>
	float playerClimbSpeed = 4f; 

	private Character character;
	private bool hasReachedDestination;
	private bool hasReachedPoint;
	private bool goingUp;
	private Vector3 targetPosition;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		character.inputVector = Vector3.zero;
		
		goingUp = false;
		hasReachedDestination = false;
		hasReachedPoint = false;
		
		// A path target gives the ladder end; otherwise the ladder is looked for next to the node
		// being faced.
		if (character.CurrentPathTarget != null) {
			LevelNode ladderNode = character.CurrentPathTarget.levelNode;
			targetPosition = LevelHelper.NodeToVector3(ladderNode);
			
			goingUp = character.transform.position.y < targetPosition.y;
		} else {
			LevelNode currentNode = character.CurrentPositionNode;
			LevelDirection dir = LevelHelper.GetLevelDirectionForVector(character.transform.forward);
			LevelNode secondNode = currentNode.GetNeighbour(GamePlayer.Instance.Level.Nodes, dir);

			// The ladder may belong to either side, so the neighbour is checked facing back the
			// opposite way.
			if ( currentNode.HasLadderAnySize(dir) ||
				 ( secondNode != null && secondNode.HasLadderAnySize(LevelHelper.OppositeDirection(dir)) ) ) {
				
				targetPosition = LevelHelper.NodeToVector3(secondNode);
				goingUp = character.transform.position.y < targetPosition.y;
			} else {
				Debug.LogError("Climbing state couldn't find ladder! CharacterDirection = " + dir);
				// Without a ladder, marking it done stops any movement and leaves through
				// stopClimbing.
				hasReachedDestination = true;
				animator.SetTrigger(TriggerHash.stopClimbing);
				
			}
		}
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.ResetTrigger(TriggerHash.climb);
	}
	
	// OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Upward climbing waits for any transition on layer 0 to finish; downward movement does
		// not.
		if (!hasReachedDestination && goingUp && !animator.IsInTransition(0)) {
			if (!hasReachedPoint) {
				Vector3 straightTargetPosition = new Vector3(character.transform.position.x, targetPosition.y, character.transform.position.z);
				
				Vector3 dir = straightTargetPosition - character.transform.position;
				float length = dir.magnitude;
				
				// Within 0.1 units snaps to the point so later stages start from an exact height.
				if (length <= 0.1f) {
					hasReachedPoint = true;
					//Snap to exact position
					character.transform.position = straightTargetPosition;
				} else {
					//use constant playerClimbSpeed if this is the player character
					float moveSpeed = playerClimbSpeed;
					if (!character.isPlayer) {
						//this is not the player character, use speed property
						moveSpeed = character.Speed*character.LadderSpeedRatio;
					}
					
					float moveLength = moveSpeed*Time.deltaTime;

					if (moveLength > length) {
						moveLength = length;
					}
					
					Vector3 direction = dir.normalized;
					character.transform.position = character.transform.position + direction*moveLength;
					//lock in y-axis
					direction.y = 0;
					character.transform.LookAt(character.transform.position+direction);
				}
			} else if (!hasReachedDestination) { // move the rest of the way
				Vector3 dir = targetPosition - character.transform.position;
				float length = dir.magnitude;
				
				if (length <= 0.1f) {
					hasReachedDestination = true;
					//Snap to exact position
					character.transform.position = targetPosition;
				} else {
					//this is used when moving from a ladder up to a regular node, or from one ladder-node to another
					float moveSpeed = character.Speed;
					
					if (!character.isPlayer) {
						moveSpeed = moveSpeed*character.LadderSpeedRatio;
					}
					
					float moveLength = moveSpeed*Time.deltaTime;

					if (moveLength > length) {
						moveLength = length;
					}
					
					Vector3 direction = dir.normalized;
					character.transform.position = character.transform.position + direction*moveLength;
					//lock in y-axis
					direction.y = 0;
					character.transform.LookAt(character.transform.position+direction);
				}
			}
			
			if (hasReachedDestination) {
				character.ResetPathAfterClimbing();
				animator.SetTrigger(TriggerHash.stopClimbing);
				animator.SetBool(VarHash.isMoving, true);
			}
		}
		else if(!hasReachedDestination && !goingUp)
		{
			// Going down, the character first slides horizontally to the ladder, then drops.
			if (!hasReachedPoint) { //Slide to target x and z pos
				Vector3 straightTargetPosition = new Vector3(targetPosition.x, character.transform.position.y, targetPosition.z);
				
				Vector3 dir = straightTargetPosition - character.transform.position;
				float length = dir.magnitude;
				
				if (length <= 0.1f) {
					hasReachedPoint = true;
					//Snap to exact position
					character.transform.position = straightTargetPosition;
				} else {
					//this is used when moving from ladder down to normal node
					float moveSpeed = character.Speed;
					
					if (!character.isPlayer) {
						//this is not the player character, use speed property
						moveSpeed = moveSpeed*character.LadderSpeedRatio;
					}
					
					
					float moveLength = moveSpeed*Time.deltaTime;

					if (moveLength > length) {
						moveLength = length;
					}
					
					Vector3 direction = dir.normalized;
					character.transform.position = character.transform.position + direction*moveLength;
					//lock in y-axis
					direction.y = 0;
					// Faces away from the motion, so the character backs onto the ladder.
					character.transform.LookAt(character.transform.position-direction);
				}
			}else if (!hasReachedDestination) { //reached x and z - Slide straiper to targetPos
				Vector3 dir = targetPosition - character.transform.position;
				float length = dir.magnitude;
				
				if (length <= 0.1f) {
					hasReachedDestination = true;
					//Snap to exact position
					character.transform.position = targetPosition;
				} else {
					//this is used when moving from ladder down to normal node
					float moveSpeed = character.Speed;
					
					if (!character.isPlayer) {
						//this is not the player character, use speed property
						moveSpeed = moveSpeed*character.LadderSpeedRatio;
					}
					
					float moveLength = moveSpeed*Time.deltaTime;
 					
					if (moveLength > length) {
						moveLength = length;
					}
					
					Vector3 direction = dir.normalized;
					character.transform.position = character.transform.position + direction*moveLength;
					//lock in y-axis
					direction.y = 0;
					character.transform.LookAt(character.transform.position-direction);
				}
				
			}
			if (hasReachedDestination) {
				character.ResetPathAfterClimbing();
				// Turns the character around to face away from its ladder-facing direction once
				// down.
				character.transform.LookAt(targetPosition-character.transform.forward);
				animator.SetTrigger(TriggerHash.stopClimbing);
				animator.SetBool(VarHash.isMoving, true);
			}
		}
	}
}
