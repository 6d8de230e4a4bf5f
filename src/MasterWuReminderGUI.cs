/*
 * Shows the current objective in a speech bubble beside a character button. Awake hides the bubble
 * and text, deactivates the whole object when no objective exists, and wires the two clicks: the
 * character toggles the bubble and the bubble only closes it. Start calls ToggleShow once so the
 * bubble opens, then subscribes so the text is rebuilt when the language changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Melbevia.Localization;

public class MasterWuReminderGUI : MonoBehaviour
{
	public Button buttonMasterWu;
	public Image imageSpeechBubble;
	public Text text;
    public Localize localize;
	public Button speechBubbleButton;

	private void Awake()
	{
		// Both start disabled so that the single ToggleShow in Start turns them on.
		text.enabled = false;
		imageSpeechBubble.enabled = false;

		//hack
		if (GameController.Instance.ObjectiveController.CurrentObjective == null)
		{
			gameObject.SetActive(false);
		}
		//if we click on the wu, toggle the bubble
		buttonMasterWu.onClick.AddListener(() => 
		{ 
			AudioPlayer.PlaySound("ui/button/click");
			ToggleShow();
		});

		//if we click on the bubble, close it
		speechBubbleButton.onClick.AddListener(() => 
		{
			// The bubble click acts only while an objective exists and both bubble and text are
			// active and enabled, so it can close the bubble but never open it.
			if (GameController.Instance.ObjectiveController.CurrentObjective != null &&
			    imageSpeechBubble.gameObject.activeSelf && text.gameObject.activeSelf &&
			    imageSpeechBubble.enabled == true && text.enabled == true)
			{
				AudioPlayer.PlaySound("ui/button/click");
				ToggleShow();
			}
		});
	}

	private void Start()
	{
		ToggleShow();
		Localization.Instance.LocalizationChanged += OnLocalizationChanged;
	}

	public void OnLocalizationChanged()
	{
		// Only a visible bubble is rebuilt; a hidden one gets fresh text from ToggleShow when it
		// next opens.
		if (text != null && text.enabled)
		{
			int season = GameController.Instance.PlayerProfile.LastPlayedSeason;
			int chapter = GameController.Instance.PlayerProfile.GetChapterCursor(season);
			// For example, season 2 with chapter cursor 3 gives the key OBJECTIVE_S2_C3.
			string key = string.Format("OBJECTIVE_S{0}_C{1}", season, chapter);
			string objectiveText = Localization.Instance.Get(key);

			localize.SetText(objectiveText + " " + GameController.Instance.ObjectiveController.GetNumCollectiblesRemainingText());
		}
	}

	private void ToggleShow()
	{
		if (GameController.Instance.ObjectiveController.CurrentObjective != null)
		{
			if (imageSpeechBubble.enabled == false)
			{
				imageSpeechBubble.enabled = true;
				text.enabled = true;
				OnLocalizationChanged();
			}
			else
			{
				imageSpeechBubble.enabled = false;
				text.enabled = false;
			}
		}
	}

	/// <summary>
	/// Waits six seconds, then closes the bubble if it is still open.
	/// </summary>
	IEnumerator AutoHide()
	{
		yield return new WaitForSeconds(6);
		if (imageSpeechBubble.enabled == true)
		{
			ToggleShow();
		}
	}

}
