/*
 * Shows a popup naming a newly unlocked ability; OK destroys the popup and then calls OnClose if
 * one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;

public class NewAbilityUnlockedGUI : MonoBehaviour 
{
	public RawImage imageAbility;
	public Text textAbilityName;
	public Button ButtonOK;
	public OnCloseDelegate OnClose;
	public delegate void OnCloseDelegate();

	void Start()
	{
		this.ButtonOK.onClick.AddListener(
			() =>
		{
			Destroy(this.gameObject);
			if (this.OnClose != null) {
				this.OnClose();
			}
		}
		);
	}

	/// <summary>
	/// The ability's enum name serves as the localization key, so each enum value needs a key of
	/// the same name.
	/// </summary>
	public void SetAbility(AbilityType type)
	{
		Localize ls = this.textAbilityName.GetComponent<Localize>();
		if (ls != null) {
			ls.UpdateKey(type.ToString());
		} else {
			Debug.LogWarning("Localization key update failed: No Localize component attached to the Text object");
		}
	}
}
