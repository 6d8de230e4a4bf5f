/*
 * Popup whose OK button destroys the popup and then calls OnClose, if a handler is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TraversalTeaserGUI : MonoBehaviour
{
    public Button ButtonOK;

    public delegate void OnCloseDelegate();
    public OnCloseDelegate OnClose;

	// Use this for initialization
	void Start()
    {
        ButtonOK.onClick.AddListener(() =>
        {
            // Destroy takes effect at the end of the frame, so OnClose still runs on a live
            // object.
            Destroy(this.gameObject);

            if(this.OnClose != null)
            {
                this.OnClose();
            }
        });
	}
}
