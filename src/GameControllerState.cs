/*
 * Base for GameController states, which switch themselves off on Awake and run only through these
 * hooks.
 */
using UnityEngine;

public abstract class GameControllerState : MonoBehaviour
{
    void Awake()
    {
        enabled = false;
    }

    public virtual void BeginState() { }
    public virtual void EndState() { }
    public virtual void UpdateState() { }
}
