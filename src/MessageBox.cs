/*
 * Single-button message dialog. Start copies msg into the text element and wires OK to play a
 * sound and call onClose if set, so msg must be assigned before Start while onClose is read only
 * at click time.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public Text textElement;
    public Text buttonLabel;
    public Button buttonOk;
    public string msg = "Message...";
    public OnCloseDelegate onClose;

    public delegate void OnCloseDelegate();

	// Use this for initialization
	void Start ()
	{
        textElement.text = msg;

        buttonOk.onClick.AddListener(() => 
        { 
            AudioPlayer.PlaySound("ui/button/back/click");
            if(onClose != null) { onClose(); }
        });
	}
}
