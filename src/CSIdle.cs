/*
 * Idle state whose hooks are all empty, so the machine neither moves nor animates the character.
 */
using UnityEngine;

public class CSIdle : CharacterState {
  public override CharacterStateType StateType {
    get {
      return CharacterStateType.Idle;
    }
  }

  public override void OnStateEnter(Character character) {
  }

  public override void OnStateExit(Character character) {
  }

  public override void OnStateUpdate(Character character) {}
}
