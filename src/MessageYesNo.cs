/*
 * Yes/no variant of the message state. Set msg before pushing, since Begin copies it into the box.
 * Either button pops this state first, which destroys the box in End, and then runs its own
 * optional action. An action that pushes a state therefore lands on the resumed one. Both actions
 * stay set across later uses.
 */
using UnityEngine;

public class MessageYesNo : EditorState
{
    public string msg = "Message...";

    GameObject msgBoxGO;
    MessageBoxYesNo msgBox;

    System.Action onOkAction;
    public System.Action OnOkAction { set { onOkAction = value; } }

    System.Action onCancelAction;
    public System.Action OnCancelAction { set { onCancelAction = value; } }

    public override void Begin()
    {
        msgBoxGO = (GameObject)Instantiate(Resources.Load("Prefabs/Dialogs/MessageBoxYesNo"));
        msgBox = msgBoxGO.GetComponent<MessageBoxYesNo>();
        msgBox.msg = msg;
        msgBox.onOk += OnOk;
        msgBox.onCancel += OnCancel;

    }
    public override void End()
    {
        Destroy(msgBoxGO);
    }

    public void OnOk()
    {
        EditorStateMachine.Instance.PopState();
        if (onOkAction != null)
        {
            onOkAction();
        }
    }

    public void OnCancel()
    {
        EditorStateMachine.Instance.PopState();
        if (onCancelAction != null)
        {
            onCancelAction();
        }
    }

}
