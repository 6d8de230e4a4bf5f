/*
 * Animator state behaviour for running: each update copies the character's speed to the animator,
 * forwards a running player's picking, then advances along the path with MoveStep; when the path
 * runs out it clears IsMoving, zeroes speed and resets the path.
 */
using UnityEngine;

public class Running : StateMachineBehaviour {

	Character character;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ }
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// This and the next lines skip a null character, which the check below handles.
		if(character != null)
			animator.SetFloat(VarHash.movementSpeed, character.Speed);

		if(character != null && character.isPlayer && character.IsRunning())
		{
			(character.Controller as PlayerController).HandlePicking();
		}
		
		// Case of trying to move at a dismantled chasm
		if(character==null)
		{
			if(!animator.IsInTransition(0))
				animator.SetBool(VarHash.isMoving, false);
			
			animator.SetFloat(VarHash.movementSpeed, 0.0f);
			
			return;
		}
			
		// No step or stop happens while climbing or during a transition on this layer.
		if(!character.IsClimbing() && !animator.IsInTransition(layerIndex))
		{
			if(character.isPlayer)
			{
				if(character.HasPath())
				{
					character.MoveStep();
				}
				else
				{
					// A pathless player holding the left button stays in the state; releasing it
					// stops movement and clears the selected object.
					if(!Input.GetMouseButton(0))
					{
						character.Animator.SetBool(VarHash.isMoving, false);
						
						animator.SetFloat(VarHash.movementSpeed, 0.0f);
						
						character.ResetPath();
						
						GamePlayer.Instance.SelectedObject = null;
					}
				}
			}
			else
			{
				if(character.HasPath())
				{
					character.MoveStep();
				}
				else
				{
					character.Animator.SetBool(VarHash.isMoving, false);
					
					animator.SetFloat(VarHash.movementSpeed, 0.0f);
							
					character.ResetPath();
				}
			}
		}
	}
}
