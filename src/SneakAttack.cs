using UnityEngine;

/// <summary>
/// Animator state that walks toward the current enemy, slows time when close, and triggers the
/// sneak-attack strike on arrival.
/// </summary>
public class SneakAttack : StateMachineBehaviour
{
	
	private Character character;
	private Vector3 target;
	private Character enemy;
	private bool hasReachedDestination;
	private bool hasFired;
	private bool hasUnsheathed;
	LevelNode currentTargetNode;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		enemy = character.Controller.CurrentEnemy; 
		target = character.Controller.CurrentEnemy.transform.position;
		hasReachedDestination = false;
		hasFired = false;
		hasUnsheathed = false;
		
		character.ResetPath();
		character.WalkTo(enemy.CurrentPositionNode);
		currentTargetNode = enemy.CurrentPositionNode;
	}
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	    animator.ResetTrigger(TriggerHash.sneakAttack);
	    GamePlayer.Instance.SetTimeScale(1.0f, 0.3f);
	}

	// OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!hasReachedDestination) {
			
			// The enemy on another elevation cancels the approach through a reset trigger.
			if (character.Controller.CurrentEnemy.CurrentPositionNode.Elevation != character.CurrentPositionNode.Elevation) {
				animator.SetTrigger(TriggerHash.reset);
				hasReachedDestination = true;
				hasFired = true;
				return;
			}
			
		    target = character.Controller.CurrentEnemy.transform.position;
		    Vector3 path = target - character.transform.position;
			// Within 0.7 units the approach ends and the strike fires on the next update.
			if (path.magnitude < 0.7f) {
				hasReachedDestination = true;
				animator.SetBool(VarHash.isMoving, false);
			} else { //not reached destination
				//test if user has jumped
				if (currentTargetNode != enemy.CurrentPositionNode)
				{
					character.ResetPath();
					character.WalkTo(enemy.CurrentPositionNode);
					currentTargetNode = enemy.CurrentPositionNode;
				}
				
				character.MoveStep();
			}
			
			// Sword is drawn once, in the 0.5–1.0 unit band, before the 0.7 stop distance is
			// reached; slow motion starts here and ends on exit.
			if (path.magnitude < 1.0f && path.magnitude > 0.5f && !hasUnsheathed) {
				character.EquipWeapon(true);
				if (character.GetWeapon().type == WeaponType.Nunchuck) {
					character.GetWeapon().GetComponentInChildren<Animation>().Play("anticipation");
				}
				GamePlayer.Instance.SetTimeScale(0.2f, 0.6f);
				hasUnsheathed = true;
			}
		} else if (!hasFired) {
			hasFired = true;
			animator.SetTrigger(TriggerHash.sneakAttackPerform);
		}
	}
	
}
