/*
 * Shows the current mission's in-game image and a done/total counter, and swaps the counter for a
 * checkmark once the mission reports completion. Start reads the mission once and subscribes to
 * its completion event, OnIncreaseCompletion refreshes the display on each event, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionGUI : MonoBehaviour {
	[SerializeField]
	private Image imageMissionObject;
	[SerializeField]
	private Text textCounter;
	[SerializeField]
	private Image imageCheckmark;
	
	private void Start () {
		// With no current mission the object deactivates itself and never subscribes to the event.
		if (GameController.Instance.MissionController.CurrentMission != null) {
			imageMissionObject.sprite = Resources.Load<Sprite>(GameController.Instance.MissionController.CurrentMission.MissionIngameImagePath);
			GameController.Instance.MissionController.CurrentMission.OnIncreaseCompletion += OnIncreaseCompletion;
			
			textCounter.text = GameController.Instance.MissionController.CurrentMission.CompletionCount + "/" + GameController.Instance.MissionController.CurrentMission.ActionCount;
			if (GameController.Instance.MissionController.CurrentMission.IsCompleted()) {
				imageCheckmark.gameObject.SetActive(true);
				textCounter.gameObject.SetActive(false);
			} else {
				imageCheckmark.gameObject.SetActive(false);
				textCounter.gameObject.SetActive(true);
			}
		} else {
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unsubscribing stops the mission's event from calling into a destroyed component; it relies
	/// on CurrentMission still being the mission subscribed in Start.
	/// </summary>
	private void OnDestroy() {
		if (GameController.Instance.MissionController.CurrentMission != null) {
			GameController.Instance.MissionController.CurrentMission.OnIncreaseCompletion -= OnIncreaseCompletion;
		}
	}
	
	public void OnIncreaseCompletion(int completionCount, int actionCount) {
		// Builds text such as 3/5 from the event's count and the mission's ActionCount.
		textCounter.text = completionCount + "/" + GameController.Instance.MissionController.CurrentMission.ActionCount;
		// The switch is one-way: nothing here shows the counter again.
		if (GameController.Instance.MissionController.CurrentMission.IsCompleted ()) {
			imageCheckmark.gameObject.SetActive(true);
			textCounter.gameObject.SetActive(false);
		}
	}
}
