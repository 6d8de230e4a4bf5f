/*
 * Animator state behaviour that caches the parent's Character on entry and calls MoveStep on every
 * update, with no path, climbing or transition checks.
 */
using UnityEngine;

public class TigersprintWhileRunning : StateMachineBehaviour {
	
	Character character;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ }
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character.MoveStep();
	}
}
