using UnityEngine;

public class EditorState : MonoBehaviour
{
	public virtual void Begin()
    {
    }

    public virtual void End()
    {
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    /// <summary>
    /// Unity calls this once a frame on the enabled state, which is only the one on top of the
    /// stack.
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// States start disabled; the state machine enables only the one on top of the stack.
    /// </summary>
    void Awake()
    {
        enabled = false;
    }
}
