/*
 * Animator state behaviour for hiding: on entry it caches the parent's Character and clears the
 * move trigger; while a player stays here, picking is handled only after a new left click.
 */
using UnityEngine;

public class Hiding : StateMachineBehaviour {
	
	Character character;
	bool allowInputHandling;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		
		allowInputHandling = false;
		animator.ResetTrigger(TriggerHash.move);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ }

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ 	
	 	if(character.isPlayer)
		{
			PlayerController playerController = character.Controller as PlayerController;
		
			// GetMouseButtonDown is true only on the frame of the press, so a button already held
			// on entry does not count.
			if(!allowInputHandling && Input.GetMouseButtonDown(0))
				allowInputHandling = true;
		
			if(allowInputHandling)
				playerController.HandlePicking();
		}
	}
}
