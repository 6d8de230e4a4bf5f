/*
 * Exploring state: each frame it steps the character and passes its Speed to the animator's
 * MovementSpeed parameter.
 */
using UnityEngine;

public class CSExploring : CharacterState
{
  public override CharacterStateType StateType {
    get {
      return CharacterStateType.Exploring;
    }
  }

  public override void OnStateEnter (Character character)
  {
  }

  public override void OnStateExit (Character character)
  {

  }

  public override void OnStateUpdate (Character character)
  {
    character.MoveStep();

    character.Animator.SetFloat(CSAnimVars.movementSpeed, character.Speed);
  }
}
