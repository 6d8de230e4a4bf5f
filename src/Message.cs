/*
 * Shows a message box as a pushed state. Set msg before pushing, since Begin copies it into the
 * box. Closing pops this state, which destroys the box, and then runs the optional close action,
 * which stays set for later uses.
 */
using UnityEngine;

public class Message : EditorState
{
    public string msg = "Message...";

    GameObject msgBoxGO;
    MessageBox msgBox;

    System.Action onCloseAction;
    public System.Action OnCloseAction { set { onCloseAction = value; } }

    public override void Begin()
    {
        msgBoxGO = (GameObject)Instantiate(Resources.Load("Prefabs/Dialogs/MessageBox"));
        msgBox = msgBoxGO.GetComponent<MessageBox>();
        msgBox.msg = msg;
        msgBox.onClose += OnClose;

    }
    public override void End()
    {
        Destroy(msgBoxGO);
    }

    public void OnClose()
    {
        EditorStateMachine.Instance.PopState();
        if (onCloseAction != null)
        {
            onCloseAction();
        }
    }
}
