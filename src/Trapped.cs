/*
 * Animator state behaviour for being trapped. On entry it restores a slowed time scale to 1,
 * clears the selected object and drops IsMoving when the character's velocity is zero. Each update
 * outside a transition sets the Reset trigger.
 */
using UnityEngine;

public class Trapped : StateMachineBehaviour {
	
	Character character;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		
		if(Time.timeScale < 1.0f)
			GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
	
		GamePlayer.Instance.SelectedObject = null;
		
		if(animator.GetBool(VarHash.isMoving))
		{
			if(character.Velocity.magnitude == 0)
				animator.SetBool(VarHash.isMoving, false);
		}
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ }
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{ 
		if(!animator.IsInTransition(layerIndex))
			animator.SetTrigger(TriggerHash.reset);
	}
}
