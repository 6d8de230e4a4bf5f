/*
 * Seed dialog whose field starts at "1"; OK parses the text with Convert.ToInt32, passes it to
 * OnClose when set, then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLevelDialog : MonoBehaviour
{
	public InputField inputFieldSeed;
	public Button buttonOK;
	
	public delegate void OnCloseDelegate(int seed);
	public OnCloseDelegate OnClose;
	
	void Start ()
	{
		inputFieldSeed.text = "1";
		
		buttonOK.onClick.AddListener(() =>
			{
				AudioPlayer.PlaySound("ui/button/click");
				
				if (OnClose != null) {
					OnClose(System.Convert.ToInt32(inputFieldSeed.text));
				}
				
				Destroy(gameObject);
			});
	}
}
