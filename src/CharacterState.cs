/*
 * Base for character states. CharacterStateMachine adds, drives and destroys them, and Awake marks
 * each one disabled on creation.
 */
using UnityEngine;

public abstract class CharacterState : MonoBehaviour {
  public abstract CharacterStateType StateType { get; }

  public abstract void OnStateEnter(Character character);
  public abstract void OnStateUpdate(Character character);
  public abstract void OnStateExit(Character character);

  private void Awake() {
    enabled = false;
  }
}
