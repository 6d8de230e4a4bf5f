/*
 * Two-button confirmation dialog. Start shows msg and wires OK and Cancel to play their own sounds
 * and call onOk or onCancel, each skipped when null. The delegates are read at click time, so they
 * may be assigned after Start, but msg must be set before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxYesNo : MonoBehaviour
{
    public Text textElement;
    public Button buttonOk;
    public Button buttonCancel;
    public string msg = "Message...";
    public OnOkDelegate onOk;
    public OnCancelDelegate onCancel;

    /// <summary>
    /// Both delegates take no arguments; the caller learns only which button was pressed.
    /// </summary>
    public delegate void OnOkDelegate();
    public delegate void OnCancelDelegate();

	// Use this for initialization
	void Start ()
	{
        textElement.text = msg;

        buttonOk.onClick.AddListener(() => 
        {
            AudioPlayer.PlaySound("ui/button/click");
            if(onOk != null) { onOk(); }
        });

        buttonCancel.onClick.AddListener(() => 
        { 
            AudioPlayer.PlaySound("ui/button/back/click");
            if (onCancel != null) { onCancel(); }
        });
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
