/*
 * Animator state behaviour that sets IsMoving to false when its state is entered; its exit and
 * update callbacks do nothing.
 */
using UnityEngine;

public class Dead : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(VarHash.isMoving, false);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
       
    }
}
