/*
 * A quit confirmation popup that wires OK and Cancel to a sound, the caller's action and
 * destruction of the popup, and stays subscribed to language changes until it is destroyed.
 * OnLocalize has an empty body, so no text changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Melbevia.Localization;

public class ConfirmQuitGUI : MonoBehaviour
{
	public bool quitBox;
	public Image imageQuitBG;
	public Image imageMapBG;
	public Image imageLevel;
	
	public Image imageStar1;
	public Image imageStar2;
	public Image imageStar3;
	
	public Button buttonOK;
	public Button buttonCancel;

	public Action onOKAction;
	public Action onCancelAction;

	public Text textLevelName;

	void Awake()
	{
		OnLocalize();
		Melbevia.Localization.Localization.Instance.LocalizationChanged += OnLocalize;

		// onOKAction and onCancelAction must be assigned before a click.
		buttonOK.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/sword/shing");
			onOKAction();
			Destroy(this.gameObject);
		});
		
		buttonCancel.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/back/click");
			onCancelAction();
			Destroy(this.gameObject);
		});
	}

	void OnDestroy()
	{
		Melbevia.Localization.Localization.Instance.LocalizationChanged -= OnLocalize;
	}

	public void OnLocalize()
	{


	}
}
