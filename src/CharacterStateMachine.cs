/*
 * Runs one CharacterState component at a time. SetState calls OnStateExit on the old state,
 * destroys it, adds the new component and calls OnStateEnter, and Update forwards OnStateUpdate
 * every frame.
 */
using UnityEngine;

public class CharacterStateMachine : MonoBehaviour {
  public Character character;
  private CharacterState currentState;

  private void Awake() {
    enabled = true;
  }

  public void SetState(CharacterStateType type) {
    if (currentState != null) {
      currentState.OnStateExit(character);

      Destroy(currentState);
      currentState = null;
    }

    currentState = StateFactory(type);

    if (currentState != null) {
      currentState.OnStateEnter(character);
    }
  }

  private CharacterState StateFactory(CharacterStateType type) {
    switch (type) {
      case CharacterStateType.Idle:
        return gameObject.AddComponent<CSIdle>();
      case CharacterStateType.Exploring:
        return gameObject.AddComponent<CSExploring>();
      // Types without a case leave the machine stateless, so Update does nothing.
      default:
        return null;
    }
  }

  private void Update() {
    if (currentState != null) {
      currentState.OnStateUpdate(character);
    }
  }
}
