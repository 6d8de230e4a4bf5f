/*
 * Entering this state loads the Traversal scene; updating and ending it do nothing.
 */
using UnityEngine;

public class GameControllerStateTraversalGame : GameControllerState
{
    public GameControllerStateTraversalGame()
    {

    }

    public override void BeginState()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Traversal");
    }

    public override void EndState()
    {
        // nothing to do here
    }

    public override void UpdateState()
    {

    }

}
