/*
 * Mission popup that shows the mission image, or the completion image and accomplished header once
 * SetImage(true) is called. Pressing OK destroys the popup and then invokes the optional OnClose
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;

public class MissionPopupGUI : MonoBehaviour {
	public Image imageMission;
	public Button ButtonOK;
	public Localize localize;

	public delegate void OnCloseDelegate();
	public OnCloseDelegate OnClose;

	private void Start () {
		ButtonOK.onClick.AddListener(()=> {
			// Destroy takes effect at frame end, so OnClose still runs on a live object.
			Destroy(this.gameObject);
			if (OnClose != null) OnClose();			
		});
	}

	public void SetImage(bool completed) {
		if (completed) {
			imageMission.sprite = 
				Resources.Load<Sprite>(GameController.Instance.MissionController.CurrentMission.MissionCompletedImagePath);
			localize.UpdateKey("HEADER_MISSION_ACCOMPLISHED");
		} else {
			imageMission.sprite = 
				Resources.Load<Sprite>(GameController.Instance.MissionController.CurrentMission.MissionImagePath);
		}

	}
}
