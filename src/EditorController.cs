using UnityEngine;

public class EditorController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        // Editing is the root state. SetState clears whatever is on the stack before starting it.
        EditorStateMachine.Instance.SetState(GetComponent<Editing>());
	}
}
